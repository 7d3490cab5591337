/*
 * Three outcomes for a first screenshot: unfinished, which is 0, failed, or completed.
 */
namespace QualaRix.Model.Extension
{
    public enum FirstScreenShotType
    {
        ShotUncompleted = 0,
        Shotfailed,
        ShotCompleted
    }
}
