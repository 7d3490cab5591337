/*
 * Drives BaseDataService, SmsDataService and ContactsDataService against the phone StandInPhone
 * runs, with the container Locator.Ensure sets up behind ServiceLocator.
 */
using System.Collections.Generic;
using System.Linq;
using QualaRix.Common;
using QualaRix.DataService;
using QualaRix.DataService.Base;
using QualaRix.DataService.Contacts;
using QualaRix.Model.Server;
using Xunit;

namespace QualaRix.Tests
{
    /// <summary>
    /// 011's data services as the services call them, on the stand-in phone. (AppDataService and
    /// MediasDataService carry WPF image types in their signatures, so Mono cannot load them.)
    /// </summary>
    public class DataServiceTests
    {
        public DataServiceTests()
        {
            StandInPhone.Start();
            Locator.Ensure();
        }

        [Fact]
        public void AboutPhoneSetsTheUploadFoldersFromTheExternalStorage()
        {
            var about = new BaseDataService().GetAboutPhoneInfo();
            Assert.Equal("Xiaomi", about.brand);
            // The music upload folder is the external storage root, /sdcard here, plus
            // qualaRix/Music/ with a trailing slash.
            Assert.Equal("/sdcard/qualaRix/Music/", AppConfig.MusicUploadPath);
            Assert.Equal("76%", new BaseDataService().GetPhoneMemoryInfo().batteryLevel);
        }

        [Fact]
        public void SmsAndContactsReachThePhone()
        {
            var sms = new SmsDataService();
            var sent = sms.SendSmsAsync(new ServerSMS { address = "95555", body = "你好" });
            // The list read back must hold the id the send returned.
            Assert.Contains(sms.GetSmsListAsync().data, m => m.id == sent.data.id);

            var contacts = new ContactsDataService();
            var id = contacts.AddContactsAsync(new ServerContacts { familyName = "赵", givenName = "敏", phone = new List<Phone>() }).data;
            // An unknown id goes in with the new one; only the id that existed comes back, so the
            // result names what was actually deleted.
            var deleted = contacts.BatchDeleteContactsAsync(new List<string> { id, "no-such-id" });
            Assert.Equal(new[] { id }, deleted.data.ToArray());
        }
    }
}
