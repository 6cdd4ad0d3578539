namespace FlowTraySkin
{
    using FlowTray;
    using System.Reflection;
    using System.Windows;

    public class SkinClass
    {
        public int BrandingType;
        public string BrandingString;

        public SkinClass(string appName)
        {
            // Must run before GetResource and ProductFullName read the settings.
            SkinSettingsAccess.ReadSettings();
            // int.Parse throws when BrandingType is missing or not a number.
            BrandingType = int.Parse(new SkinSettingsAccess().GetResource("BrandingType"));
            BrandingString = SkinSettingsAccess.ProductFullName + " " + appName;
        }

        public void DisplayAboutBox()
        {
            MessageBox.Show(SkinSettingsAccess.ProductFullName + "\nVersion " + Assembly.GetExecutingAssembly().GetName().Version + "\n" + SkinSettingsAccess.ProductPublisher, BrandingString);
        }
    }
}
