/*
 * Provides visual-tree searches and a static cache of skin strings read from a resource file. The
 * two FindVisualChild overloads walk the tree depth-first and return the first match or null.
 * ReadSettings fills the shared dictionary and product-name fields, returning early once the map
 * holds entries; GetResource then looks keys up in that same dictionary.
 */
namespace FlowTray
{
    using System.Collections.Generic;
    using System.Resources;
    using System.Windows;
    using System.Windows.Media;

    internal class Helper
    {
        /// <summary>
        /// Each child is tested for the type, then its whole subtree is searched before the next
        /// sibling, so a match deep under the first child wins over a direct later child.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;

                childItem childOfChild = FindVisualChild<childItem>(child);
                if (childOfChild != null)
                    return childOfChild;
            }
            return null;
        }

        public static T FindVisualChild<T>(DependencyObject obj, string name) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (var i = 0; i < count; ++i)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child == null)
                    continue;

                var correctlyTyped = child as T;
                if (correctlyTyped != null)
                {
                    // An element of the right type but another name is not returned, yet its
                    // subtree is still searched below.
                    if ((string)correctlyTyped.GetValue(FrameworkElement.NameProperty) == name)
                        return correctlyTyped;
                }

                var descendent = FindVisualChild<T>(child, name);
                if (descendent != null)
                    return descendent;
            }

            return null;
        }
    }

    internal class SkinSettingsAccess
    {
        public static Dictionary<string, string> resourceMap = new Dictionary<string, string>();
        public static string ProductPublisher = string.Empty;
        public static string ProductFamily = string.Empty;
        public static string ProductName = string.Empty;
        public static string ProductFullName = string.Empty;

        //*****************************************************
        //
        //  ReadSettings
        //
        //*****************************************************
        public static void ReadSettings()
        {
            using (IResourceReader reader = new ResourceReader("SkinSettings.resources"))
            {
                // A missing key or read error is swallowed, leaving every field assigned before
                // the failure as it is.
                try
                {
                    if (resourceMap.Count > 0) return;
                    foreach (System.Collections.DictionaryEntry entry in reader)
                    {
                        resourceMap.Add(entry.Key.ToString(), entry.Value.ToString());
                    }

                    ProductPublisher = resourceMap["StringAppPublisher"];
                    ProductFamily = resourceMap["StringAppName"];
                    ProductName = resourceMap["StringAppLevel1"];

                    // now calculate some consolidated strings
                    if (resourceMap["StringAppName"] != resourceMap["StringAppLevel1"])
                    {
                        // With name "A" and level "B" the key becomes "A B", so the comparison
                        // below is unequal and ProductFullName is "A B"; with both "B" the key
                        // stays "B" and ProductFullName is "B".
                        resourceMap["StringAppName"] = resourceMap["StringAppName"] + " " + resourceMap["StringAppLevel1"];
                    }
                    ProductFullName = (resourceMap["StringAppName"] == resourceMap["StringAppLevel1"]) ? ProductName : ProductFamily + " " + ProductName;
                }
                catch
                { }
            }
        }

        public string GetResource(string resourceId)
        {
            return resourceMap[resourceId];
        }
    }
}
