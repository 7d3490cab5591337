/*
 * Backs the e-book page. On navigation it loads the phone's book list through IMediasService, it
 * keeps check-box selection state, and it runs add, export and delete behind a progress overlay
 * with a result message. Service calls run on background tasks. List changes happen on the UI
 * dispatcher, either in OnNavigatedTo or in AddChang and DeleteChang, which handle AddBookEvent
 * and DeleteBook. The add and delete commands leave BookList untouched, so rows appear or vanish
 * only when those events arrive. A phone disconnect empties BookList so the next navigation loads
 * it again.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.IDataService.DefineEvents;
using QualaRix.IService;
using QualaRix.IService.DefineEvents;
using QualaRix.Medias.ViewModels;
using QualaRix.Medias.Views;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Service.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using File = System.IO.File;
using Directory = System.IO.Directory;
using QualaRix.IService.Medias;
using QualaRix.Service;
using System.Windows.Controls;

namespace QualaRix.Medias.ViewModels
{
    /// <summary>
    /// 电子书
    /// </summary>
    public class EbookViewModel : BaseViewModel
    {
        #region private
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// True while at least one row is checked; SelectAll and BtnChangeGrey recompute it from
        /// the rows.
        /// </summary>
        private bool _isClick;
        private bool _isHeaderCheck;

        //接口
        private IMediasService _mediasService;

        //命令
        private DelegateCommand _addbookCommand;        //添加电子书
        private DelegateCommand<Ebook> _deletebookCommand;  //删除电子书
        private DelegateCommand<Ebook> _exportbookCommand;  //导出电子书
        private ObservableCollection<Ebook> _bookList;      //电子书列表
        private DelegateCommand _selectAllCommand;     //全选
        private DelegateCommand<object> _changeGreyCommand;

        private IMessageBoxService _messageBoxService;

        #region
        private Visibility _nodataVisibility = Visibility.Collapsed;
        #endregion
        #endregion

        #region
        /// <summary>
        /// Drives the empty-state view and notifies only on a real change: Visible when a load
        /// finds no books or fails, Collapsed when books load or one is added.
        /// </summary>
        public Visibility NoDataVisibility
        {
            get
            {
                return _nodataVisibility;
            }
            set
            {
                if (_nodataVisibility != value)
                {
                    _nodataVisibility = value;
                    RaisePropertyChanged(() => NoDataVisibility);
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// 导航到
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The pool task only queues the work back onto the dispatcher at Background priority,
            // so the load and the BookList assignment run on the UI thread after pending input and
            // rendering; the wait on the service's Result happens on that thread too.
            Task.Factory.StartNew(new Action(() =>
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                    new System.Threading.ThreadStart(() =>
                    {
                        try
                        {
                            // Books are fetched only when the list is empty, so returning to the
                            // page keeps the current rows; ClearBookCache empties the list on
                            // disconnect to force a fetch, and the BookList getter never returns
                            // null.
                            if (BookList == null || BookList.Count == 0)
                            {
                                if (BookList.Count > 0)
                                {
                                    return;
                                }
                                ClientResult<List<Ebook>> clientResult = _mediasService.GetBookListAsync().Result;
                                if (clientResult.Data != null)
                                {
                                    CustomerPhoneCompare compare = new CustomerPhoneCompare();
                                    // Rows sharing a Remotepath collapse into the first one, e.g.
                                    // two entries for the same remote path give a single row.
                                    var listNoRpeat = clientResult.Data.Distinct(compare).ToList();
                                    BookList = new ObservableCollection<Ebook>(listNoRpeat);
                                    if (BookList.Count == 0)
                                    {
                                        NoDataVisibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        NoDataVisibility = Visibility.Collapsed;
                                    }
                                }
                                else
                                {
                                    NoDataVisibility = Visibility.Visible;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Any failure, including one thrown through Result by the service
                            // call, only shows the empty-state view; nothing is reported to the
                            // user.
                            NoDataVisibility = Visibility.Visible;
                        }
                    }));
            }));
        }
        #endregion

        #region 构造函数
        public EbookViewModel(IEventAggregator eventAggregator, IRegionManager regionManager, IMediasService mediaService, IMessageBoxService messageBoxService)
            : base()
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _mediasService = mediaService;
            _messageBoxService = messageBoxService;

            //注册命令
            _changeGreyCommand = new DelegateCommand<object>(BtnChangeGrey);
            _addbookCommand = new DelegateCommand(AddEbook);
            _deletebookCommand = new DelegateCommand<Ebook>(DeleteEbook);
            _exportbookCommand = new DelegateCommand<Ebook>(ExportEbook);
            _selectAllCommand = new DelegateCommand(SelectAll);

            // Added and deleted books reach the list through these two events rather than through
            // the command handlers; the connect event is taken from the aggregator held by
            // ServiceLocator, not from the injected one.
            _eventAggregator.GetEvent<AddBookEvent>().Subscribe(AddChang);
            _eventAggregator.GetEvent<DeleteBook>().Subscribe(DeleteChang);
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<PhoneConnectEvent>().Subscribe(ClearBookCache);
            InitMethod();
        }
        #endregion

        #region 属性
        /// <summary>
        /// The getter creates an empty collection on first read, so callers need no null check; the
        /// setter swaps the whole collection and notifies the view, while Add, Remove and Clear
        /// rely on the collection's own notifications.
        /// </summary>
        public ObservableCollection<Ebook> BookList
        {
            get
            {
                if (_bookList == null)
                {
                    _bookList = new ObservableCollection<Ebook>();
                }
                return _bookList;
            }
            set
            {
                _bookList = value;
                RaisePropertyChanged(() => BookList);
            }
        }

        /// <summary>
        /// Notifies on every set, even when the value is unchanged.
        /// </summary>
        public bool IsClick
        {
            get
            {
                return _isClick;
            }
            set
            {
                _isClick = value;
                RaisePropertyChanged(() => IsClick);
            }
        }

        /// <summary>
        /// Bound to the header check box: SelectAll copies its value to every row, and
        /// BtnChangeGrey sets it back from the row states.
        /// </summary>
        public bool HeaderCheckBox
        {
            get
            {
                return _isHeaderCheck;
            }
            set
            {
                if (_isHeaderCheck != value)
                {
                    _isHeaderCheck = value;
                    RaisePropertyChanged(() => HeaderCheckBox);
                }
            }
        }

        #endregion

        #region 方法命令
        public DelegateCommand<object> ChangeGreyCommand
        {
            get
            {
                return _changeGreyCommand;
            }
        }

        public DelegateCommand AddEbookCommand
        {
            get
            {
                return _addbookCommand;
            }
        }

        public DelegateCommand<Ebook> ExportEbookCommand
        {
            get
            {
                return _exportbookCommand;
            }
        }

        public DelegateCommand<Ebook> DeleteEBookCommand
        {
            get
            {
                return _deletebookCommand;
            }
        }


        public DelegateCommand SelectAllCommand
        {
            get
            {
                return _selectAllCommand;
            }
        }
        #endregion

        #region methods
        public void InitMethod()
        {

        }

        //添加电子书
        private void AddEbook()
        {
            System.Windows.Forms.OpenFileDialog filedig = new System.Windows.Forms.OpenFileDialog();
            filedig.Filter = "所有支持的类型(*.txt,*.chm,*.pdf,*.ceb,*.epub,*.umd,*.pmlz,*.rb,*.tcr,*.doc,*.docx,*.rtf,*.jar,*.pdb,*.stk，*pdg)|*.txt;*.chm;*.pdf;*.ceb;*.epub;*.umd;*.pmlz;*.rb;*.tcr;*.doc;*.docx;*.rtf;*.jar;*.pdb;*.stk;*.pdg";
            filedig.Multiselect = true;
            if (filedig.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var ebookList = filedig.FileNames.ToList();
                if (ebookList.Count > 0)
                {
                    Task.Factory.StartNew(() =>
                    {                        
                        // The remote paths of the books already listed are passed to AddEbookAsync
                        // together with the chosen local files.
                        List<string> remotepathList = new List<string>();
                        if (BookList == null)
                        {
                            remotepathList.Add("sdcard/example.cs");
                        }
                        else
                        {
                            remotepathList = BookList.Select(item => item.Remotepath).ToList();
                        }
                        // The progress overlay stays up during the blocking service call and is
                        // closed on both branches before the message is shown.
                        ServiceLocator.Current.GetInstance<IProgressService>().Show("正在导入电子书，请稍等...");
                        ClientResult<bool> result = _mediasService.AddEbookAsync(ebookList, remotepathList).Result;
                        // A Result of 0 means success; any other value shows the service's Msg
                        // after the failure text.
                        if (result.Result == 0)
                        {
                            ServiceLocator.Current.GetInstance<IProgressService>().Close();
                            _messageBoxService.Show("添加成功");
                        }
                        else
                        {
                            ServiceLocator.Current.GetInstance<IProgressService>().Close();
                            _messageBoxService.Show("添加失败," + result.Msg);
                        }
                        // Phone memory info is refreshed after every attempt, whether it succeeded
                        // or not.
                        ServiceLocator.Current.GetInstance<GetPhoneInfoService>().GetPhoneMemoryInfo();
                    });
                }
            }
        }

        //导出电子书
        private void ExportEbook (Ebook book)
        {
            // The book argument is ignored and every checked row is exported; the paths are
            // collected before the folder dialog opens, so checks changed while it is open do not
            // count.
            var nameList = BookList.Where(item => item.IsChecked).Select(item => item.Remotepath).ToList();
            if (nameList.Count == 0)
            {
                return;
            }
            else
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = "选择导出路径";
                dialog.ShowNewFolderButton = true;
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // SelectedPath is read on the pool thread after the dialog has closed with
                        // OK.
                        string selectPath = dialog.SelectedPath;
                        ServiceLocator.Current.GetInstance<IProgressService>().Show("正在导出电子书，请稍等...");
                        // The overlay is closed before the result is checked, so it closes on both
                        // success and failure.
                        ClientResult<bool> clientResult = _mediasService.ExportDatuimAsync(ResourceType.EBOOK, selectPath, nameList).Result;
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        if(clientResult.Result == 0)
                        {
                            _messageBoxService.Show("导出成功");
                        }
                        else
                        {
                            _messageBoxService.Show("导出失败");
                        }
                    });
                }
            }
        }

        //删除电子书
        private void DeleteEbook(Ebook book)
        {
            // The argument is ignored and the checked rows decide what is deleted; nothing happens
            // when the list is empty or no row is checked.
            if (BookList.Count == 0)
            {
                return;
            }
            var nameList = BookList.Where(item => item.IsChecked).Select(item => item.Remotepath).ToList();
            if (nameList.Count == 0)
            {
                return;
            }
            // Deletion runs only on a Yes answer; the rows stay in BookList until DeleteBook
            // events remove them in DeleteChang.
            _messageBoxService.ShowDialog("确定删除电子书吗？", "警告", dialogResult =>
            {
                if (dialogResult == QualaRix.Model.Client.DialogResult.Yes)
                {
                    Task.Factory.StartNew(() =>
                    {
                        ServiceLocator.Current.GetInstance<IProgressService>().Show("正在删除电子书，请稍等...");
                        ClientResult<bool> clientResult = _mediasService.DeleteEbookAsync(nameList).Result;
                        ServiceLocator.Current.GetInstance<IProgressService>().Close();
                        if(clientResult.Result == 0)
                        {
                            _messageBoxService.Show("删除成功");
                        }
                        else
                        {
                            _messageBoxService.Show("删除失败");
                        }
                        ServiceLocator.Current.GetInstance<GetPhoneInfoService>().GetPhoneMemoryInfo();
                    });
                }
            }, DialogType.YesNo);
        }

        //全选
        private void SelectAll()
        {
            if(BookList != null)
            {
                // Every row takes the header state, and IsClick then reflects whether any row is
                // checked, so an empty list leaves IsClick false even with the header ticked.
                if (HeaderCheckBox == true)
                {
                    BookList.ToList().ForEach(item => { item.IsChecked = true; });
                }
                if (HeaderCheckBox == false)
                {
                    BookList.ToList().ForEach(item => { item.IsChecked = false; });
                }
                if (BookList.Where(item => item.IsChecked == true).Count() > 0)
                {
                    IsClick = true;
                }
                else
                {
                    IsClick = false;
                }
            }
        }


        private void BtnChangeGrey(object obj)
        {
            // dynamic lets any object with a bool IsChecked be toggled, such as a row from the
            // view or the removed book passed by DeleteChang; an object without that property
            // throws at run time.
            dynamic child = obj;
            child.IsChecked = !child.IsChecked;

            if (BookList.ToList() != null || BookList.ToList().Count > 0)
            {
                // The header and IsClick are recomputed from the rows after the toggle, e.g. with
                // 3 rows: 2 checked gives IsClick true and header false, 3 checked gives both
                // true, and 0 checked gives both false.
                var checkList = BookList.Where(item => item.IsChecked).ToList();

                if (checkList.Count > 0)
                {
                    IsClick = true;
                }
                if (checkList.Count == BookList.Count && checkList.Count > 0)
                {
                    HeaderCheckBox = true;
                    IsClick = true;
                }

                if (checkList.Count != BookList.Count)
                {
                    HeaderCheckBox = false;
                }

                if (checkList.Count == 0)
                {
                    HeaderCheckBox = false;
                    IsClick = false;
                }
            }
            else
            {
                HeaderCheckBox = false;
                IsClick = false;
                HeaderCheckBox = false;
            }
        }

        public void AddChang(MediasEventArgs<object> args)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
            {
                Ebook book = new Ebook();
                // Name and Format come from the converted path, while Remotepath keeps the path
                // exactly as received; e.g. /sdcard/Books/a.txt gives Name a and Format txt,
                // because the dot from GetExtension is removed.
                string remotepath = HandleSpecialCharInPath.FanForPathWithBlank(args.remotepath);
                book.Remotepath = args.remotepath;
                book.Name = System.IO.Path.GetFileNameWithoutExtension(remotepath);
                book.Format = System.IO.Path.GetExtension(remotepath).Replace(".", "");


                // Date and size are read from the local copy, not the phone; if that file does not
                // exist, reading Length throws FileNotFoundException.
                System.IO.FileInfo bookFile = new System.IO.FileInfo(HandleSpecialCharInPath.FanForPathWithBlank(args.localpath));
                book.Revisetime = bookFile.LastWriteTime.ToString("MM月dd日 HH:mm");
                // The length is passed to CountSize in its string form, e.g. 1536 bytes is shown
                // as 1.50 KB.
                book.Size = CountSize(bookFile.Length.ToString());

                if (BookList == null)
                {
                    BookList = new ObservableCollection<Ebook>();
                }
                BookList.Add(book);
                NoDataVisibility = Visibility.Collapsed;
            }));
        }

        public void DeleteChang(MediasEventArgs<object> args)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
            {
                // The stored Remotepath is compared with FanHandleSpecial of the event path, which
                // is a different conversion from the one AddChang applies; only the first match is
                // removed.
                Ebook ebook = BookList.ToList().Where(item => item.Remotepath == HandleSpecialCharInPath.FanHandleSpecial(args.remotepath)).ToList().FirstOrDefault();
                if (ebook != null)
                {
                    BookList.Remove(ebook);
                    // Passing the removed book toggles only that detached object, but the recount
                    // resets the header and IsClick from the remaining rows, e.g. deleting the
                    // only checked row sets both false.
                    BtnChangeGrey(ebook);
                }
            }));
        }

        private void ClearBookCache(PhoneConnectStatusEventArgs args)
        {
            // Only a disconnect clears the list, and the empty list makes the next OnNavigatedTo
            // fetch again.
            if (!args.IsConnect)
            {
                BookList.Clear();
            }
        }
        #endregion


        #region 计算单位
        /// <summary>
        /// Size is a byte count as text; each constant is the lower bound of the next unit, and the
        /// value is divided by the largest bound not above it and printed with two decimals.
        /// </summary>
        static string CountSize(string Size)
        {
            double ctByte = 1024;
            double ctKb = 1024 * 1024;
            double ctMb = 1024 * 1024 * 1024;
            // The cast makes the product double, because 1024 to the fourth power would overflow
            // int, while the smaller products still fit in int.
            double ctGb = (double)1024 * 1024 * 1024 * 1024;
            string count = "";
            double countsize = 0;
            // Text that is not a number throws FormatException, and values below 1024, negatives
            // included, print as Byte; e.g. 5242880 is at least 1048576 and below 1073741824, so
            // it prints 5.00 MB.
            countsize = Convert.ToDouble(Size);
            if (countsize < ctByte)
            {
                count = countsize.ToString("F2") + " Byte";
            }
            else if (countsize >= ctByte && countsize < ctKb)
            {
                double calc = countsize / ctByte;
                count = calc.ToString("F2") + " KB";
            }
            else if (countsize >= ctKb && countsize < ctMb)
            {
                double calc = countsize / ctKb;
                count = calc.ToString("F2") + " MB";
            }
            else if (countsize >= ctMb && countsize < ctGb)
            {
                double calc = countsize / ctMb;
                count = calc.ToString("F2") + " GB";
            }
            else if (countsize >= ctGb)
            {
                double calc = countsize / ctGb;
                count = calc.ToString("F2") + " TB";
            }
            return count;
        }
        #endregion
    }
}
