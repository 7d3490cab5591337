/*
 * The view's bindings read from the AddContactsViewModel that its creator passes in.
 */
using QualaRix.Contacts.ViewModels;
using System.Windows.Controls;

namespace QualaRix.Contacts.Views
{
    public partial class AddContactsView : UserControl
    {
        public AddContactsView(AddContactsViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
