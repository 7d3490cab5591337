using System;
using System.Windows.Threading;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using QualaRix.Infrastructure;
using QualaRix.IService.Connect;
using QualaRix.IService.DefineEvents;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.Settings.Views
{
    /// <summary>
    /// Connects the phone once the page has been drawn, on the UI thread, so that the
    /// PhoneConnectEvent ConnectService publishes reaches the shell's regions there; closes the
    /// dialog on success. On failure its disconnect event takes IndexPageViewModel to
    /// UnConnectView. The page shows each step the connection reports.
    /// </summary>
    public partial class ConnectView
    {
        public ConnectView()
        {
            InitializeComponent();
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ConnectProgressEvent>().Subscribe(ShowProgress);
            Loaded += (sender, e) => Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(Connect));
        }

        private void Connect()
        {
            if (ServiceLocator.Current.GetInstance<IConnectService>().ConnecttingPhone())
            {
                RegionViewsManager.CloseDialogRegion();
            }
        }

        private void ShowProgress(ConnectProgressEventArgs e)
        {
            Dispatcher.Invoke(new Action(() => message.Text = e.Message));
            // Drawn before the connection goes on.
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }
    }
}
