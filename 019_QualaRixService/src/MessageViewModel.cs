/*
 * Drives one message bar in the message-box region. ShowMessageWindow sets the text, activates the
 * view bound to this model, and raises IsShowMessage. For auto-close it also starts a 4000 ms
 * timer. When that timer fires, HiddenMessageWindow clears IsShowMessage, and a second 500 ms
 * timer then removes the view and activates the last view remaining in the region. CloseCommand
 * takes the same delayed path when this is the only message, and removes the view at once when
 * others remain. Both timers are WinForms timers, which raise Tick on the thread that started
 * them.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using QualaRix.Common;
using QualaRix.Infrastructure;
using System;
using System.Linq;
using System.Windows.Controls;

namespace QualaRix.Service
{
    internal class MessageViewModel : BaseViewModel
    {
        /// <summary>
        /// Milliseconds before an auto-closing message starts to hide: 4000 ms, or 4 seconds.
        /// </summary>
        private const int AUTO_CLOSE_TIME = 4000;
        private readonly IRegionManager _regionManager;

        public MessageViewModel(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }
        /// <summary>
        /// Created only when ShowMessageWindow is called with isAutoClose true.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        /// <summary>
        /// Delays removal of the view by 500 ms after IsShowMessage turns false.
        /// </summary>
        private System.Windows.Forms.Timer _storyTimer;
        private bool _isShowMessage;
        public bool IsShowMessage
        {
            get { return _isShowMessage; }
            set
            {
                _isShowMessage = value;
                RaisePropertyChanged(() => IsShowMessage);
            }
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
        /// <summary>
        /// 关闭消息栏
        /// </summary>
        public DelegateCommand CloseCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // With other messages present, the view is removed at once. For example, with
                    // two views the count is 2, so CloseMessage runs immediately. A lone message
                    // is first hidden and removed 500 ms later.
                    if (_regionManager.Regions[RegionNames.MessageBoxRegion].Views.ToList().Count > 1)
                    {
                        CloseMessage();
                        return;
                    }
                    HiddenMessageWindow();
                });
            }
        }

        private void HiddenMessageWindow()
        {
            IsShowMessage = false;
            // A new timer is made per call. It fires only once, because its Tick handler stops and
            // disposes it.
            _storyTimer = new System.Windows.Forms.Timer();
            _storyTimer.Interval = 500;
            _storyTimer.Tick += _storyTimer_Tick;
            _storyTimer.Start();
        }

        private void _storyTimer_Tick(object sender, EventArgs e)
        {
            // If the view was already removed, for instance by CloseCommand, CloseMessage finds no
            // view and does nothing.
            CloseMessage();
            if (_storyTimer != null)
            {
                _storyTimer.Stop();
                _storyTimer.Dispose();
            }
        }
        private void CloseMessage()
        {
            var view = _regionManager.Regions[RegionNames.MessageBoxRegion].Views.FirstOrDefault(x => (x as UserControl).DataContext == this);
            if (view != null)
            {
                this._regionManager.Regions[RegionNames.MessageBoxRegion].Remove(view);
                // After removal, the last view left in the region's collection is activated,
                // bringing an earlier message back into view.
                var item = _regionManager.Regions[RegionNames.MessageBoxRegion].Views.LastOrDefault();

                if (item != null)
                {
                    this._regionManager.Regions[RegionNames.MessageBoxRegion].Activate(item);
                }
            }
        }

        public void ShowMessageWindow(string text, bool isAutoClose)
        {
            this.Text = text;
            // The view must already be in the region; MessageBoxService adds it before calling
            // this method.
            var view = this._regionManager.Regions[RegionNames.MessageBoxRegion].Views.FirstOrDefault(x => (x as UserControl).DataContext == this);
            if (view != null)
            {
                this._regionManager.Regions[RegionNames.MessageBoxRegion].Activate(view);
            }
            if (isAutoClose)
            {
                _timer = new System.Windows.Forms.Timer();
                //设置计时器的时间间隔
                _timer.Interval = AUTO_CLOSE_TIME;
                _timer.Tick += _timer_Tick;
                _timer.Start();
            }
            // Raised after the timer starts, so the bar becomes visible with auto-close already
            // scheduled.
            IsShowMessage = true;
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            // From show to removal an auto-closing message lasts 4000 + 500 = 4500 ms.
            HiddenMessageWindow();
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }
    }
}
