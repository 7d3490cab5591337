/*
 * A storable IXmlDbObject record with a SequenceNumber alongside VID and PID strings.
 */
using QualaRix.Common.Tools;

namespace QualaRix.Model.Client
{
    public class PNPInfo :IXmlDbObject
    {
        public long SequenceNumber { get; set; }

        public string VID { get; set; }

        public string PID { get; set; }
    }
}
