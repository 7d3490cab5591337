/*
 * Requires every implementing object to expose a readable and writable 64-bit sequence number.
 */
namespace QualaRix.Model
{
    public interface IXmlDbObject
    {
        long SequenceNumber { get; set; }
    }
}
