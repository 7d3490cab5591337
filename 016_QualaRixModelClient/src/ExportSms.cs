/*
 * SMS type for export that adds no members to ServerSMS.
 */
using QualaRix.Common.Tools;
using System.Runtime.Serialization;
using QualaRix.Model.Server;
using QualaRix.Common;

namespace QualaRix.Model.Client
{
    [DataContract]
    public class ExportSms : ServerSMS
    {
    }
}
