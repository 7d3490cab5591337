using System;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;
using QualaRix.Model.Client;

namespace QualaRix.Service.Connect
{
    /// <summary>
    /// The plug-and-play devices Windows knows (WMI Win32_PnPEntity), with the USB vendor and
    /// product ids read from their device ids (...VID_18D1&amp;PID_4EE2...).
    /// </summary>
    public class USBQuery
    {
        /// <summary>
        /// Every USB entity, or null when WMI cannot be asked.
        /// </summary>
        public static PnPEntityInfo[] AllPnPEntities
        {
            // Each read runs a fresh WMI query; nothing is cached.
            get
            {
                try
                {
                    var entities = new List<PnPEntityInfo>();
                    // Entities without VID_ and PID_ in their id are skipped below.
                    var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
                    foreach (ManagementObject entity in searcher.Get())
                    {
                        string deviceId = entity["PNPDeviceID"] as string;
                        // A null id counts as no match, since Match.Empty never succeeds.
                        Match match = deviceId == null ? Match.Empty : Regex.Match(deviceId, "VID_([0-9A-F]{4})&PID_([0-9A-F]{4})", RegexOptions.IgnoreCase);
                        if (!match.Success)
                        {
                            continue;
                        }
                        entities.Add(new PnPEntityInfo
                        {
                            PNPDeviceID = deviceId,
                            Name = entity["Name"] as string,
                            Description = entity["Description"] as string,
                            Service = entity["Service"] as string,
                            Status = entity["Status"] as string,
                            VID = match.Groups[1].Value,
                            VendorID = Convert.ToUInt16(match.Groups[1].Value, 16),
                            PID = match.Groups[2].Value,
                            ProductID = Convert.ToUInt16(match.Groups[2].Value, 16),
                            ClassGuid = entity["ClassGuid"] == null ? Guid.Empty : new Guid((string)entity["ClassGuid"])
                        });
                    }
                    return entities.ToArray();
                }
                catch (Exception ex)
                {
                    QualaRix.Common.Tools.LoggingHelper.Error("WMI 查询 USB 设备失败", ex);
                    // null, not an empty array, tells callers WMI could not be asked.
                    return null;
                }
            }
        }

        /// <summary>
        /// The vendor and product ids of the devices now plugged in.
        /// </summary>
        public static List<PNPInfo> GetPNPInfoList()
        {
            var list = new List<PNPInfo>();
            // Read once, since each access queries WMI again. A failed query gives an empty list,
            // the same as no devices.
            var entities = AllPnPEntities;
            if (entities != null)
            {
                foreach (var entity in entities)
                {
                    list.Add(new PNPInfo { VID = entity.VID, PID = entity.PID });
                }
            }
            return list;
        }
    }
}
