namespace Flow.Core.Localization
{
    using Flow.Core.Localization.LocalizableStrings;
    using System.Globalization;

    public class SetLocalization
    {
        /// <summary>
        /// Sets the culture that NamedStrings reads with.
        /// </summary>
        public void SetLocale(string lang)
        {
            NamedStrings.Culture = new CultureInfo(lang);
        }
    }
}
