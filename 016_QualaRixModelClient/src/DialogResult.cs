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
        No
    }
}
