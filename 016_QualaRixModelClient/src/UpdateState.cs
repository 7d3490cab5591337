/*
 * Update requirement values: None 0, NeedForced 1 and NotForced 2.
 */
namespace QualaRix.Model.Client
{
    public enum UpdateState
    {
        None = 0,
        NeedForced = 1,
        NotForced = 2
    }
}
