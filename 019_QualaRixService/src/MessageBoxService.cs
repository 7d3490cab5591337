/*
 * Popup entry points that can be called from any thread. Most public methods check whether they
 * run on the WPF dispatcher thread. If they do not, they queue the real work with BeginInvoke and
 * return at once. Dialog instead blocks on an AutoResetEvent until the queued StaDialog has called
 * ShowAlertWindow on the shared AlertViewModel, then returns that model's DialogResult. Show adds
 * a new MessageView per message. ShowDialog creates a new AlertMessageView and
 * AlertMessageViewModel per call and reports the answer through a callback. StartLoading and
 * StopLoading navigate to, and later remove, the loading view in the popup region.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using QualaRix.Common;
using QualaRix.Common.Tools;
using QualaRix.Infrastructure;
using QualaRix.IService;
using QualaRix.Model.Client;
using QualaRix.Model.Client.DefineEventArgs;
using QualaRix.Service.MessageBox;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace QualaRix.Service
{
    public class MessageBoxService : IMessageBoxService
    {
        /// <summary>
        /// Signalled by StaDialog. Because it auto-resets, each Set releases one waiting Dialog
        /// call and then closes again.
        /// </summary>
        private readonly AutoResetEvent _single;
        /// <summary>
        /// One model shared by every Dialog call, resolved once from the container.
        /// </summary>
        private readonly AlertViewModel _alertViewModel;
        private readonly IRegionManager _regionManager;
        public MessageBoxService(IUnityContainer container, IRegionManager regionManager) 
        {
            _regionManager = regionManager;
            _alertViewModel = container.Resolve<AlertViewModel>();
            _single = new AutoResetEvent(false);
        }

        private delegate void DialogAction(string text, string title, DialogType dialogType);

        /// <summary>
        /// 显示模式
        /// </summary>
        /// <param name="text"></param>
        /// <param name="title"></param>
        /// <param name="dialogType"></param>
        /// <returns></returns>
        public DialogResult Dialog(string text, string title = "提示", DialogType dialogType = DialogType.Sure)
        {
            // The wait happens only off the dispatcher thread. Waiting on the dispatcher thread
            // would stop the queued StaDialog from ever running, so WaitOne would never return.
            if (Thread.CurrentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                // Queued at Background priority, so the alert appears after pending
                // higher-priority dispatcher work.
                Application.Current.Dispatcher.BeginInvoke(new DialogAction(StaDialog), DispatcherPriority.Background, text, title, dialogType);
                _single.WaitOne();
            }
            else
            {
                // On the dispatcher thread the alert is shown inline with no wait. Any loading
                // view is removed first so it does not stay over the alert.
                StopLoading();
                _alertViewModel.ShowAlertWindow(text, title, dialogType);
            }
            // Returns whatever DialogResult the shared model holds once ShowAlertWindow has
            // returned.
            return _alertViewModel.DialogResult;
        }

        private void StaDialog(string text, string title, DialogType dialogType)
        {
            StopLoading();
            _alertViewModel.ShowAlertWindow(text, title, dialogType);
            // Set must follow ShowAlertWindow so the blocked caller reads DialogResult only after
            // the alert has been handled on the dispatcher thread.
            _single.Set();
        }

        private delegate void ShwoAction(string message, bool isAutoClose);

        /// <summary>
        /// 显示Message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isAutoClose"></param>
        public void Show(string message, bool isAutoClose = true)
        {
            if (Thread.CurrentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                // Fire-and-forget: the message appears later on the dispatcher thread, after Show
                // has returned.
                Application.Current.Dispatcher.BeginInvoke(new ShwoAction(StaShow), message, isAutoClose);
                return;
            }
            StaShow(message, isAutoClose);
        }

        private void StaShow(string message, bool isAutoClose = true)
        {
            // Each call makes a separate view with its own MessageViewModel, so several messages
            // can sit in the region at once.
            var view = new MessageView(_regionManager);
            // The view is added before ShowMessageWindow, because that method finds its view in
            // the region by DataContext.
            _regionManager.Regions[RegionNames.MessageBoxRegion].Add(view);
            // This is the model that MessageView's constructor created and set as DataContext.
            var model = view.DataContext as MessageViewModel;
            model.ShowMessageWindow(message, isAutoClose);
        }

        /// <summary>
        /// 开始加载
        /// </summary>
        public void StartLoading()
        {
            if (Thread.CurrentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(StaStartLoading));
                return;
            }
            StaStartLoading();
        }

        /// <summary>
        /// 结束加载
        /// </summary>
        public void StopLoading()
        {
            if (Thread.CurrentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(StaStopLoading));
                return;
            }
            StaStopLoading();
        }

        private void StaStartLoading()
        {
            // Navigation is by view name. StaStopLoading later finds the resulting view by its
            // LoadingView type.
            _regionManager.Regions[RegionNames.PopupRegion].RequestNavigate(ViewNames.LoadingView);
        }

        private void StaStopLoading()
        {
            // If no LoadingView is in the region, nothing is removed, but the shell window is
            // still refocused.
            var loadingView = _regionManager.Regions[RegionNames.PopupRegion].Views.FirstOrDefault(x => x is LoadingView);
            if (loadingView != null)
            {
                _regionManager.Regions[RegionNames.PopupRegion].Remove(loadingView);
            }
            RegionViewsManager.ShellWindowsFocus();
        }
        
        private delegate void ShowDialogAction(string text, string title, Action<DialogResult> callBackAction, DialogType dialogType);

        /// <summary>
        /// Window弹出框
        /// </summary>
        /// <param name="text"></param>
        /// <param name="title"></param>
        /// <param name="callBackAction"></param>
        /// <param name="dialogType"></param>
        public void ShowDialog(string text, string title = "提示", Action<DialogResult> callBackAction = null, DialogType dialogType = DialogType.Sure)
        {
            if (Thread.CurrentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                // Returns immediately. The dialog appears later, and the user's answer arrives
                // only through callBackAction.
                Application.Current.Dispatcher.BeginInvoke(new ShowDialogAction(ShowAlertMessageDialog), DispatcherPriority.Background, text, title, callBackAction, dialogType);
                return;
            }
            ShowAlertMessageDialog(text, title, callBackAction, dialogType);
        }

        /// <summary>
        /// Window弹出框
        /// </summary>
        /// <param name="text"></param>
        /// <param name="title"></param>
        /// <param name="callBackAction"></param>
        /// <param name="dialogType"></param>
        public void ShowAlertMessageDialog(string text, string title, Action<DialogResult> callBackAction, DialogType dialogType)
        {
            // A fresh view and model per call, so several alert dialogs can be in the region
            // together, each with its own callback.
            AlertMessageView view = new AlertMessageView();
            _regionManager.Regions[RegionNames.AlertMessageRegion].Add(view);
            AlertMessageViewModel _alertMessageViewModel = new AlertMessageViewModel(_regionManager, callBackAction);
            view.DataContext = _alertMessageViewModel;
            // Must come after DataContext is set, because ShowAlertWindow locates the view by
            // comparing its DataContext with the model.
            _alertMessageViewModel.ShowAlertWindow(text, title, dialogType);
        }
    }
}
