/*
 * Holds the title and progress texts of one progress popup, plus its close command.
 * ShowMessageWindow and UpdateMessage both always replace the title, and replace the progress text
 * only when a non-empty one is given. Only ShowMessageWindow also activates the view bound to this
 * model. The close command removes that view and activates the last view left in the progress
 * region.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using QualaRix.Common;
using QualaRix.Infrastructure;
using QualaRix.Service.MessageBox;
using System.Linq;
using System.Windows.Controls;

namespace QualaRix.Service
{
    public class ProgressViewModel : BaseViewModel
    {
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Built on first read and then cached, so every binding receives the same command
        /// instance.
        /// </summary>
        private DelegateCommand _closeCommand;
        /// <summary>
        /// Both texts start as empty strings rather than null.
        /// </summary>
        private string _titleMessage = string.Empty;
        private string _progressMessage = string.Empty;
        public ProgressViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }
        /// <summary>
        /// 关闭消息栏
        /// </summary>
        public DelegateCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(() =>
                    {
                        // Guard for an empty region, where there is nothing to remove.
                        if (_regionManager.Regions[RegionNames.ProgressRegion].Views.ToList().Count > 0)
                        {
                            CloseMessage();
                        }
                    });
                }
                return _closeCommand;
            }
        }
        public string TitleMessage
        {
            get { return _titleMessage; }
            set
            {
                _titleMessage = value;
                RaisePropertyChanged(() => TitleMessage);
            }
        }
        public string ProgressMessage
        {
            get { return _progressMessage; }
            set
            {
                _progressMessage = value;
                RaisePropertyChanged(() => ProgressMessage);
            }
        }
        private void CloseMessage()
        {
            var view = _regionManager.Regions[RegionNames.ProgressRegion].Views.FirstOrDefault(x => (x as UserControl).DataContext == this);
            if (view != null)
            {
                this._regionManager.Regions[RegionNames.ProgressRegion].Remove(view);
                // Whatever view is last in the region after removal becomes the active one.
                var item = _regionManager.Regions[RegionNames.ProgressRegion].Views.LastOrDefault();

                if (item != null)
                {
                    this._regionManager.Regions[RegionNames.ProgressRegion].Activate(item);
                }
            }
        }

        public void ShowMessageWindow(string text,string progressMessage = null)
        {
            this.TitleMessage = text;
            // A null or empty value leaves the old progress text. For example, Show("A", "50%")
            // followed by Update("B") displays "B" with "50%".
            if (!string.IsNullOrEmpty(progressMessage))
            {
                this.ProgressMessage = progressMessage;
            }
            // The view must already be in the region; ProgressService adds it before calling this
            // method.
            var view = this._regionManager.Regions[RegionNames.ProgressRegion].Views.FirstOrDefault(x => (x as UserControl).DataContext == this);
            if (view != null)
            {
                this._regionManager.Regions[RegionNames.ProgressRegion].Activate(view);
            }
        }

        /// <summary>
        /// Changes the texts only, without activating the view.
        /// </summary>
        public void UpdateMessage(string text,string progressMessage = null)
        {
            this.TitleMessage = text;
            if (!string.IsNullOrEmpty(progressMessage))
            {
                this.ProgressMessage = progressMessage;
            }
        }
    }
}
