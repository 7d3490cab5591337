/*
 * Base for stored records: each new instance gets a fresh GUID string, and SequenceNumber starts
 * at zero.
 */
using System;

namespace QualaRix.Model
{
    public class BaseModel : IXmlDbObject
    {
        public long SequenceNumber { get; set; }
        public string Guid { get; set; }
        public BaseModel()
        {
            this.Guid = System.Guid.NewGuid().ToString();
        }
    }
}
