namespace QualaRix.Model
{
    /// <summary>
    /// Stored as QualaRix.Model.PNPInfo.xml, with VID and PID kept as strings.
    /// </summary>
    public class PNPInfo : IXmlDbObject
    {
        public long SequenceNumber { get; set; }
        public string VID { get; set; }
        public string PID { get; set; }
    }
}
