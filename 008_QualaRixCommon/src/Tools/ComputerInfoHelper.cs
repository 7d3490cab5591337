/*
 * Collects values that describe this computer: the MAC of the first non-loopback interface that
 * has a hardware address, the host name's first IPv4 address, the primary screen size and the
 * machine name.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// What the statistics upload says of this computer.
    /// </summary>
    public class ComputerInfoHelper
    {
        public static string GetMacAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0);
            // Each byte becomes two uppercase hex digits joined by dashes, e.g. 00-1A-2B-3C-4D-5E;
            // if no interface qualifies, the result is empty.
            return nic == null ? string.Empty : string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
        }

        public static string GetIPAddress()
        {
            var address = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            // A host with no IPv4 address, such as an IPv6-only one, reports the loopback address.
            return address == null ? "127.0.0.1" : address.ToString();
        }

        /// <summary>"1920*1080"</summary>
        public static string GetScreenSize()
        {
            // Bounds is the whole primary monitor in pixels, including the area the taskbar
            // covers.
            var bounds = Screen.PrimaryScreen.Bounds;
            return bounds.Width + "*" + bounds.Height;
        }

        public static string GetComputerBrand()
        {
            return System.Environment.MachineName;
        }
    }
}
