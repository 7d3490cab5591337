/*
 * Update stages numbered None 0, Download 1, Copy 2 and Restart 3.
 */
namespace QualaRix.Model.Client
{
    public enum UpdateProcess:int
    {
        None = 0,
        Download = 1,
        Copy=2,
        Restart =3

    }
}
