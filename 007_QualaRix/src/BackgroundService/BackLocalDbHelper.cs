using QualaRix.Model;

namespace QualaRix.BackgroundService
{
    class BackLocalDbHelper
    {
    }
}
