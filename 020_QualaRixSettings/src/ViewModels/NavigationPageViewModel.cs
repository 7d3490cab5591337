/*
 * Drives the side navigation panel. Each command or caption selection asks the Prism region
 * manager to show a view in the content region, and most destinations do nothing while
 * NavigationButtonEnable is false. That flag starts false on each navigation to this view and is
 * switched by PhoneConnectEvent, whose handler also publishes a NavigateButtonEvent.
 * PhoneCommunicateEvent memory messages fill PhoneMemoryInfo and decide whether a second SD card
 * area and its label appear. Both event handlers queue their work on the WPF dispatcher before
 * touching bound properties. Opening the app store page publishes ShowTaskCenterEvent with
 * IsAppStoreShow set, and SettingsViewModel clears that flag when it is navigated to.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.IService.DefineEvents;
using QualaRix.Infrastructure;
using System.Windows;
using System.Windows.Input;
using System;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using ValroFen;
namespace QualaRix.Settings.ViewModels
{
    /// <summary>
    /// View model for the navigation view. It exposes one command per destination plus a selection
    /// command that routes by button caption, and keeps the enable and visibility state those
    /// controls bind to.
    /// </summary>
    public class NavigationPageViewModel : BaseViewModel
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly DelegateCommand appCommand;
        private readonly DelegateCommand contactCommand;
        private readonly DelegateCommand messageCommand;
        private readonly DelegateCommand ebookCommand;
        private readonly DelegateCommand videoCommand;
        private readonly DelegateCommand musicCommand;
        private readonly DelegateCommand picturesCommand;
        private readonly DelegateCommand startCommand;
        private readonly DelegateCommand memoryCommand;
        private readonly DelegateCommand sdCardCommand;
        private readonly DelegateCommand sdCard2Command;
        private readonly DelegateCommand appStoreCommand;
        private readonly DelegateCommand<NavigationButton> selectionChangedCommand;

        /// <summary>
        /// Backing field of NavigationButtonEnable. While it is false, the guarded navigation
        /// methods return without doing anything.
        /// </summary>
        private bool navigationButton;
        /// <summary>
        /// Starts as Collapsed. InitMethod sets it to Hidden, and the connect and memory handlers
        /// switch it between Visible and Collapsed.
        /// </summary>
        private Visibility memoryVisibility = Visibility.Collapsed;
        /// <summary>
        /// Label for the first SD card. UpdatePhoneInfo sets it to one of two literals, depending
        /// on whether a second card is reported.
        /// </summary>
        private string sdCardName;
        private PhoneMemory phoneMemoryInfo;
        private Visibility sd2Visibility;

        
        /// <summary>
        /// The commands are created once here and never replaced, so bindings taken from the
        /// getters stay valid. The two handlers are subscribed on the aggregator obtained from the
        /// service locator. With Prism's default Subscribe overload they run on the publishing
        /// thread, which is why both handlers hand their work to the dispatcher.
        /// </summary>
        public NavigationPageViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            this.appCommand = new DelegateCommand(new Action(this.NavigateToAppPage));
            this.contactCommand = new DelegateCommand(new Action(this.NavigateToContactPage));
            this.messageCommand = new DelegateCommand(new Action(this.NavigateToSMSPage));
            this.ebookCommand = new DelegateCommand(new Action(this.NavigateToEbookPage));
            this.videoCommand = new DelegateCommand(new Action(this.NavigateToVideoPage));
            this.musicCommand = new DelegateCommand(new Action(this.NavigateToMusicPage));
            this.picturesCommand = new DelegateCommand(new Action(this.NavigateToPictures));
            this.startCommand = new DelegateCommand(new Action(this.NavigateToStartPage));
            this.memoryCommand = new DelegateCommand(new Action(this.NavigateToMemoryManagePage));
            this.sdCardCommand = new DelegateCommand(new Action(this.NavigateToSDCardManagePage));
            this.sdCard2Command = new DelegateCommand(new Action(this.NavigateToSDCard2ManagePage));
            this.appStoreCommand = new DelegateCommand(new Action(this.NavigateToAppStorePage));
            this.selectionChangedCommand = new DelegateCommand<NavigationButton>(new Action<NavigationButton>(this.SelectionChanged));
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PhoneCommunicateEvent>().Subscribe(new Action<PhoneCommunicateEventArgs<object>>(this.UpdatePhoneInfo));
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PhoneConnectEvent>().Subscribe(new Action<PhoneConnectStatusEventArgs>(this.UpdateConnectStatus));
        }


        #region override BaseViewModel
        /// <summary>
        /// Runs the base handling first, then InitMethod. Each arrival at this view therefore
        /// resets the content region to the unconnected view and disables the navigation buttons
        /// until a connect event arrives.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            InitMethod();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged, unlike the
        /// other properties in this class.
        /// </summary>
        public bool NavigationButtonEnable
        {
            get { return this.navigationButton; }
            set
            {
                this.navigationButton = value;

                RaisePropertyChanged(() => this.NavigationButtonEnable);
            }
        }
        
        public string SDCardName
        {
            get { return sdCardName; }
            set
            {
                if (sdCardName != value)
                {
                    sdCardName = value;
                    RaisePropertyChanged(() => SDCardName);
                }
            }
        }
        
        /// <summary>
        /// Set only from UpdatePhoneInfo. Its hasSDCard2 flag drives SD2Visibility and SDCardName.
        /// </summary>
        public PhoneMemory PhoneMemoryInfo{
            get { return phoneMemoryInfo; }
            set
            {
                if (phoneMemoryInfo != value)
                {
                    phoneMemoryInfo = value;
                    RaisePropertyChanged(() => PhoneMemoryInfo);
                }
            }
        }
        
        public Visibility MemoryVisibility
        {
            get { return memoryVisibility; }
            set
            {
                if (memoryVisibility != value)
                {
                    memoryVisibility = value;
                    RaisePropertyChanged(() => MemoryVisibility);
                }
            }
        }
        
        public Visibility SD2Visibility
        {
            get { return sd2Visibility; }
            set
            {
                if (sd2Visibility != value)
                {
                    sd2Visibility = value;
                    RaisePropertyChanged(() => SD2Visibility);
                }
            }
        }
        #endregion


        #region Command
        /// <summary>
        /// Some getters expose ICommand and others DelegateCommand. All of them return the
        /// instances created in the constructor.
        /// </summary>
        public DelegateCommand StartCommand
        {
            get { return startCommand; }
        }
        public DelegateCommand AppCommand
        {
            get { return this.appCommand; }
        }
        public ICommand ContactCommand
        {
            get { return this.contactCommand; }
        }
        public DelegateCommand MessageCommand
        {
            get
            {
                return this.messageCommand;
            }
        }
        public ICommand EbookCommand
        {
            get { return this.ebookCommand; }
        }
        public DelegateCommand VideoCommand
        {
            get { return this.videoCommand; }
        }
        public ICommand MusicCommand
        {
            get { return this.musicCommand; }
        }
        public ICommand PictureCommand
        {
            get { return this.picturesCommand; }
        }
        public ICommand MemoryCommand
        {
            get { return this.memoryCommand; }
        }
        public ICommand SDCardCommand
        {
            get { return this.sdCardCommand; }
        }
        public ICommand SDCard2Command
        {
            get { return this.sdCard2Command; }
        }
        public ICommand AppStoreCommand
        {
            get { return this.appStoreCommand; }
        }
        /// <summary>
        /// Receives the clicked NavigationButton. SelectionChanged dispatches on its Text.
        /// </summary>
        public DelegateCommand<NavigationButton> SelectionChangedCommand
        {
            get { return this.selectionChangedCommand; }
        }

        #endregion

        #region Events
        /// <summary>
        /// Handles every PhoneCommunicateEvent but acts only on PhoneMemoryInfo messages. The
        /// payload is cast to PhoneMemory, so such a message carrying other data would throw an
        /// InvalidCastException inside the dispatched delegate.
        /// </summary>
        private void UpdatePhoneInfo(PhoneCommunicateEventArgs<object> obj)
        {
            // BeginInvoke queues the work and returns at once. The properties change later on the
            // UI thread, in the order the events were queued.
            Application.Current.Dispatcher.BeginInvoke(
                new System.Threading.ThreadStart(()=>
                {
                    if (obj.phoneMessageType == PhoneMessageType.PhoneMemoryInfo?true:false)
                    {
                        PhoneMemoryInfo = (PhoneMemory)obj.Data;
                        // Example: when hasSDCard2 is true, the second card area is shown and the
                        // first card gets a numbered label. When it is false, the area is
                        // collapsed and the plain label is used.
                        if (PhoneMemoryInfo.hasSDCard2)
                        {
                            SD2Visibility = Visibility.Visible;
                            SDCardName = "SD卡1/";
                        }
                        else 
                        {
                            SD2Visibility = Visibility.Collapsed;
                            SDCardName = "SD卡/";
                        }
                        // The memory area becomes visible after any memory message, even if a
                        // disconnect collapsed it earlier.
                        MemoryVisibility = Visibility.Visible;
                    }
                }));
        }
        /// <summary>
        /// On connect, enables navigation and shows the memory area. On disconnect, disables
        /// navigation and collapses the area. In both cases it then publishes a NavigateButtonEvent
        /// of type PhoneConsole with this view model as sender, after the properties have been
        /// updated.
        /// </summary>
        private void UpdateConnectStatus(PhoneConnectStatusEventArgs obj)
        {
            Application.Current.Dispatcher.BeginInvoke(
                new System.Threading.ThreadStart(() =>
                {

                    if (obj.IsConnect)
                    {
                        NavigationButtonEnable = true;
                        MemoryVisibility = Visibility.Visible;
                    }
                    else
                    {
                        NavigationButtonEnable = false;
                        MemoryVisibility = Visibility.Collapsed;
                    }
                    NavigateButtonEventArgs arg = new NavigateButtonEventArgs()
                    {
                        Sender = this,
                        NavigateType = NavigateType.PhoneConsole,
                    };
                    ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<NavigateButtonEvent>().Publish(arg);
                }));
        }
        #endregion

        #region Method
        
        /// <summary>
        /// Every guarded navigation method has the same shape: return silently while
        /// NavigationButtonEnable is false, otherwise request a relative navigation of
        /// ContentRegion to the named view.
        /// </summary>
        private void NavigateToAppPage()
        {
            if (!NavigationButtonEnable)
                return;
            NavigationUri uri = new NavigationUri(ViewNames.AppPage, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
        }

        private void NavigateToContactPage()
        {
            if (!NavigationButtonEnable)
                return;
            NavigationUri uri = new NavigationUri(ViewNames.ContactPage, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
        }

        private void NavigateToMusicPage()
        {
            if (!NavigationButtonEnable)
                return;

            NavigationUri uri = new NavigationUri(ViewNames.MusicView, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
        }

        private void NavigateToVideoPage()
        {
            if (!NavigationButtonEnable)
                return;
            NavigationUri uri = new NavigationUri(ViewNames.VideosView, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
        }

        private void NavigateToEbookPage()
        {
            if (!NavigationButtonEnable)
                return;
            NavigationUri uri = new NavigationUri(ViewNames.EbookView, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
        }

        private void NavigateToPictures()
        {
            if (!NavigationButtonEnable)
                return;

            NavigationUri uri = new NavigationUri(ViewNames.PicturesView, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
        }

        /// <summary>
        /// Public, unlike most of its siblings, so it can be called directly; it still applies the
        /// same enable check.
        /// </summary>
        public void NavigateToSMSPage()
        {
            if (!NavigationButtonEnable)
                return;
            NavigationUri uri = new NavigationUri(ViewNames.SMSView, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
        }

        /// <summary>
        /// Does not read NavigationButtonEnable. It takes the connection state from the shared
        /// AppContext instead, showing the start page when connected and the unconnected view
        /// otherwise.
        /// </summary>
        private void NavigateToStartPage()
        {
            if (ServiceLocator.Current.GetInstance<QualaRix.Common.AppContext>().IsConnect == ConnectStatus.Connected)
            {
                NavigationUri uri = new NavigationUri(ViewNames.StartPage, UriKind.Relative);
                _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
            }
            else
            {
                NavigationUri uri = new NavigationUri(ViewNames.UnConnectView, UriKind.Relative);
                _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
            }
        }

        private void NavigateToMemoryManagePage()
        {
        }

        private void NavigateToSDCardManagePage()
        {
        }

        private void NavigateToSDCard2ManagePage()
        {
        }

        /// <summary>
        /// Has no enable check, so it works while disconnected. Navigation is requested first, then
        /// ShowTaskCenterEvent is published with IsAppStoreShow true.
        /// </summary>
        public void NavigateToAppStorePage()
        {
            NavigationUri uri = new NavigationUri(ViewNames.AppStoreView, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);
            ShowTaskCenterEventArgs p = new ShowTaskCenterEventArgs();
            p.IsAppStoreShow = true;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish (p);
        }

        /// <summary>
        /// Resets the region and the flags. Hidden, unlike Collapsed, keeps the memory area's
        /// layout space until a connect or memory event changes it.
        /// </summary>
        private void InitMethod()
        {
            NavigationUri uri = new NavigationUri(ViewNames.UnConnectView, UriKind.Relative);
            _regionManager.RequestNavigate(RegionNames.ContentRegion, uri);

            NavigationButtonEnable = false;
            MemoryVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Null buttons and empty captions are ignored. Each known caption calls the matching
        /// navigation method, so that method's checks apply here too, and an unknown caption falls
        /// to the default branch and does nothing. Example: the first caption calls
        /// NavigateToAppStorePage, which navigates even while disconnected.
        /// </summary>
        private void SelectionChanged(NavigationButton button)
        {
            if (null == button || string.IsNullOrEmpty(button.Text))
                return;
            var t = button.Text;
            switch (t)
            {
                case "应用商店":
                    NavigateToAppStorePage();
                    break;
                case "欢迎":
                    NavigateToStartPage();
                    break;
                case "应用管理":
                    NavigateToAppPage();
                    break;
                case "通讯录":
                    NavigateToContactPage();
                    break;
                case "短信":
                    NavigateToSMSPage();
                    break;
                case "照片":
                    NavigateToPictures();
                    break;
                case "视频":
                    NavigateToVideoPage();
                    break;
                case "音乐":
                    NavigateToMusicPage();
                    break;
                case "电子书":
                    NavigateToEbookPage();
                    break;
                default:
                    break;
            }
        }

        #endregion

    }
}
