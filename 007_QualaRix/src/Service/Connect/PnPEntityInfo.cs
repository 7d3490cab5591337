using System;
using System.Runtime.InteropServices;

namespace QualaRix.Service.Connect
{
    /// <summary>
    /// Identifying details of one plug-and-play device as read from the system.
    /// </summary>
    public struct PnPEntityInfo
    {
        public string PNPDeviceID;         //Plug and play device identifier.
        public string Name;                //Name of the entity on the system from the device manager
        public string Description;         //Description of the entity on the system from the device manager
        public string Service;             //Name of the service running the device
        public string Status;              //Device status
        /// <summary>
        /// VendorID and VID hold the same identifier, one as a number and one as hex text, so both
        /// must be set together.
        /// </summary>
        public UInt16 VendorID;            //Vendor IDdecimal
        public string VID;                 //Vendor ID hex
        /// <summary>
        /// ProductID and PID follow the same rule: a decimal value and its hex text.
        /// </summary>
        public UInt16 ProductID;           //Product ID decimal
        public string PID;                 //Product ID hex
        public Guid ClassGuid;             //GUID value of the ClassGuid which this device belongs to
    }
}
