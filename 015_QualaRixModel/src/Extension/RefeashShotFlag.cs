/*
 * Two refresh states; False is an alias sharing value 0 with compelate.
 */
namespace QualaRix.Model.Extension
{
    public enum RefeashShotFlag
    {
        compelate = 0,
        uncompelate,
        False = compelate
    }
}
