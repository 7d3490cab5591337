/*
 * Holds the text of a feedback message and a contact string as two plain properties.
 */
using QualaRix.Model.Service;

namespace QualaRix.Model.Extension
{
    public class FeedBackContent
    {
        public string content
        {
            get;
            set;
        }

        public string contackway
        {
            get;
            set;
        }
    }
}
