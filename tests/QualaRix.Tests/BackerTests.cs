/*
 * Calls the private ModifyReg, OnStart and OnStop of QualaRix.Backer.Service through reflection,
 * as its host calls them. The constructor starts StandInPhone and sets a null locator provider, so
 * the service runs with no container. Settings rewrites the stored SettingsInfo before each call,
 * and ModifyReg's registry result follows its IsRelativeApk.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using QualaRix.Common.Tools;
using QualaRix.Model.Service;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// The background service's own paths, called as its host calls them.
    /// </summary>
    public class BackerTests
    {
        /// <summary>
        /// Start returns the running agent's folder when one is alive, so every test class shares
        /// one phone folder.
        /// </summary>
        public BackerTests()
        {
            StandInPhone.Start();
            Locator.None();
        }

        private static object Call(object service, string method, params object[] args)
        {
            // Only non-public instance methods are found; any other name gives null from
            // GetMethod, and the Invoke then throws NullReferenceException.
            return service.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);
        }

        private static void Settings(bool relativeApk)
        {
            // Every stored SettingsInfo is cleared first, so the row saved next is the only one;
            // IsStartSelf is true and FileSavePath is the temp folder in both cases.
            LocalDbHelper.DeleteAll<SettingsInfo>();
            LocalDbHelper.Save(new SettingsInfo { IsStartSelf = true, IsRelativeApk = relativeApk, FileSavePath = Path.GetTempPath() });
        }

        private static void ModifyReg()
        {
            // Static and without parameters, so DoCallBack can run it inside another AppDomain,
            // where a new Service sees that domain's ApplicationBase.
            Call(new QualaRix.Backer.Service(), "ModifyReg");
        }

        [Fact]
        public void ModifyRegKeepsTheApkAssociationAsTheSettingsSay()
        {
            Settings(true);
            // mono-service gives the service its folder without a trailing separator.
            var host = AppDomain.CreateDomain("mono-service", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') });
            // The command path ModifyReg writes from a base folder with no trailing separator must
            // still name an existing file.
            host.DoCallBack(ModifyReg);
            AppDomain.Unload(host);
            using (var key = Registry.ClassesRoot.OpenSubKey(".apk"))
            {
                Assert.Equal("QualaRix.apk", key.GetValue(""));
            }
            using (var command = Registry.ClassesRoot.OpenSubKey(@"QualaRix.apk\shell\open\command"))
            {
                // The command value quotes the program path, so Split('"')[1] is the text inside
                // the first pair of quotes: "/opt/app/x.exe" "%1" gives /opt/app/x.exe.
                Assert.True(File.Exists(((string)command.GetValue("")).Split('"')[1]));
            }
            // With IsRelativeApk false, the same call in the current domain removes the .apk key
            // entirely.
            Settings(false);
            ModifyReg();
            Assert.Null(Registry.ClassesRoot.OpenSubKey(".apk"));
        }

        [Fact]
        public void StartChecksThePhoneRefreshesTheDeviceFileAndStopEndsTheTimers()
        {
            Settings(false);
            var service = new QualaRix.Backer.Service();
            // A new random folder, so Config/Device.ini can only exist after OnStart writes it.
            service.currentPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(service.currentPath);
            Call(service, "OnStart", new object[] { new string[0] });
            Assert.True(service._timerReg.Enabled);
            Assert.True(File.Exists(Path.Combine(service.currentPath, "Config", "Device.ini")));
            var device = new QualaRix.Model.Client.DeviceCode("2717", "FF48");
            // CheckDeviceId reads the Device.ini OnStart wrote; device goes by ref, so the call
            // may replace it.
            Assert.True(new QualaRix.Common.DeviceInfo.DeviceInfo(service.currentPath).CheckDeviceId(ref device));
            // The log lies under the run's own base folder, not under currentPath.
            Assert.Contains("deviceid=QRX0123456789", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Backer.log")));
            // OnStop must disable both timers, the registry one and the other.
            Call(service, "OnStop");
            Assert.False(service._timerReg.Enabled);
            Assert.False(service._timer.Enabled);
        }
    }
}
