/*
 * Shows a SearchInputViewModel as the DataContext, records in the shared AppContext whether the
 * keyword box has focus, and forwards every text change to the view model's
 * KeywordTextChangedCommand.
 */
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Searchs.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace QualaRix.Searchs.Views
{
    public partial class SearchInputView : UserControl
    {
        public SearchInputView(SearchInputViewModel model)
        {
            InitializeComponent();
            // The text-changed handler casts DataContext back to SearchInputViewModel, so it
            // depends on this assignment.
            DataContext = model;
        }

        #region 当前焦点在输入框内

        private void Keywords_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // AppContext is resolved from the service locator on each event, so the focus flag
            // lands on whatever instance the container hands out.
            var appContext = ServiceLocator.Current.GetInstance<AppContext>();
            appContext.IsKeywordsFocused = true;
        }

        private void Keywords_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var appContext = ServiceLocator.Current.GetInstance<AppContext>();
            appContext.IsKeywordsFocused = false;
        }

        #endregion

        /// <summary>
        /// 输入变化时搜索
        /// </summary>
        private void Keywords_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            ((SearchInputViewModel)DataContext).KeywordTextChangedCommand.Execute();
        }
    }
}
