/*
 * Shows the task center by building its XAML-defined elements and binding them to a view model
 * that the caller passes in.
 */
using System.Windows;
using System.Windows.Controls;
using QualaRix.TaskCenter.ViewModels;
using QualaRix.Model.Server;
using QualaRix.Model.Client;

namespace QualaRix.TaskCenter.Views
{
    /// <summary>
    /// TaskCenterView.xaml 的交互逻辑
    /// </summary>
    public partial class TaskCenterView : UserControl
    {
        /// <summary>
        /// 构造
        /// </summary>
        public TaskCenterView(TaskCenterViewModel model)
        {
            InitializeComponent();
            // The view's bindings resolve against this view model.
            DataContext = model;
        }


    }
}
