using QualaRix.Model.Client;
namespace QualaRix.IService
{
    /// <summary>
    /// SMS service contract; NotifySmsAsync takes no arguments and returns nothing.
    /// </summary>
    public interface ISmsService
    {
        void NotifySmsAsync( );

    }
}
