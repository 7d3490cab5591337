/*
 * Carries a phone model and a brand as two plain string properties.
 */
namespace QualaRix.Model.Extension
{
    public class ConnectFeedback
    {
        public string model
        {
            get;
            set;
        }

        public string brand
        {
            get;
            set;
        }
    }
}
