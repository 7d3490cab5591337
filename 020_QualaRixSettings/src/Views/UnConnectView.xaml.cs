/*
 * Page for an unconnected phone: its connect click shows ConnectView in DialogRegion, and
 * ConnectView starts connecting once it has loaded; the region manager comes from the service
 * locator.
 */
using System;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Regions;
using QualaRix.Infrastructure;

namespace QualaRix.Settings.Views
{
    public partial class UnConnectView
    {
        public UnConnectView()
        {
            InitializeComponent();
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            ServiceLocator.Current.GetInstance<IRegionManager>().RequestNavigate(RegionNames.DialogRegion, new NavigationUri(ViewNames.ConnectView, UriKind.Relative));
        }
    }
}
