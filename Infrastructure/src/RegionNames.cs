/*
 * String constants naming the shell's regions, shared by the views that host them and by the code
 * that navigates into or empties them, such as RegionViewsManager.
 */
namespace QualaRix.Infrastructure
{
    /// <summary>
    /// The shell's regions: the window (SystemRegion) holds MainRegion and NavigationRegion; the
    /// pages hold the rest.
    /// </summary>
    public static class RegionNames
    {
        public const string SystemRegion = "SystemRegion";
        public const string MainRegion = "MainRegion";
        public const string NavigationRegion = "NavigationRegion";
        public const string ContentRegion = "ContentRegion";
        public const string SearchRegion = "SearchRegion";
        /// <summary>
        /// The settings menu, StartPage and UnConnectView navigate their dialogs here, and
        /// CloseDialogRegion empties it.
        /// </summary>
        public const string DialogRegion = "DialogRegion";
        public const string SysSettingRegion = "SysSettingRegion";
        public const string AlertRegion = "AlertRegion";
        public const string AlertMessageRegion = "AlertMessageRegion";
        public const string MessageBoxRegion = "MessageBoxRegion";
        public const string ProgressRegion = "ProgressRegion";
        public const string PopupRegion = "PopupRegion";
    }
}
