/*
 * Tests the local XML object store (LocalDbHelper), the static caches (DataCache and
 * DataCollectionCache) and DeviceInfo's device file, using the same calls the services make. The
 * store and the caches are shared by the whole process, so the assembly attribute turns off
 * parallel test runs so that no two tests change them at once. Store tests first clear the type
 * they count with DeleteAll. Several tests start threads that save or read at the same time, then
 * check that no record was lost or mixed up.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using QualaRix.Common.DeviceInfo;
using QualaRix.Common.Tools;
using QualaRix.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QualaRix.Tests
{
    /// <summary>
    /// The XML object store, the static caches and the encrypted device file, as the services use
    /// them. The run's working folder is a fresh folder, so the store starts empty.
    /// </summary>
    public class StoreTests
    {
        [Fact]
        public void LocalDbHelperSavesListsAndDeletesWithSequenceNumbers()
        {
            // Clears PNPInfo records left by other tests, so that the count of 2 below counts only
            // this test's saves.
            LocalDbHelper.DeleteAll<PNPInfo>();
            long first = LocalDbHelper.Save(new PNPInfo { VID = "18D1", PID = "4EE2" });
            long second = LocalDbHelper.Save(new PNPInfo { VID = "12D1", PID = "1050" });
            // Sequence numbers start above 10000 and each new save takes the next one, so the
            // second save gets first + 1.
            Assert.True(first > 10000);
            Assert.Equal(first + 1, second);

            // Saving a stored record again replaces it instead of adding one.
            var again = new PNPInfo { SequenceNumber = first, VID = "18D1", PID = "0001" };
            Assert.Equal(first, LocalDbHelper.Save(again));
            List<PNPInfo> list = LocalDbHelper.GetList<PNPInfo>();
            Assert.Equal(2, list.Count);
            Assert.Equal("0001", LocalDbHelper.Get<PNPInfo>(first).PID);

            // Delete returns 0 when it removed a record and -1 when no record has that number, as
            // the second delete of the same number shows.
            Assert.Equal(0, LocalDbHelper.Delete<PNPInfo>(first));
            Assert.Equal(-1, LocalDbHelper.Delete<PNPInfo>(first));
            Assert.Single(LocalDbHelper.GetList<PNPInfo>());
        }

        [Fact]
        public void SavesOfTheTaskListAtOnceKeepEveryTask()
        {
            // A finished task, then two downloads saving their state while the task centre reads
            // the list to redraw it.
            LocalDbHelper.DeleteAll<AppDetail>();
            LocalDbHelper.Save(new AppDetail { AppName = "便签", AppStatus = AppStatus.Complete });
            // Each download thread saves the same task object 40 times. The assertion expects
            // exactly one record per name, so those saves must replace the record rather than add
            // to it, and no thread's save may drop another's record.
            var threads = new[] { "微信", "开心消消乐" }.Select(name => new Thread(() =>
            {
                var task = new AppDetail { AppName = name, AppStatus = AppStatus.Downing };
                for (int i = 0; i < 40; i++)
                {
                    LocalDbHelper.Save(task);
                }
            })).Concat(new[] { new Thread(() => { for (int i = 0; i < 40; i++) LocalDbHelper.GetList<AppDetail>(); }) }).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            // Sorted because the threads finish in no fixed order.
            Assert.Equal(new[] { "便签", "开心消消乐", "微信" }, LocalDbHelper.GetList<AppDetail>().Select(t => t.AppName).OrderBy(n => n));
            LocalDbHelper.DeleteAll<AppDetail>();

            // Two whole-list saves of the devices (SaveList, as the service makes them) at once.
            LocalDbHelper.DeleteAll<PNPInfo>();
            threads = new[] { "18D1", "12D1" }.Select(vid => new Thread(() =>
            {
                var devices = new List<PNPInfo> { new PNPInfo { VID = vid } };
                for (int i = 0; i < 100; i++)
                {
                    // ToList makes a new list on each call but holds the same PNPInfo. The
                    // expected two devices mean that repeated saves of that object replace it, and
                    // that the two threads' whole-list saves keep each other's device.
                    LocalDbHelper.SaveList(devices.ToList());
                }
            })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            Assert.Equal(new[] { "12D1", "18D1" }, LocalDbHelper.GetList<PNPInfo>().Select(d => d.VID).OrderBy(v => v));
        }

        [Fact]
        public void LocalDbHelperKeepsPerImeiListsApart()
        {
            // A fresh GUID as the imei means no earlier list exists under it; imei + "b" is never
            // saved, so its list is empty.
            string imei = System.Guid.NewGuid().ToString("N");
            LocalDbHelper.Save(new PNPInfo { VID = "1", PID = "1" }, imei);
            Assert.Single(LocalDbHelper.GetList<PNPInfo>(imei));
            Assert.Empty(LocalDbHelper.GetList<PNPInfo>(imei + "b"));

            // Two phones' lists saved at the same time each land in their own folder.
            var threads = new[] { imei + "c", imei + "d" }.Select(phone => new Thread(() =>
            {
                for (int i = 0; i < 100; i++)
                {
                    // Each iteration saves a new PNPInfo, so each phone should end with exactly
                    // 100 records whose VID is its own key.
                    LocalDbHelper.Save(new PNPInfo { VID = phone }, phone);
                }
            })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            Assert.All(new[] { imei + "c", imei + "d" }, phone => Assert.Equal(Enumerable.Repeat(phone, 100), LocalDbHelper.GetList<PNPInfo>(phone).Select(d => d.VID)));
        }

        [Fact]
        public void DataCachesStoreReplaceAndRemove()
        {
            DataCache<string>.AddCache(DataCacheKey.CurrentFormName, "a");
            DataCache<string>.AddCache(DataCacheKey.CurrentFormName, "b");
            Assert.Equal("b", DataCache<string>.GetCache(DataCacheKey.CurrentFormName));
            DataCache<string>.RemoveCache(DataCacheKey.CurrentFormName);
            // After RemoveCache, GetCache gives the type's default: null for string here, and 0
            // for int below.
            Assert.Null(DataCache<string>.GetCache(DataCacheKey.CurrentFormName));

            DataCollectionCache<int>.AddCollectionCache(DataCacheKey.AppProcess, 5, "com.a");
            DataCollectionCache<int>.AddCollectionCache(DataCacheKey.AppProcess, 7, "com.a");
            Assert.Equal(7, DataCollectionCache<int>.GetCollectionCache(DataCacheKey.AppProcess, "com.a"));
            DataCollectionCache<int>.RemoveCollectionCache(DataCacheKey.AppProcess, "com.a");
            Assert.Equal(0, DataCollectionCache<int>.GetCollectionCache(DataCacheKey.AppProcess, "com.a"));

            // Upgrade threads add and remove their packages while the page reads the cache.
            var threads = Enumerable.Range(0, 4).Select(n => new Thread(() =>
            {
                // Each thread adds key n.i, reads n.(i/2) and removes n.(i-1); at i = 0 it removes
                // "n.-1", which was never added. After the last pass only n.19999 is left, holding
                // 19999.
                for (int i = 0; i < 20000; i++)
                {
                    DataCollectionCache<int>.AddCollectionCache(DataCacheKey.AppProcess, i, n + "." + i);
                    DataCollectionCache<int>.GetCollectionCache(DataCacheKey.AppProcess, n + "." + (i / 2));
                    DataCollectionCache<int>.RemoveCollectionCache(DataCacheKey.AppProcess, n + "." + (i - 1));
                }
            })).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            Assert.All(Enumerable.Range(0, 4), n => Assert.Equal(19999, DataCollectionCache<int>.GetCollectionCache(DataCacheKey.AppProcess, n + ".19999")));
            // The collection cache keeps its entries as a Dictionary<string, int> in DataCache
            // under the same key. A count of 4 means one surviving key per thread, with every
            // earlier key removed, "com.a" included.
            Assert.Equal(4, DataCache<Dictionary<string, int>>.GetCache(DataCacheKey.AppProcess).Count);
        }

        [Fact]
        public void DeviceInfoWritesAnEncryptedFileAndFindsAddedDevices()
        {
            // A new random folder, so DeviceInfo starts with no file of its own.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var info = new DeviceInfo(folder);
            Assert.True(info.AddDeviceCode(new List<Model.Client.DeviceCode>
            {
                new Model.Client.DeviceCode("2717", "FF48", "Xiaomi", "MI 3")
            }));

            string file = Path.Combine(folder, "Config", "Device.ini");
            // The written file must not contain the XML element as plain text.
            Assert.DoesNotContain("<DeviceInfo", File.ReadAllText(file));

            // A second instance on the same folder has to read the file back to find the added
            // device.
            var reread = new DeviceInfo(folder);
            var code = new Model.Client.DeviceCode("2717", "FF48");
            // CheckDeviceId fills in the passed code by ref, which is how MODEL becomes "MI 3".
            Assert.True(reread.CheckDeviceId(ref code));
            Assert.Equal("MI 3", code.MODEL);
            var builtIn = new Model.Client.DeviceCode("12D1", "2505");
            // 12D1/2505 was never added here, yet it is found, so DeviceInfo knows some codes
            // without them being added to the file.
            Assert.True(reread.CheckDeviceId(ref builtIn));
            var unknown = new Model.Client.DeviceCode("FFFF", "FFFF");
            Assert.False(reread.CheckDeviceId(ref unknown));
        }
    }
}
