/*
 * Holds one PnP device's identifiers and descriptive strings as a plain value type with public
 * fields and no methods, so nothing keeps the numeric and string ID forms in step.
 */
using System;
using Microsoft.Win32;
using System.Security.Principal;
using System.Management;
using QualaRix.Common.Tools;

namespace QualaRix.Service.Connect
{
    /// <summary>
    /// 可以连接的PnP设备
    /// </summary>
    public struct PnPEntityInfo
    {
        public string PNPDeviceID;
        public string Name;
        public string Description;
        public string Service;
        public string Status;
        public UInt16 VendorID;
        public string VID;
        public UInt16 ProductID;
        public string PID;
        public Guid ClassGuid;
    }
}
