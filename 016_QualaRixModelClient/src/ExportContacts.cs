/*
 * One exported contact row: an id, family and given names, and a single phone number with its
 * type, all as strings.
 */
using QualaRix.Common.Tools;
using System.Runtime.Serialization;

namespace QualaRix.Model.Client
{
    [DataContract]
    public class ExportContacts
    {
        public string Id { get; set; }

        public string FamilyName { get; set; }

        public string GivenName { get; set; }

        public string PhoneType { get; set; }

        public string PhoneNumber { get; set; }

    }
}
