using System;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Events;
using QualaRix.Infrastructure;
using QualaRix.Settings.ViewModels;
using ValroFen;

namespace QualaRix.Settings.Views
{
    public partial class NavigationPage
    {
        private readonly NavigationPageViewModel viewModel;

        public NavigationPage(NavigationPageViewModel viewModel, IEventAggregator eventAggregator)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
            eventAggregator.GetEvent<NavigateButtonEvent>().Subscribe(ShowNavigateButton);
        }

        /// <summary>
        /// A page asks for the button of what it shows; the phone console is what 欢迎 shows
        /// (StartPage when connected, UnConnectView when not).
        /// </summary>
        private void ShowNavigateButton(NavigateButtonEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                string text = new[] { "应用商店", "通讯录", "应用管理", "短信", "欢迎" }[(int)e.NavigateType];
                ((StackPanel)Content).Children.OfType<NavigationButton>().First(b => b.Text == text).IsChecked = true;
                if (e.NavigateType == NavigateType.PhoneConsole)
                {
                    viewModel.StartCommand.Execute();
                }
            }));
        }
    }
}
