/*
 * Holds one string and one boolean as plain settable properties.
 */
namespace QualaRix.Model.Extension
{
    public class EventArgsInfo
    {
        public string EventArgsString
        {
            get;
            set;
        }

        public bool EventArgsBool
        {
            get;
            set;
        }
    }
}
