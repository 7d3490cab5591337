/*
 * View model behind the search box. When the keyword-changed command fires, it runs a search and
 * exposes the result and the popup visibility for binding. When a result is picked, it navigates
 * the content region. Both a keyword change and gaining focus first publish ShowTaskCenterEvent
 * with IsAppStoreShow false. SelectedItemChanged is driven by SearchTypeEvent, and when a header
 * row is picked it reads the lists in ResultSearchData from the last successful search.
 * SearchResultDialogEvent lets other code show or hide the result popup through
 * SearchResultVisibile.
 */
using QualaRix.Common;
using QualaRix.Infrastructure;
using QualaRix.IService.DefineEvents;
using QualaRix.IService.Search;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using System;
using System.Windows;
using System.Collections.Generic;
using Microsoft.Practices.Prism;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using ValroFen;
using QualaRix.Common.Tools;

namespace QualaRix.Searchs.ViewModels
{
    /// <summary>
    /// 输入搜索的viewmodel
    /// </summary>
    public class SearchInputViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts empty, which KeywordTextChanged treats as "nothing to search".
        /// </summary>
        private string _keywords = string.Empty;

        /// <summary>
        /// 搜索时的keywords
        /// </summary>
        public string Keywords
        {
            get { return _keywords; }
            set
            {
                // Change notification is raised on every assignment, even when the value is
                // unchanged.
                _keywords = value;
                this.RaisePropertyChanged(() => Keywords);
            }
        }

        /// <summary>
        /// KeywordTextChanged compares Keywords with this text, so a box that still shows the
        /// placeholder is not searched.
        /// </summary>
        private string _watermarkText = "搜索应用、联系人、短信";

        /// <summary>
        /// Null until a search succeeds, and set back to null when the keywords are cleared; header
        /// selections read its ContactsList, MobileAppList and SMSList.
        /// </summary>
        private ResultSearch _resultSearchData;

        /// <summary>
        /// 搜索结果数据
        /// </summary>
        public ResultSearch ResultSearchData
        {
            get { return _resultSearchData; }
            set
            {
                _resultSearchData = value;
                this.RaisePropertyChanged(() => ResultSearchData);
            }
        }

        /// <summary>
        /// Starts Collapsed, so the popup stays hidden until a search returns result code 0 or
        /// SearchResultDialogEvent asks for it.
        /// </summary>
        private Visibility _searchResultVisibile = Visibility.Collapsed;

        /// <summary>
        /// 搜索结果是否显示
        /// </summary>
        public Visibility SearchResultVisibile
        {
            get { return _searchResultVisibile; }
            set
            {
                _searchResultVisibile = value;
                this.RaisePropertyChanged(() => SearchResultVisibile);
            }
        }

        /// <summary>
        /// 水印文本
        /// </summary>
        public string WatermarkText
        {
            get
            {
                return _watermarkText;
            }
            set
            {
                _watermarkText = value;
                this.RaisePropertyChanged(() => WatermarkText);
            }
        }

        #region 全局信号
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISearchService _searchService; //搜索服务
        #endregion

        #region 外放命令

        private DelegateCommand _keywordTextChangedCommand;
        public DelegateCommand KeywordTextChangedCommand
        {
            get
            {
                return _keywordTextChangedCommand;
            }
        }

