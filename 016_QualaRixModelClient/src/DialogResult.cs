namespace QualaRix.Model.Client
{
    /// <summary>
    /// Sure is 0, so a default-initialised result reads as Sure.
    /// </summary>
    public enum DialogResult
    {
        Sure = 0,
        Cancel,
        Yes,
        No,
        // The dialogs' other names for the results above.
        OK = Sure,
        SURE = Sure,
        CANCEL = Cancel,
        YSE = Yes,
        NO = No
    }
}
