using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using QualaRix.Infrastructure;
using QualaRix.IService.Connect;

namespace QualaRix.Settings.Views
{
    /// <summary>
    /// Connects the phone off the UI thread and closes the dialog on success; the PhoneConnectEvent
    /// that ConnectService publishes enables the pages. On failure its disconnect event takes
    /// IndexPageViewModel to UnConnectView.
    /// </summary>
    public partial class ConnectView
    {
        public ConnectView()
        {
            InitializeComponent();
            Loaded += (sender, e) => Task.Factory.StartNew(Connect);
        }

        private void Connect()
        {
            if (ServiceLocator.Current.GetInstance<IConnectService>().ConnecttingPhone())
            {
                Dispatcher.BeginInvoke(new Action(RegionViewsManager.CloseDialogRegion));
            }
        }
    }
}
