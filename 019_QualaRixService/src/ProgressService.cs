/*
 * Manages a single progress popup in the progress region from any thread. Show, Update and Close
 * run their work directly on the dispatcher thread, or queue it there with BeginInvoke and return
 * at once. ShowProgress reuses the first view already in the region, or creates and adds a
 * ProgressView, then passes the texts to its ProgressViewModel. UpdateProgress only changes the
 * texts of an existing ProgressView. CloseProgressWindow removes the view and refocuses the shell.
 * An Update that runs before any Show has added a view has no effect.
 */
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using QualaRix.Common;
using QualaRix.Infrastructure;
using QualaRix.IService;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace QualaRix.Service
{
    public class ProgressService : IProgressService
    {
        private readonly IRegionManager _regionManager;
        private delegate void ShowProgressAction(string message,string progressMessage);

        public void Show(string message,string progressMessage = null)
        {
            if (Thread.CurrentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                // Returns before the popup exists. An Update queued afterwards from the same
                // thread runs after this call, because the dispatcher processes items of equal
                // priority in order.
                Application.Current.Dispatcher.BeginInvoke(new ShowProgressAction(ShowProgress), message, progressMessage);
                return;
            }
            ShowProgress(message,progressMessage);
        }

        public void Update(string message, string progressMessage = null)
        {
            if (Thread.CurrentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                Application.Current.Dispatcher.BeginInvoke(new ShowProgressAction(UpdateProgress), message, progressMessage);
                return;
            }
            UpdateProgress(message, progressMessage);
        }

        private void UpdateProgress(string message, string progressMessage)
        {
            // The as-cast yields null when no ProgressView is present, and the update is then
            // skipped.
            var view = _regionManager.Regions[RegionNames.ProgressRegion].Views.FirstOrDefault(x => x is ProgressView) as ProgressView;
            if (view != null)
            {
                var model = view.DataContext as ProgressViewModel;
                model.UpdateMessage(message,progressMessage);
            }
        }

        /// <summary>
        /// 关闭进度条
        /// </summary>
        public void Close()
        {
            if (Thread.CurrentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(CloseProgressWindow));
                return;
            }
            CloseProgressWindow();
        }
        /// <summary>
        /// 关闭进度条
        /// </summary>
        private void CloseProgressWindow()
        {
            // If no ProgressView is present, nothing is removed, but the shell window is still
            // refocused.
            var view = _regionManager.Regions[RegionNames.ProgressRegion].Views.FirstOrDefault(x => x is ProgressView);
            if (view != null)
            {
                _regionManager.Regions[RegionNames.ProgressRegion].Remove(view);
            }
            RegionViewsManager.ShellWindowsFocus();
        }

        /// <summary>
        /// 显示进度条
        /// </summary>
        /// <param name="message"></param>
        private void ShowProgress(string message,string progressMessage = null)
        {
            ProgressView view = null;
            // A new view is created only when the region is empty, so repeated Show calls update
            // one popup instead of stacking them.
            if (_regionManager.Regions[RegionNames.ProgressRegion].Views.Count() == 0)
            {
                view = new ProgressView(_regionManager);
                _regionManager.Regions[RegionNames.ProgressRegion].Add(view);
            }
            else
            {
                // Expects the region's first view to be a ProgressView.
                view = _regionManager.Regions[RegionNames.ProgressRegion].Views.ToList()[0] as ProgressView;
            }
            var model = view.DataContext as ProgressViewModel;
            // A null or empty progressMessage keeps the previously shown progress text.
            model.ShowMessageWindow(message,progressMessage);
        }

        public ProgressService(IUnityContainer container, IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }
    }
}
