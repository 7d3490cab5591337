/*
 * Defines named message kinds, numbered consecutively from zero.
 */
using System.Windows.Forms;

namespace QualaRix.Default
{
    public enum MsgType
    {
        /// <summary>
        /// Later members count up by one from here, so inserting or reordering changes their
        /// numeric values.
        /// </summary>
        CopySucc = 0,
        SubmitSucc,
        NoSDSard,
        OffMemoryCapacity,
        OffSDCapacity,
        MoveFail,
        UninstallFail,
        UpdateFail,
        PPTVTip,
        LastVersion,
        NoReDownload,
        CommitFail,
        OperateSucc,
        OperateFail,
        SaveSucc,
        TryLater
    }
}
