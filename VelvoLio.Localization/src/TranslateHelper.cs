using VelvoLio.Localization.Resx;

namespace VelvoLio.Localization
{
    /// <summary>
    /// Looks up resource text by key in the culture set on <see cref="BralevoResources.Culture"/>.
    /// </summary>
    public class TranslateHelper
    {
        private static TranslateHelper instance;

        private TranslateHelper()
        {
        }

        /// <summary>
        /// Created on first access, after which every caller gets the same instance.
        /// </summary>
        public static TranslateHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TranslateHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the text for the key, or null when the resources hold no such key.
        /// </summary>
        public string GetLocalizedString(string key)
        {
            return BralevoResources.ResourceManager.GetString(key, BralevoResources.Culture);
        }
    }
}
