/*
 * Contract for opening URLs, connecting to a phone, reporting its brand and model, and three bool
 * checks.
 */
namespace QualaRix.IService.Connect
{
    public interface IConnectService
    {
        void OpenUrl(string url);

        bool ConnecttingPhone();

        void FeedBackModeInfo(string brand, string model);

        bool CheckPhoneIn();

        bool CheckPhoneOut();
    }
}
