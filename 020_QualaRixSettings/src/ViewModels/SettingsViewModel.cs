/*
 * Backs the settings dialog. On each navigation to it, the stored SettingsInfo row, or a set of
 * defaults when none exists, is loaded into bindable properties, and the auto-run entry is set or
 * cancelled according to IsFirstStart. The user edits the flags and picks a folder through a
 * folder browser. Confirming replaces the stored row with a snapshot of the current values, closes
 * the dialog through the inherited CloseCommand and applies the auto-run choice again. Navigating
 * here also publishes ShowTaskCenterEvent with IsAppStoreShow false.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using QualaRix.Common;
using QualaRix.IService.DefineEvents;
using System;
using System.Windows.Forms;
using QualaRix.Common.Tools;
using System.Linq;
using QualaRix.Model.Client.DefineEventArgs;
using System.IO;
using QualaRix.Model.Service;
using Microsoft.Practices.Prism.ViewModel;

namespace QualaRix.Settings.ViewModels
{
    /// <summary>
    /// Dialog view model; the CloseCommand used by Comfirm comes from DialogRegionViewModel.
    /// </summary>
    public class SettingsViewModel : DialogRegionViewModel
    {

        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        
        /// <summary>
        /// Folder chosen or stored; left empty until set, so the getter supplies the drive-based
        /// default when no setting is stored.
        /// </summary>
        private string _savePath;
        
        private DelegateCommand _modifySaveFileCommand;
        private DelegateCommand _comfirmCommand;

        private bool _isRom;
        private bool _isCloseApp;
        private bool _isStartSelf;
        private bool _isFirstStart;
        private bool _isRelativeApk;

        public SettingsViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;

            _comfirmCommand = new DelegateCommand(Comfirm);
            _modifySaveFileCommand = new DelegateCommand(ModifySaveFilePath);
        }


        #region override BaseViewModel
        /// <summary>
        /// The event is published before the base handling and before InitMethod loads settings, so
        /// the flag set by the app store navigation is cleared as soon as this dialog opens.
        /// </summary>
        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            ShowTaskCenterEventArgs arg_t = new ShowTaskCenterEventArgs();
            arg_t.IsAppStoreShow = false;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ShowTaskCenterEvent>().Publish(arg_t);
            base.OnNavigatedTo(navigationContext);
            InitMethod();
        }

        #endregion

        #region Properties
        
        public bool IsRom
        {
            get { return _isRom; }
            set
            {
                if (value != _isRom)
                {
                    _isRom = value;
                    RaisePropertyChanged(()=>IsRom);
                }
            }
        }
        
        public bool IsCloseApp
        {
            get { return _isCloseApp; }
            set
            {
                if (value != _isCloseApp)
                {
                    _isCloseApp = value;
                    RaisePropertyChanged(()=>IsCloseApp);
                }
            }
        }
        
        public bool IsStartSelf
        {
            get { return _isStartSelf; }
            set
            {
                if (value != _isStartSelf)
                {
                    _isStartSelf = value;
                    RaisePropertyChanged(()=>IsStartSelf);
                }
            }
        }
        
        public bool IsFirstStart
        {
            get { return _isFirstStart; }
            set
            {
                if (value != _isFirstStart)
                {
                    _isFirstStart = value;
                    RaisePropertyChanged(()=>IsFirstStart);
                }
            }
        }
        
        public bool IsRelativeApk
        {
            get { return _isRelativeApk; }
            set
            {
                if (value != _isRelativeApk)
                {
                    _isRelativeApk = value;
                    RaisePropertyChanged(()=>IsRelativeApk);
                }
            }
        }
        
        /// <summary>
        /// When no path is set, the default depends on the machine. For example, if a D: drive
        /// exists the getter returns the app folder on D:, otherwise the same folder on C:. The
        /// check runs on every read, so the default is recomputed each time until a value is
        /// stored.
        /// </summary>
        public string SavePath
        {
            get 
            {
              if(string.IsNullOrEmpty(_savePath))
              {
                  if (Directory.Exists(@"D:"))
                      return @"D:\Zalronia\app";
                  else
                      return @"C:\Zalronia\app";
              }
              return _savePath;
            }
            set
            {
                if (value != _savePath)
                {
                    _savePath = value;
                    RaisePropertyChanged(()=>SavePath);
                }
            }
        }
        #endregion

        #region Command
        public DelegateCommand ComfirmCommand
        {
            get { return _comfirmCommand; }
        }

        public DelegateCommand ModifySaveFileCommand
        {
            get { return _modifySaveFileCommand; }
        }
        
        #endregion

        #region Method
        /// <summary>
        /// Only the first stored row is read, which matches Comfirm keeping a single row.
        /// </summary>
        private void InitMethod()
        {
            var m = LocalDbHelper.GetList<SettingsInfo>().FirstOrDefault();
            if (null == m)
            {
                IsRom = false;
                IsCloseApp = false;
                IsStartSelf = true;
                IsRelativeApk = true;
                // Assigning the getter's result to itself copies the computed drive default into
                // _savePath. Later reads and the saved record then use that fixed folder.
                SavePath = SavePath;
                // With no stored row, IsFirstStart is true, so the following check always
                // registers auto-run for the executable in the application base directory.
                IsFirstStart = true;
                if (IsFirstStart)
                {
                    string exeProjectPath = AppDomain.CurrentDomain.BaseDirectory+"QualaRix.exe";
                    string appName = "QualaRix";
                    FirstSelfStart.SetAutoRun(appName, exeProjectPath);
                }
            }
            else
            {
                IsRom = m.IsRom;
                IsCloseApp = m.IsCloseApp;
                IsStartSelf = m.IsStartSelf;
                IsRelativeApk = m.IsRelativeApk;
                SavePath = m.FileSavePath;
                IsFirstStart = m.IsFirstStart;
                // With a stored row, the auto-run entry follows the saved IsFirstStart: it is
                // registered when true and cancelled when false.
                if (IsFirstStart)
                {
                    string exeProjectPath = AppDomain.CurrentDomain.BaseDirectory+"QualaRix.exe";
                    string appName = "QualaRix";
                    FirstSelfStart.SetAutoRun(appName, exeProjectPath);
                }
                else
                {
                    string exeProjectPath = AppDomain.CurrentDomain.BaseDirectory + "QualaRix.exe";
                    string appName = "QualaRix";
                    FirstSelfStart.CancellAutoRun(appName, exeProjectPath);
                }
            }
        }

        /// <summary>
        /// The dialog result is not inspected. A newly created FolderBrowserDialog starts with an
        /// empty SelectedPath, so cancelling leaves SavePath unchanged.
        /// </summary>
        private void ModifySaveFilePath()
        {
            FolderBrowserDialog fold = new FolderBrowserDialog();
            fold.ShowDialog();
            if(fold.SelectedPath != string.Empty)
            SavePath = fold.SelectedPath;
        }

        /// <summary>
        /// Takes a snapshot of the current property values before touching storage, then deletes
        /// all rows and saves the snapshot, keeping at most one row for InitMethod to read.
        /// </summary>
        private void Comfirm()
        {
            SettingsInfo comfirm = new SettingsInfo()
            {
                FileSavePath = SavePath,
                IsRom = IsRom,
                IsCloseApp = IsCloseApp,
                IsStartSelf = IsStartSelf,
                IsRelativeApk = IsRelativeApk,
                IsFirstStart=IsFirstStart,
            };
            // Attempts the delete and save; on a storage error the dialog stays open so the user
            // can confirm again.
            bool isTrue = true;
            do
            {
                try
                {
                    bool idDeleted = LocalDbHelper.DeleteAll<SettingsInfo>();
                    if (idDeleted)
                    {
                        LocalDbHelper.Save<SettingsInfo>(comfirm);
                    }
                    isTrue = false;
                }
                catch
                { 
                    return;
                }
            } while (isTrue);
            // The dialog closes only after the storage step completes. The auto-run entry is then
            // updated by the same rule InitMethod uses.
            CloseCommand.Execute(null);

            if (IsFirstStart)
            {
                string exeProjectPath = AppDomain.CurrentDomain.BaseDirectory + "QualaRix.exe";
                string appName = "QualaRix";
                FirstSelfStart.SetAutoRun(appName, exeProjectPath);
            }
            else
            {
                string exeProjectPath = AppDomain.CurrentDomain.BaseDirectory + "QualaRix.exe";
                string appName = "QualaRix";
                FirstSelfStart.CancellAutoRun(appName, exeProjectPath);
            }
        }
        #endregion

    }
}
