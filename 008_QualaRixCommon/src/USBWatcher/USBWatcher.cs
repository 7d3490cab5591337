/*
 * AddUSBEventWatcher starts up to two WMI event watchers, one for each non-null handler. They poll
 * every withinInterval for created or deleted Win32_USBControllerDevice instances. The watchers
 * are kept in fields, so one instance tracks one pair, and RemoveUSBEventWatcher stops them. The
 * static WhoUSBControllerDevice turns an event's target instance into the controller's and the
 * device's IDs.
 */
using System;
using System.Management;
using System.Text.RegularExpressions;

namespace QualaRix.Common.USBWatcher
{
    /// <summary>
    /// Watches Windows (WMI) for USB devices plugged in and pulled out
    /// (Win32_USBControllerDevice instances created or deleted).
    /// </summary>
    public class USBWatcher
    {
        /// <summary>
        /// Null until a watcher of that kind is started, and again after RemoveUSBEventWatcher.
        /// </summary>
        private ManagementEventWatcher insertWatcher;
        private ManagementEventWatcher removeWatcher;

        /// <summary>
        /// False when WMI cannot watch (no WMI on the machine); the failure is logged.
        /// </summary>
        public bool AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            try
            {
                // If the remove watcher fails after the insert watcher started, the insert watcher
                // keeps running until RemoveUSBEventWatcher is called.
                return Watch(usbInsertHandler, usbRemoveHandler, withinInterval);
            }
            catch (Exception ex)
            {
                QualaRix.Common.Tools.LoggingHelper.Error("USB 监听启动失败", ex);
                return false;
            }
        }

        private bool Watch(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            var scope = new ManagementScope("root\\CIMV2");
            // Lets the WMI connection use privileges the process token holds.
            scope.Options.EnablePrivileges = true;
            if (usbInsertHandler != null)
            {
                // WITHIN makes WMI poll at this interval: with two seconds, a plugged device may
                // be reported up to about two seconds late.
                insertWatcher = new ManagementEventWatcher(scope, new WqlEventQuery("__InstanceCreationEvent", withinInterval, "TargetInstance ISA 'Win32_USBControllerDevice'"));
                insertWatcher.EventArrived += usbInsertHandler;
                // The handler is attached before Start, so the first event cannot come before
                // anyone is subscribed.
                insertWatcher.Start();
            }
            if (usbRemoveHandler != null)
            {
                removeWatcher = new ManagementEventWatcher(scope, new WqlEventQuery("__InstanceDeletionEvent", withinInterval, "TargetInstance ISA 'Win32_USBControllerDevice'"));
                removeWatcher.EventArrived += usbRemoveHandler;
                removeWatcher.Start();
            }
            return true;
        }

        /// <summary>
        /// Safe to call twice or before AddUSBEventWatcher: null watchers are skipped.
        /// </summary>
        public void RemoveUSBEventWatcher()
        {
            if (insertWatcher != null)
            {
                insertWatcher.Stop();
                insertWatcher = null;
            }
            if (removeWatcher != null)
            {
                removeWatcher.Stop();
                removeWatcher = null;
            }
        }

        /// <summary>
        /// The USB port and the device of an event, from the Antecedent and Dependent references of
        /// its Win32_USBControllerDevice.
        /// </summary>
        public static USBControllerDevice[] WhoUSBControllerDevice(EventArrivedEventArgs e)
        {
            var instance = e.NewEvent["TargetInstance"] as ManagementBaseObject;
            // Events for any other class give null, so callers must check for it.
            if (instance == null || instance.ClassPath.ClassName != "Win32_USBControllerDevice")
            {
                return null;
            }
            string antecedent = instance["Antecedent"] as string ?? "";
            string dependent = instance["Dependent"] as string ?? "";
            return new[]
            {
                new USBControllerDevice
                {
                    // A reference ends in DeviceID="..." with backslashes doubled, e.g.
                    // DeviceID="USB\\VID_xxxx" gives USB\VID_xxxx; with no match, the ID is empty.
                    Antecedent = Regex.Match(antecedent, "DeviceID=\"(.*)\"").Groups[1].Value.Replace("\\\\", "\\"),
                    Dependent = Regex.Match(dependent, "DeviceID=\"(.*)\"").Groups[1].Value.Replace("\\\\", "\\")
                }
            };
        }
    }
}
