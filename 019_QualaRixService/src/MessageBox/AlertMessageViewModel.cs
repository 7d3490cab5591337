/*
 * Backs one alert dialog shown in the alert-message region. ShowAlertWindow stores the text and
 * dialog type, then activates the region view whose DataContext is this instance. Any of the four
 * commands deactivates that view, records the chosen result, passes it to the callback given at
 * construction, and refocuses the shell window. The view must already be in the region, with this
 * model as its DataContext, before ShowAlertWindow is called. Otherwise nothing is activated.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Infrastructure;
using QualaRix.Model.Client;
using System;
using System.Linq;
using System.Windows.Controls;

namespace QualaRix.Service.MessageBox
{
    public class AlertMessageViewModel : BaseViewModel
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// callBackAction may be null, in which case closing only records DialogResult.
        /// </summary>
        public AlertMessageViewModel(IRegionManager regionManager, Action<DialogResult> callBackAction)
        {
            _regionManager = regionManager;
            _callBackAction = callBackAction;
        }
        public string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        public DialogType _dialogType;
        public DialogType DialogType
        {
            get { return _dialogType; }
            set
            {
                _dialogType = value;
                RaisePropertyChanged(() => DialogType);
            }
        }

        private readonly Action<DialogResult> _callBackAction;
        /// <summary>
        /// Set only when a command closes the dialog; until then it keeps its default value.
        /// </summary>
        public DialogResult DialogResult { get; set; }

        /// <summary>
        /// Each property read builds a new command object. All four commands close the dialog in
        /// the same way and differ only in the result they pass.
        /// </summary>
        public DelegateCommand SureCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.HiddenAlertWindow(DialogResult.Sure);
                });
            }
        }
        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.HiddenAlertWindow(DialogResult.Cancel);
                });
            }
        }
        public DelegateCommand YseCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.HiddenAlertWindow(DialogResult.Yes);
                });
            }
        }
        public DelegateCommand NoCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.HiddenAlertWindow(DialogResult.No);
                });
            }
        }

        private void HiddenAlertWindow(DialogResult result)
        {
            // Only active views are searched. Once the dialog has been closed, the view is no
            // longer active and a second command does nothing, so the callback runs at most once
            // per showing.
            var view = _regionManager.Regions[RegionNames.AlertMessageRegion].ActiveViews.FirstOrDefault(x => (x as UserControl).DataContext == this);
            if (view != null)
            {
                // Deactivate hides the view but leaves it in the region's Views collection.
                _regionManager.Regions[RegionNames.AlertMessageRegion].Deactivate(view);
                // The result is stored before the callback runs, so the callback and later readers
                // of DialogResult see the same value.
                DialogResult = result;
                if (_callBackAction != null)
                {
                    _callBackAction(DialogResult);
                }
                RegionViewsManager.ShellWindowsFocus();
            }
        }

        public void ShowAlertWindow(string text, string title, DialogType dialogType)
        {
            this.Text = text;
            this.DialogType = dialogType;
            // Searches Views, which includes inactive views, so a view that was added but not yet
            // activated is still found.
            var view = _regionManager.Regions[RegionNames.AlertMessageRegion].Views.FirstOrDefault(x => (x as UserControl).DataContext == this);
            if (view != null)
            {
                _regionManager.Regions[RegionNames.AlertMessageRegion].Activate(view);
            }
        }
    }
}
