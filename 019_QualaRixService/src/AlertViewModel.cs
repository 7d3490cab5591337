/*
 * Drives an alert dialog hosted in the alert region. ShowAlertWindow fills in the text and dialog
 * type, then activates the region view whose DataContext is this instance. Each button command
 * deactivates that same view, stores the pressed button in DialogResult and returns focus to the
 * shell window. The view must already be registered in the alert region with this instance as its
 * DataContext; otherwise showing and hiding do nothing.
 */
using System.Linq;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using QualaRix.Common;
using QualaRix.Infrastructure;
using QualaRix.Model.Client;
namespace QualaRix.Service
{
    public class AlertViewModel : BaseViewModel
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Public backing fields: writing _text or _dialogType directly skips RaisePropertyChanged,
        /// so bound views are not refreshed.
        /// </summary>
        public string _text;
        public DialogType _dialogType;
        public AlertViewModel(IEventAggregator eventAggregator, IRegionManager regionManager)
        {
            this._regionManager = regionManager;
            this._eventAggregator = eventAggregator;
        }

        public string Text
        {
            get { return this._text; }
            set
            {
                this._text = value;
                this.RaisePropertyChanged(() => this.Text);
            }
        }

        public DialogType DialogType
        {
            get { return this._dialogType; }
            set
            {
                this._dialogType = value;
                this.RaisePropertyChanged(() => this.DialogType);
            }
        }

        /// <summary>
        /// Raises no change notification and is written only when a button hides a found view, so
        /// it keeps its previous value until then.
        /// </summary>
        public DialogResult DialogResult { get; set; }

        /// <summary>
        /// Each read builds a new command. The four commands differ only in the DialogResult value
        /// handed to HiddenAlertWindow.
        /// </summary>
        public DelegateCommand SureCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    HiddenAlertWindow(DialogResult.SURE);
                });
            }
        }

        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    HiddenAlertWindow(DialogResult.CANCEL);
                });
            }
        }

        public DelegateCommand YseCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    HiddenAlertWindow(DialogResult.YSE);
                });
            }
        }

        public DelegateCommand NoCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    HiddenAlertWindow(DialogResult.NO);
                });
            }
        }

        private void HiddenAlertWindow(DialogResult result)
        {
            // Only active views are searched, so pressing a button while the alert is not shown
            // changes nothing. Each view in the region is read as a UserControl to compare its
            // DataContext.
            var region = _regionManager.Regions[RegionNames.AlertRegion].ActiveViews.FirstOrDefault(x => (x as UserControl).DataContext == this);
            if (region != null)
            {
                this._regionManager.Regions[RegionNames.AlertRegion].Deactivate(region);
                DialogResult = result;

                //回到桌面
                RegionViewsManager.ShellWindowsFocus();
            }
        }

        public void ShowAlertWindow(string text, string title, DialogType dialogType)
        {
            this.Text = text;
            this.DialogType = dialogType;

            // Searches all registered views, not just active ones, so a hidden alert can be found
            // and shown again. Text and type are set first so the view shows the new values.
            var region = _regionManager.Regions[RegionNames.AlertRegion].Views.FirstOrDefault(x => (x as UserControl).DataContext == this);
            if (region != null)
            {
                this._regionManager.Regions[RegionNames.AlertRegion].Activate(region);
            }
        }
    }
}
