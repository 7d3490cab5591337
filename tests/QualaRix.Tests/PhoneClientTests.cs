/*
 * Calls the static phone-client classes and ADBManager straight against the agent StandInPhone
 * starts, with no service locator. The phone folder lives as long as the agent, so every test in
 * the run shares it; asserts therefore look items up with Contains or Single in lists other tests
 * may also change, and each test's changes stay on the phone after it ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QualaRix.Common.ADB;
using QualaRix.Communicate;
using QualaRix.Model;
using QualaRix.Model.Server;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// 009's phone client and 007's ADBManager against the stand-in phone.
    /// </summary>
    public class PhoneClientTests
    {
        public PhoneClientTests()
        {
            StandInPhone.Start();
        }

        [Fact]
        public void BaseinfoReadsAboutMemoryAndAgentVersion()
        {
            Assert.Equal("MI 3", Baseinfo.AboutPhoneAction().data.model);
            Assert.Equal("76%", Baseinfo.BaseinfoAction().data.batteryLevel);
            // The agent's version code as the sample phone reports it.
            Assert.Equal(3, Baseinfo.AppVersionAction().data.versionCode);
        }

        [Fact]
        public void OldBaseInfoCachesTheRepliesForTheWinFormsScreens()
        {
            // Baseinfo returns nothing checked here; its replies are read back from DataCache
            // using the Service model types, not the Server ones.
            new BaseInfo().Baseinfo();
            var memory = DataCache<QualaRix.Model.Service.ServerResult<QualaRix.Model.Service.ServerPhoneMemory>>.GetCache(DataCacheKey.ServerPhoneMemory);
            Assert.Equal("76%", memory.data.BatteryLevel);
            // With true, SocketGetAppList fills SystemAppList, which holds system packages such as
            // com.android.settings.
            Appinfo.SocketGetAppList(true);
            var system = DataCache<QualaRix.Model.Service.ServerResult<IList<QualaRix.Model.Service.ServerAppDetail>>>.GetCache(DataCacheKey.SystemAppList);
            Assert.Contains(system.data, a => a.PackageName == "com.android.settings");
        }

        [Fact]
        public void AppsInstallUninstallAndFailWithTheInstallersMessage()
        {
            // The sample apk kept in the stubs folder under Root.
            string apk = Path.Combine(StandInPhone.Root, "stubs", "phone", "Sample.apk");
            string message;
            string output = ADBManager.InstallApp(apk);
            // The installer output doubles as the assert message, so a failure shows its text.
            Assert.True(ADBManager.AnalyseInstallResult(output, out message), output);
            // The installed package shows in the list for false with version code 7 and not in the
            // one for true.
            var app = Appinfo.AppInfoAction(false).data.Single(a => a.packageName == "com.example.hello");
            Assert.Equal(7, app.currentVersionCode);
            Assert.DoesNotContain(Appinfo.AppInfoAction(true).data, a => a.packageName == "com.example.hello");

            Assert.Contains("Success", ADBManager.UninstallApp("com.example.hello"));
            Assert.DoesNotContain(Appinfo.AppInfoAction(false).data, a => a.packageName == "com.example.hello");
            // Uninstalling a package that is already gone gives output AnalyseInstallResult reads
            // as a failure.
            Assert.False(ADBManager.AnalyseInstallResult(ADBManager.UninstallApp("com.example.hello"), out message));

            // An insufficient storage failure line maps to the Chinese message for lack of storage
            // space, given through the out parameter.
            Assert.False(ADBManager.AnalyseInstallResult("Failure [INSTALL_FAILED_INSUFFICIENT_STORAGE]", out message));
            Assert.Equal("没有足够的存储空间", message);
        }

        [Fact]
        public void SmsSendListImportDeleteAndRead()
        {
            var sent = SMS.SendSmsAsync(new ServerSMS { address = "10010", body = "查询余额" });
            Assert.True(sent.IsSuccess);
            // The sent message is listed under its returned id with type 2.
            Assert.Contains(SMS.GetSmsListAsync().data, m => m.id == sent.data.id && m.type == 2);

            // Two messages go in one import call; only IsSuccess is checked for it.
            var imported = SMS.ImportSmsAsync(new List<ServerSMS>
            {
                new ServerSMS { address = "1", body = "a", date = "1", type = 1 },
                new ServerSMS { address = "2", body = "b", date = "2", type = 1 }
            });
            Assert.True(imported.IsSuccess);
            // After ReadFinishAsync, message 3 must appear exactly once with read set to 1.
            Assert.True(SMS.ReadFinishAsync("3").IsSuccess);
            Assert.Equal(1, SMS.GetSmsListAsync().data.Single(m => m.id == "3").read);
            Assert.True(SMS.DeleteSmsAsync(sent.data.id).IsSuccess);
            Assert.DoesNotContain(SMS.GetSmsListAsync().data, m => m.id == sent.data.id);
        }

        [Fact]
        public void ContactsAndCallHistoryChangesAreStoredOnThePhone()
        {
            var added = Contacts.AddContact(new ServerContacts { familyName = "王", givenName = "芳", phone = new List<Phone> { new Phone { type = "2", number = "13911112222" } } });
            Assert.True(added.IsSuccess);
            // AddContact's data is the new contact's id.
            var contact = Contacts.GetContactsListAsync().data.Single(c => c.id == added.data);
            contact.givenName = "芳芳";
            Assert.True(Contacts.UpdateContact(contact).IsSuccess);
            // The edit is checked in contacts.json in the phone folder, not only through the
            // client.
            Assert.Contains("芳芳", StandInPhone.Read("contacts.json"));
            Assert.True(Contacts.DeleteConstact(added.data).IsSuccess);
            // Deleting the same id twice reports failure the second time.
            Assert.False(Contacts.DeleteConstact(added.data).IsSuccess);

            var calls = Contacts.GetCallHistoryListAsync().data;
            // Call 2 is listed with isNew "1"; deleting it returns exactly one entry.
            Assert.Equal("1", calls.Single(c => c._id == "2").isNew);
            Assert.Single(Contacts.DeleteCallHistroy(new List<string> { "2" }).data);
        }

        [Fact]
        public void MediaUploadListsTheFileAndAFullCardIsRefused()
        {
            string local = Path.Combine(Path.GetTempPath(), "tune.mp3");
            // A 4-byte file, whose size "4" is passed as text to both the check and the import.
            File.WriteAllBytes(local, new byte[] { 1, 2, 3, 4 });
            var check = Media.CheckSdcardBeforeImport("qualaRix/Music/tune.mp3", "4", "1000", "t", "a", "b", "2", "1", "insert");
            Assert.True(check.IsSuccess);
            var back = Media.FileImport("qualaRix/Music/tune.mp3", "4", local);
            // The relative path comes back under /sdcard/.
            Assert.Equal("/sdcard/qualaRix/Music/tune.mp3", back.data.path);
            Assert.Contains(Media.GetMusicListAsync().data, m => m._data == back.data.path);

            // A size of 999999999999 bytes is refused, with result 1 and msg "502".
            var full = Media.CheckSdcardBeforeImport("x.mp4", "999999999999", "0", "", "", "", "3", "1", "insert");
            Assert.Equal(1, full.result);
            Assert.Equal("502", full.msg);
            Assert.Equal(200, Media.MediaRefresh());
        }

        [Fact]
        public void AdbPushListRemoveAndPull()
        {
            string local = Path.Combine(Path.GetTempPath(), "note.txt");
            File.WriteAllText(local, "hello");
            ADBManager.AddResource(local, "/sdcard/Download/note.txt");
            // TestResource output is matched on "No such", so its absence means the pushed file
            // exists.
            Assert.DoesNotContain("No such", ADBManager.TestResource("/sdcard/Download/note.txt"));
            string back = Path.Combine(Path.GetTempPath(), "note-back.txt");
            ADBManager.DownloadResource(back, "/sdcard/Download/note.txt");
            Assert.Equal("hello", File.ReadAllText(back));
            // A local folder whose name has a space, as a user's folder can have.
            string spaced = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "my notes");
            Directory.CreateDirectory(spaced);
            // Pulling into a folder named with a space must still write the file.
            ADBManager.DownloadResource(Path.Combine(spaced, "note.txt"), "/sdcard/Download/note.txt");
            Assert.Equal("hello", File.ReadAllText(Path.Combine(spaced, "note.txt")));
            ADBManager.DeleteResource("/sdcard/Download/note.txt");
            // After DeleteResource the same probe reports the file missing.
            Assert.Contains("No such", ADBManager.TestResource("/sdcard/Download/note.txt"));
        }
    }
}
