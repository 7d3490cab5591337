/*
 * Connection state with three values; every other name is an alias of Failure or Success.
 */
namespace QualaRix.Model.Client.DefineEventArgs
{
    public enum ConnectStatus
    {
        Failure=0,
        Connecting=1,
        Success=2,
        Disconnected = Failure,
        IsDisConnect = Failure,
        Connected = Success,
        Successed = Success,
        登录成功 = Success
    }
}
