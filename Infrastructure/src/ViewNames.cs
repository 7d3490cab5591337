/*
 * Names used to register views and to navigate to them; SysSettingViewModel, StartPage and
 * UnConnectView wrap one in a relative NavigationUri aimed at DialogRegion.
 */
namespace QualaRix.Infrastructure
{
    /// <summary>
    /// Names the views are registered and navigated by: each is its view class's name.
    /// </summary>
    public static class ViewNames
    {
        /// <summary>
        /// Shown in DialogRegion by the system-settings menu's about command, after that command
        /// closes SysSettingRegion.
        /// </summary>
        public const string AboutUsPage = "AboutUsPage";
        public const string AddContactsView = "AddContactsView";
        public const string AlertMessageView = "AlertMessageView";
        public const string AlertView = "AlertView";
        public const string AppPage = "AppPage";
        public const string AppStoreView = "AppStoreView";
        public const string CheckUpdateView = "CheckUpdateView";
        /// <summary>
        /// Reached from UnConnectView's connect click; ConnectView empties DialogRegion itself once
        /// the phone connects.
        /// </summary>
        public const string ConnectView = "ConnectView";
        public const string ContactPage = "ContactPage";
        public const string EbookView = "EbookView";
        public const string IndexPage = "IndexPage";
        public const string LoadingView = "LoadingView";
        public const string MainPage = "MainPage";
        /// <summary>
        /// Shown in DialogRegion by StartPage's more-info click.
        /// </summary>
        public const string MoreInfoView = "MoreInfoView";
        public const string MusicView = "MusicView";
        public const string NavigationPage = "NavigationPage";
        public const string PictureBroswerView = "PictureBroswerView";
        public const string PicturesView = "PicturesView";
        public const string ProgressView = "ProgressView";
        public const string SMSView = "SMSView";
        public const string SearchInputView = "SearchInputView";
        public const string SelectContactsView = "SelectContactsView";
        /// <summary>
        /// Shown in DialogRegion by the system-settings menu's settings command.
        /// </summary>
        public const string SettingsView = "SettingsView";
        public const string StartPage = "StartPage";
        public const string SysSettingPage = "SysSettingPage";
        public const string TaskCenterView = "TaskCenterView";
        public const string UnConnectView = "UnConnectView";
        public const string UpdateBusyView = "UpdateBusyView";
        public const string UpdateView = "UpdateView";
        public const string VideosView = "VideosView";
    }
}
