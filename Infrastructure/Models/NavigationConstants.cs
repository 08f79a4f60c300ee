/*
 * String keys naming content regions, views and a card title entry.
 */
namespace Infrastructure.Models
{
    public static class NavigationConstants
    {
        public const string CONTENT_REGION = "ContentRegion";
        public const string CARD_TITLE_KEY = "CardTitle";
        public const string MAIN_CONTENT_REGION = "MainContentRegion";
        public const string DETAIL_VIEW = "DetailView";
        public const string DETAIL_CONTENT_REGION = "DetailContentRegion";
        public const string PROFILES_VIEW = "ProfilesView";
        /// <summary>
        /// Holds the same text as CARD_TITLE_KEY, so a value stored under one is found under the
        /// other.
        /// </summary>
        public const string CARD_TITLE_STRING = "CardTitle";
    }
}