        private DelegateCommand _onGotFocusCommand;
        public DelegateCommand OnGotFocusCommand
        {
            get
            {
                return _onGotFocusCommand;
            }
        }
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="eventAggregator"></param>
        /// <param name="regionManager"></param>
        /// <param name="searchService"></param>
        public SearchInputViewModel(
            IEventAggregator eventAggregator,
            IRegionManager regionManager,
            ISearchService searchService
        )
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _searchService = searchService;
            // Wired to the keyword text-changed event; the command has no can-execute check.
            _keywordTextChangedCommand = new DelegateCommand(KeywordTextChanged); //按键改变事件
            // Subscribed with Prism's default options, so both handlers run on the thread that
            // publishes the event.
            _eventAggregator.GetEvent<SearchTypeEvent>().Subscribe(SelectedItemChanged);
            _eventAggregator.GetEvent<SearchResultDialogEvent>().Subscribe(SearchResultDialogShowOrHide);
            _onGotFocusCommand = new DelegateCommand(OnGotFocus);
        }
        /// <summary>
        /// 按键改变事件
        /// </summary>
        private void KeywordTextChanged()
        {
            // Every exception is only logged, so a failed search leaves the previous results and
            // visibility as they were.
            try
            {
                #region 关闭任务中心
                LoggingHelper.Debug("KeywordTextChanged In↓↓↓↓↓↓↓↓");
                ShowTaskCenterEventArgs e = new ShowTaskCenterEventArgs();
                e.IsAppStoreShow = false;
                // Published before any search work, so the task center is closed on each keyword
                // change even if the search throws.
                ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish(e);
                #endregion

                // Example: Keywords of "" or of the watermark text hides the popup and drops the
                // old results.
                if (string.IsNullOrEmpty(this.Keywords) || this.Keywords==WatermarkText)
                {
                    SearchResultVisibile = Visibility.Collapsed;
                    ResultSearchData = null;
                }
                else
                {
                    // Reading Result on the returned task blocks this handler until SearchAsync
                    // completes, so the search runs synchronously on the caller's thread.
                    var tasks = _searchService.SearchAsync(Keywords);
                    // Only a response code of 0 updates the data and shows the popup; any other
                    // code leaves whatever was displayed before.
                    if (tasks.Result.Result == 0)
                    {
                        ResultSearchData = tasks.Result.Data;
                        SearchResultVisibile = Visibility.Visible;
                    }
                }
                LoggingHelper.Debug("KeywordTextChanged Out↑↑↑↑↑↑↑↑");
            }
            catch (Exception ex)
            {
                LoggingHelper.Debug("KeywordTextChanged 异常：" + ex.Message);
            }
        }

        /// <summary>
        /// 选择结果
        /// </summary>
        /// <param name="args"></param>
        private void SelectedItemChanged(SearchTypeEventArgs<Object> args)
        {
            // The popup is hidden first, so it stays collapsed even when a disconnected branch
            // returns early.
            SearchResultVisibile = Visibility.Collapsed;
            NavigationUri navigationUri = null;
            // Filled with a NavigateType per case and published after the switch; Sender lets
            // listeners see the event came from this view model.
            var navigateButtonEventArgs = new NavigateButtonEventArgs();
            navigateButtonEventArgs.Sender = this;
            switch (args.SearchType)
            {
                case SearchType.APP:
                    navigateButtonEventArgs.NavigateType = NavigateType.AppStore;
                    // A header row opens the app store with the typed keywords, while an item row
                    // passes that item's Data as a string.
                    if (args.IsHeader)
                    {
                        navigationUri = new NavigationUri(ViewNames.AppStoreView, UriKind.RelativeOrAbsolute);
                        navigationUri.AddParameter(ParameterKey.APPSTORE, Keywords);
                        _regionManager.RequestNavigate(RegionNames.ContentRegion, navigationUri);
                    }
                    else
                    {
                        navigationUri = new NavigationUri(ViewNames.AppStoreView, UriKind.RelativeOrAbsolute);
                        navigationUri.AddParameter(ParameterKey.APPSTORE, args.Data.ToString());
                        _regionManager.RequestNavigate(RegionNames.ContentRegion, navigationUri);
                    }
                    break;
                case SearchType.CONTACT:
                    // When disconnected, the method returns here, so there is no navigation and no
                    // NavigateButtonEvent.
                    if (ServiceLocator.Current.GetInstance<AppContext>().IsConnect == ConnectStatus.IsDisConnect)
                    {
                        return;
                    }
                    navigateButtonEventArgs.NavigateType = NavigateType.Contact;
                    if (args.IsHeader)
                    {
                        navigationUri = new NavigationUri(ViewNames.ContactPage, UriKind.RelativeOrAbsolute);
                        // A header row sends the whole contact list from the last search, with
                        // every IsChecked cleared first so nothing arrives preselected; an empty
                        // or null list is passed as it is.
                        if (ResultSearchData.ContactsList != null &&ResultSearchData.ContactsList.Count>0)
                        {
                            ResultSearchData.ContactsList.ForEach(item => { item.IsChecked = false; });
                        }
                        navigationUri.AddParameter(ParameterKey.CONTACTSLIST, ResultSearchData.ContactsList);
                        _regionManager.RequestNavigate(RegionNames.ContentRegion, navigationUri);
                    }
                    else
                    {
                        navigationUri = new NavigationUri(ViewNames.ContactPage, UriKind.RelativeOrAbsolute);
                        var list = new List<Contacts>();
                        // A single pick is marked checked and wrapped in a one-element list, so
                        // ContactPage receives the same parameter shape as in the header case.
                        Contacts contact = args.Data as Contacts;
                        contact.IsChecked = true;
                        list.Add(contact);
                        navigationUri.AddParameter(ParameterKey.CONTACTSLIST, list);
                        _regionManager.RequestNavigate(RegionNames.ContentRegion, navigationUri);
                    }
                    break;
                case SearchType.APPLICATION:
                    // Same connection check as for contacts: no navigation and no event while
                    // disconnected.
                    if (ServiceLocator.Current.GetInstance<AppContext>().IsConnect == ConnectStatus.IsDisConnect)
                    {
                        return;
                    }
                    navigateButtonEventArgs.NavigateType = NavigateType.Application;
                    if (args.IsHeader)
                    {
                        navigationUri = new NavigationUri(ViewNames.AppPage, UriKind.RelativeOrAbsolute);
                        // As with contacts, every app in the last result is unchecked before the
                        // whole list is passed.
                        if (ResultSearchData.MobileAppList!=null && ResultSearchData.MobileAppList.Count>0)
                        {
                            ResultSearchData.MobileAppList.ForEach(item => { item.IsChecked = false; });
                        }
                        navigationUri.AddParameter(ParameterKey.APPLIST, ResultSearchData.MobileAppList);
                        _regionManager.RequestNavigate(RegionNames.ContentRegion, navigationUri);
                    }
                    else
                    {
                        navigationUri = new NavigationUri(ViewNames.AppPage, UriKind.RelativeOrAbsolute);
                        var list = new List<AppDetail>();
                        // The picked app is marked checked and sent alone in a list under the same
                        // APPLIST key.
                        AppDetail app = args.Data as AppDetail;
                        app.IsChecked = true;
                        list.Add(app);
                        navigationUri.AddParameter(ParameterKey.APPLIST, list);
                        _regionManager.RequestNavigate(RegionNames.ContentRegion, navigationUri);
                    }
                    break;
                case SearchType.SMS:
                    // SMS navigation also needs a connection.
                    if (ServiceLocator.Current.GetInstance<AppContext>().IsConnect == ConnectStatus.IsDisConnect)
                    {
                        return;
                    }
                    navigateButtonEventArgs.NavigateType = NavigateType.SMS;
                    if (args.IsHeader)
                    {
                        navigationUri = new NavigationUri(ViewNames.SMSView, UriKind.RelativeOrAbsolute);
                        // SMS items use IsSelect rather than IsChecked; in the header case all of
                        // them are deselected.
                        if (ResultSearchData.SMSList != null && ResultSearchData.SMSList.Count>0)
                        {
                            ResultSearchData.SMSList.ForEach(item => { item.IsSelect = false; });
                        }
                        navigationUri.AddParameter(ParameterKey.SMSLIST, ResultSearchData.SMSList);
                        _regionManager.RequestNavigate(RegionNames.ContentRegion, navigationUri);
                    }
                    else
                    {
                        navigationUri = new NavigationUri(ViewNames.SMSView, UriKind.RelativeOrAbsolute);
                        var list = new List<SMS>();
                        // The chosen message is preselected and sent as a one-element list under
                        // SMSLIST.
                        SMS sms = args.Data as SMS;
                        sms.IsSelect = true;
                        list.Add(sms);
                        navigationUri.AddParameter(ParameterKey.SMSLIST, list);
                        _regionManager.RequestNavigate(RegionNames.ContentRegion, navigationUri);
                    }
                    break;
                // Unknown types navigate nowhere, but the event below is still published with
                // NavigateType left at its default.
                default:
                    break;
            }
            // Reached for APP, for any connected CONTACT, APPLICATION or SMS pick, and for the
            // default case.
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<NavigateButtonEvent>().Publish(navigateButtonEventArgs);
        }

        /// <summary>
        /// 输入框获得焦点之后，任务中心关闭,并不是应用商店跳转过来的页面
        /// </summary>
        private void OnGotFocus()
        {
            #region 关闭任务中心
            // Publishes the same close-task-center event as KeywordTextChanged, so focusing the
            // box alone is enough to close the task center.
            ShowTaskCenterEventArgs e = new ShowTaskCenterEventArgs();
            e.IsAppStoreShow = false;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish(e);
            #endregion
        }

        /// <summary>
        /// 搜索结果弹出框是否显示
        /// </summary>
        /// <param name="obj">弹出框是否显示</param>
        private void SearchResultDialogShowOrHide(SearchResultDialogEventArgs obj)
        {
            // IsShow true gives Visible and false gives Collapsed; ResultSearchData is untouched,
            // so showing the popup again displays the last results.
            this.SearchResultVisibile = obj.IsShow ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
