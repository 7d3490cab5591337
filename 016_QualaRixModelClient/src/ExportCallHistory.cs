/*
 * Call-history type for export that adds no members to ServerCallHistory.
 */
using System.Runtime.Serialization;
using QualaRix.Model.Server;

namespace QualaRix.Model.Client
{
    [DataContract]
    public class ExportCallHistory : ServerCallHistory
    {
    }
}
