/*
 * Names the long-running operation an app is in; Updating, Moving and UnInstalling are aliases of
 * values 2 to 4.
 */
namespace QualaRix.Model.Client
{
    public enum AppProcess
    {
        None = 0,


        IsBusyProcess = 1,

        UpdateProcess = 2,

        MoveProcess = 3,

        UninstallProcess = 4,
        UnInstalling = UninstallProcess,
        Updating = UpdateProcess,
        Moving = MoveProcess
    }
}
