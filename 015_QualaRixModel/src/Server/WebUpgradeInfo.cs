/*
 * Holds version and package link data for an upgrade; isUpgrade stays a string, apart from the
 * bool CanUpdate, and Newtonsoft.Json binds the rest by name.
 */
using QualaRix.Model.Service;
using Newtonsoft.Json;

namespace QualaRix.Model.Server
{
    public class WebUpgradeInfo : BaseModel
    {
        public bool CanUpdate { get; set; }

        public string upgradeDesc { get; set; }

        public string isUpgrade { get; set; }

        public string newVersion { get; set; }

        public string fullPkgURL { get; set; }

        public string incrementPkgURL { get; set; }

        public string innerVersion { get; set; }
    }
}
