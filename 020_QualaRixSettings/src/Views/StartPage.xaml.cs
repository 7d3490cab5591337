/*
 * Start page code-behind: its more-info click shows MoreInfoView in DialogRegion, and it gets the
 * region manager from the service locator because the page takes no constructor arguments.
 */
using System;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Regions;
using QualaRix.Infrastructure;

namespace QualaRix.Settings.Views
{
    public partial class StartPage
    {
        public StartPage()
        {
            InitializeComponent();
        }

        private void MoreInfo_Click(object sender, RoutedEventArgs e)
        {
            ServiceLocator.Current.GetInstance<IRegionManager>().RequestNavigate(RegionNames.DialogRegion, new NavigationUri(ViewNames.MoreInfoView, UriKind.Relative));
        }
    }
}
