/*
 * Keeps lists of IXmlDbObject records as XML files, one file per type, either in a root folder or
 * in a subfolder per ime value. Every write reads the whole list through GetList, changes it in
 * memory and rewrites the whole file with XmlSerializer, all under the single _localSemaphore
 * lock. Records are matched by SequenceNumber, and new ones get the next value from Sequence.dat,
 * a counter shared by every type and every folder. Failures inside the try blocks come back as
 * false, 0, -2, default or an empty list rather than as exceptions, and most are also logged
 * through LoggingHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using QualaRix.Model;

namespace QualaRix.Common.Tools
{
    public class LocalDbHelper
    {
        /// <summary>
        /// Runs once, after the static field initializers, so the paths are already set. If either
        /// step throws, every later use of the class fails with TypeInitializationException.
        /// </summary>
        static LocalDbHelper()
        {
            if (!Directory.Exists(_xmlDbDirectoryPath))
            {
                Directory.CreateDirectory(_xmlDbDirectoryPath);
            }

            if (!File.Exists(_xmlDbSequenceNumberFile))
            {
                // Close releases the handle that File.Create returns. GetSequenceNumber reads the
                // empty file as the start value 10000.
                File.Create(_xmlDbSequenceNumberFile).Close();
            }
        }


        #region Private Members

        /// <summary>
        /// Files for calls without an ime lie directly in this folder. Each ime gets a subfolder
        /// under it, named by the ime text as given.
        /// </summary>
        private static readonly string _xmlDbDirectoryPath = AppConfig.BaseProgramDataDirectory + "QualaRix\\XmlData\\";
        /// <summary>
        /// Set by each ime-based call, one value per thread, so two threads working on different
        /// imes each keep their own folder. The overloads without ime never read it.
        /// </summary>
        [ThreadStatic]
        private static string _xmlDbImeDirectoryPath;
        /// <summary>
        /// Static initializers run in text order, so this line must stay below _xmlDbDirectoryPath.
        /// Placed above it, the field would still be null, and the path would become just
        /// Sequence.dat.
        /// </summary>
        private static readonly string _xmlDbSequenceNumberFile = _xmlDbDirectoryPath + "Sequence.dat";
        /// <summary>
        /// Guards only the read-and-increment of Sequence.dat. Its only callers already hold
        /// _localSemaphore, so the two locks are always taken in that order.
        /// </summary>
        private static readonly object _lockSequenceNumberFileObj = new object();
        /// <summary>
        /// One lock for every type file and every ime folder, so work on different types also waits
        /// in turn.
        /// </summary>
        private static readonly object _localSemaphore = new object();

        /// <summary>
        /// 获取当前所要操作文件的名称，文件名规则：T命名空间+类
        /// </summary>
        private static string FileName<T>()
        {
            // For example QualaRix.Model.PNPInfo.xml. Renaming a type or moving it to another
            // namespace points it at a new, empty file.
            return String.Format("{0}.xml", typeof(T).FullName);
        }

        #endregion


        #region Common Methods

        /// <summary>
        /// 批量保存
        /// </summary>
        public static bool SaveList<T>(List<T> listT) where T : IXmlDbObject
        {
            string fileName = string.Empty;
            FileStream fs = null;
            // Without braces, the lock covers the whole try/catch/finally. The stream is therefore
            // disposed before another thread can read the file.
            lock (_localSemaphore)
            try
            {
                fileName = _xmlDbDirectoryPath + FileName<T>();
                // With forWrite, an existing file that is locked or inaccessible throws here. The
                // catch then returns false instead of overwriting the file with listT alone.
                List<T> listlocal = GetList<T>(true);
                if (listlocal == null)
                {
                    listlocal = new List<T>();
                }

                // Loops over a copy because listlocal changes inside the loop. Each listT item
                // whose number is already stored replaces that record, moves to the end and is
                // removed from listT, so the caller's list is changed too.
                foreach (var item in listlocal.ToList())
                {
                    T tmp = listT.Where(x => x.SequenceNumber == item.SequenceNumber).FirstOrDefault();
                    if (tmp != null)
                    {
                        tmp.SequenceNumber = item.SequenceNumber;
                        listlocal.Remove(item);
                        listlocal.Add(tmp);
                        listT.Remove(tmp);
                    }
                }

                // Whatever is left in listT counts as new and is renumbered, whatever number it
                // had. Example: stored 10001 and 10002, listT holds a 10002 and a 0, and
                // Sequence.dat holds 10002. The 10002 replaces the stored one, the 0 becomes
                // 10003, and the file holds 10001, 10002, 10003.
                foreach (var item in listT)
                {
                    item.SequenceNumber = GetSequenceNumber();
                    listlocal.Add(item);
                }




                // FileMode.Create cuts the existing file to empty, so the whole merged list is
                // written back, not appended.
                XmlSerializer xmltool = new XmlSerializer(typeof(List<T>));
                //以可以读写的方式打开xml文件
                fs = File.Open(fileName, FileMode.Create);
                //将目标序列化后的xml对象写入文件
                xmltool.Serialize(fs, listlocal);

                return true;
            }
            catch (Exception ex)
            {
                // Also reached when listT is null, or when GetList rethrows for a locked file.
                LoggingHelper.Error("XmlDbUtil，文件名：" + fileName, ex);
                return false;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// 成功保存后返回该对象在XML文件中的索引
        /// </summary>
        public static long Save<T>(T obj, string ime) where T : IXmlDbObject
        {
            if (obj != null)
            {
                // Set before the lock is taken. Because the field is thread-static, no other
                // thread can change it in between.
                _xmlDbImeDirectoryPath = _xmlDbDirectoryPath + ime + "\\";
                if (!Directory.Exists(_xmlDbImeDirectoryPath))
                {
                    Directory.CreateDirectory(_xmlDbImeDirectoryPath);
                }

                string fileName = string.Empty;
                FileStream fs = null;
                lock (_localSemaphore)
                try
                {
                    fileName = _xmlDbImeDirectoryPath + FileName<T>();
                    // GetList(ime) sets the same folder again. With forWrite, it throws for a
                    // locked existing file, so the catch returns 0.
                    List<T> listlocal = GetList<T>(ime, true);
                    // A stored record with the same number is removed, and obj goes in at the end
                    // of the list in its place.
                    var tmp = listlocal.Where(x => x.SequenceNumber == obj.SequenceNumber).FirstOrDefault();
                    if (tmp != null)
                    {
                        obj.SequenceNumber = tmp.SequenceNumber;
                        listlocal.Remove(tmp);
                    }
                    // Only 0 means new. A nonzero number that is not in the file is kept as the
                    // caller gave it, while SaveList renumbers such items.
                    if (obj.SequenceNumber == 0)
                    {
                        obj.SequenceNumber = GetSequenceNumber();
                    }
                    listlocal.Add(obj);
                    XmlSerializer xmltool = new XmlSerializer(typeof(List<T>));
                    //以可以读写的方式打开xml文件
                    fs = File.Open(fileName, FileMode.Create);
                    //将目标序列化后的xml对象写入文件
                    xmltool.Serialize(fs, listlocal);
                    return obj.SequenceNumber;
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("XmlDbUtil，文件名：" + fileName, ex);
                    return 0;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                }
            }
            // A null obj writes nothing and returns 0.
            return 0;
        }

        /// <summary>
        /// 成功保存后返回该对象在XML文件中的索引
        /// </summary>
        public static long Save<T>(T obj) where T : IXmlDbObject
        {
            // Same steps as the ime overload, but on the file in the root folder, with the same
            // matching and numbering rules.
            if (obj != null)
            {
                string fileName = string.Empty;
                FileStream fs = null;
                // Reads, rewrites and deletes of a file take turns: a rewrite while another thread
                // had the file open left it empty, and the next save wrote back only its record.
                lock (_localSemaphore)
                try
                {
                    fileName = _xmlDbDirectoryPath + FileName<T>();
                    List<T> listlocal = GetList<T>(true);
                    var tmp = listlocal.Where(x => x.SequenceNumber == obj.SequenceNumber).FirstOrDefault();
                    if (tmp != null)
                    {
                        obj.SequenceNumber = tmp.SequenceNumber;
                        listlocal.Remove(tmp);
                    }
                    if (obj.SequenceNumber == 0)
                    {
                        obj.SequenceNumber = GetSequenceNumber();
                    }
                    listlocal.Add(obj);
                    XmlSerializer xmltool = new XmlSerializer(typeof(List<T>));
                    //以可以读写的方式打开xml文件
                    fs = File.Open(fileName, FileMode.Create);
                    //将目标序列化后的xml对象写入文件
                    xmltool.Serialize(fs, listlocal);
                    return obj.SequenceNumber;
                }
                catch (Exception ex)
                {
                    LoggingHelper.Error("XmlDbUtil，文件名：" + fileName, ex);
                    return 0;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// 删除数据成功返回0;删除失败为-1;删除异常为-2
        /// </summary>
        public static int Delete<T>(T obj, string ime) where T : IXmlDbObject
        {
            // obj must not be null: its SequenceNumber is read before any check, outside any try,
            // so a null throws NullReferenceException to the caller.
            return Delete<T>(obj.SequenceNumber, ime);
        }

        /// <summary>
        /// 删除数据成功返回0;删除失败为-1;删除异常为-2
        /// </summary>
        public static int Delete<T>(T obj) where T : IXmlDbObject
        {
            // Same precondition as above; it deletes only from the file in the root folder.
            return Delete<T>(obj.SequenceNumber);
        }

        /// <summary>
        /// 删除数据成功返回True
        /// </summary>
        /// <returns></returns>
        public static bool DeleteAll<T>() where T : IXmlDbObject
        {
            // Only the root folder file is removed; files of this type in ime subfolders stay.
            string fileName = _xmlDbDirectoryPath + FileName<T>();
            try
            {
                // File.Delete does not throw for a missing file, so that case also returns true.
                File.Delete(fileName);
                return true;
            }
            catch
            {
                // Failures here are not logged.
                return false;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 删除数据成功返回0;删除失败为-1;删除异常为-2
        /// </summary>
        public static int Delete<T>(long sequenceNumber) where T : IXmlDbObject
        {
            string fileName = string.Empty;
            FileStream fs = null;

            lock (_localSemaphore)
            try
            {
                fileName = _xmlDbDirectoryPath + FileName<T>();
                List<T> listlocal = GetList<T>(true);
                // GetList gives an empty list for a missing or malformed file, so both cases end
                // here as -1 and the file is left untouched; one that cannot be opened gives -2.
                if (listlocal == null || listlocal.Count == 0)
                {
                    return -1;
                }
                // Only the first record with this number is removed; the rest of the list is
                // written back unchanged.
                var tmp = listlocal.Where(x => x.SequenceNumber == sequenceNumber).FirstOrDefault();
                if (tmp != null)
                {
                    listlocal.Remove(tmp);
                }
                else
                {
                    // The file is not rewritten when the number is not stored.
                    return -1;
                }


                XmlSerializer xmltool = new XmlSerializer(typeof(List<T>));
                //以可以读写的方式打开xml文件
                fs = File.Open(fileName, FileMode.Create);
                //将目标序列化后的xml对象写入文件
                xmltool.Serialize(fs, listlocal);

                return 0;
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("XmlDbUtil，文件名：" + fileName, ex);
                // Also covers a locked or inaccessible existing file, which GetList rethrows
                // because forWrite is set.
                return -2;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }

        }

        /// <summary>
        /// 删除数据成功返回0;删除失败为-1;删除异常为-2
        /// </summary>
        public static int Delete<T>(long sequenceNumber, string ime) where T : IXmlDbObject
        {
            string fileName = string.Empty;
            FileStream fs = null;
            // The ime folder is created even when nothing ends up deleted.
            _xmlDbImeDirectoryPath = _xmlDbDirectoryPath + ime + "\\";
            if (!Directory.Exists(_xmlDbImeDirectoryPath))
            {
                Directory.CreateDirectory(_xmlDbImeDirectoryPath);
            }

            lock (_localSemaphore)
            try
            {
                fileName = _xmlDbImeDirectoryPath + FileName<T>();
                List<T> listLocal = GetList<T>(ime, true);
                // Same -1 and -2 rules as the root overload, applied to the file in the ime
                // folder.
                if (listLocal == null || listLocal.Count == 0)
                {
                    return -1;
                }
                var tmp = listLocal.Where(x => x.SequenceNumber == sequenceNumber).FirstOrDefault();
                if (tmp != null)
                {
                    listLocal.Remove(tmp);
                }
                else
                {
                    return -1;
                }


                XmlSerializer xmltool = new XmlSerializer(typeof(List<T>));
                //以可以读写的方式打开xml文件
                fs = File.Open(fileName, FileMode.Create);
                //将目标序列化后的xml对象写入文件
                xmltool.Serialize(fs, listLocal);

                return 0;
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("XmlDbUtil，文件名：" + fileName, ex);
                return -2;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }

        }

        /// <summary>
        /// 从本地数据获取指定对象
        /// </summary>
        public static T Get<T>(T obj) where T : IXmlDbObject
        {
            // Only obj.SequenceNumber is used, so the result is the stored copy, not obj. A null
            // obj throws NullReferenceException.
            return Get<T>(obj.SequenceNumber);
        }

        /// <summary>
        /// 从本地数据获取指定对象
        /// </summary>
        public static T Get<T>(long sequenceNumber) where T : IXmlDbObject
        {
            string fileName = string.Empty;

            try
            {
                fileName = _xmlDbDirectoryPath + FileName<T>();
                // Read without forWrite: a locked file is logged and reads as empty. This then
                // returns default(T), just as for a missing number.
                IList<T> listLocal = GetList<T>();
                if (listLocal != null && listLocal.Count > 0)
                {
                    // If several records share the number, the earliest in the file is returned.
                    return listLocal.Where(x => x.SequenceNumber == sequenceNumber).FirstOrDefault();
                }
                return default(T);
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("XmlDbUtil，文件名：" + fileName, ex);
                return default(T);
            }
        }

        /// <summary>
        /// 从本地获取所有集合
        /// </summary>
        /// <param name="forWrite">true when the list is read to be written back whole</param>
        public static List<T> GetList<T>(bool forWrite = false) where T : IXmlDbObject
        {
            string fileName = string.Empty;
            FileStream fs = null;

            // Readers take the lock too, so a read never overlaps a rewrite. The save and delete
            // methods call this while holding it, and Monitor lets the same thread enter again
            // without blocking.
            lock (_localSemaphore)
            try
            {
                fileName = _xmlDbDirectoryPath + FileName<T>();
                // Reads the same List<T> layout that the save and delete methods write.
                XmlSerializer xmlUtil = new XmlSerializer(typeof(List<T>));
                fs = File.OpenRead(fileName);
                List<T> listLocal = (List<T>)xmlUtil.Deserialize(fs);
                return listLocal;
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("XmlDbUtil，文件名：" + fileName, ex);
                // A file that is there but cannot be opened (held by another process, no access)
                // is no empty store: a writer fails instead of rewriting it with its records alone.
                if (forWrite && (ex is IOException || ex is UnauthorizedAccessException) && File.Exists(fileName))
                {
                    // throw keeps the original exception and stack trace. A missing file raises
                    // FileNotFoundException, which is an IOException, but File.Exists is then
                    // false, so it falls through to the empty list.
                    throw;
                }
                // A missing, empty or malformed file is logged and yields an empty list, never
                // null. Readers cannot tell these cases from an empty store.
                return new List<T>();
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        /// <summary>
        /// 从本地获取所有集合
        /// </summary>
        /// <param name="forWrite">true when the list is read to be written back whole</param>
        public static List<T> GetList<T>(string ime, bool forWrite = false) where T : IXmlDbObject
        {
            // Even a plain read creates the ime folder, so listing an unknown ime leaves an empty
            // folder behind.
            _xmlDbImeDirectoryPath = _xmlDbDirectoryPath + ime + "\\";
            if (!Directory.Exists(_xmlDbImeDirectoryPath))
            {
                Directory.CreateDirectory(_xmlDbImeDirectoryPath);
            }
            string fileName = string.Empty;
            FileStream fs = null;

            lock (_localSemaphore)
            try
            {
                fileName = _xmlDbImeDirectoryPath + FileName<T>();
                XmlSerializer xmlUtil = new XmlSerializer(typeof(List<T>));
                fs = File.OpenRead(fileName);
                List<T> listLocal = (List<T>)xmlUtil.Deserialize(fs);
                return listLocal;
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("XmlDbUtil，文件名：" + fileName, ex);
                // Same rethrow rule as the root overload, for the file in the ime folder.
                if (forWrite && (ex is IOException || ex is UnauthorizedAccessException) && File.Exists(fileName))
                {
                    throw;
                }
                return new List<T>();
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Example: an empty Sequence.dat, as the static constructor leaves it, starts at 10000, so
        /// the call writes and returns 10001, and the next one returns 10002.
        /// </summary>
        private static long GetSequenceNumber()
        {
            long sequenceNumber = 10000;

            try
            {
                // Read, increment and write happen under one lock, so two threads of this process
                // never get the same number.
                lock (_lockSequenceNumberFileObj)
                {
                    //文件存在则获取最大序列号
                    if (File.Exists(_xmlDbSequenceNumberFile))
                    {
                        string seqno = File.ReadAllText(_xmlDbSequenceNumberFile, System.Text.Encoding.UTF8);
                        // Contents made only of whitespace count as empty and leave the start
                        // value 10000.
                        if (!string.IsNullOrEmpty(seqno.Trim()))
                        {
                            sequenceNumber = long.Parse(seqno);
                        }
                    }

                    sequenceNumber = sequenceNumber + 1;

                    // Written before returning, so a number is used up even if the caller's save
                    // then fails.
                    File.WriteAllText(_xmlDbSequenceNumberFile, sequenceNumber.ToString(), System.Text.Encoding.UTF8);
                }

                return sequenceNumber;
            }
            catch
            {
                // A read, parse or write failure returns 0, which the save methods then treat as
                // the record's number.
                return 0;
            }
        }

        /// <summary>
        /// Builds, as one string, XML in the layout XmlSerializer gives a List&lt;SettingsInfo&gt;:
        /// one SettingsInfo with SequenceNumber 10011 and fixed flag values. It has no
        /// StartSideWindows element, so that property would read as false.
        /// </summary>
        private static string InitXmlData()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("<?xml version=\"1.0\"?>");
            sb.Append("<ArrayOfSettingsInfo xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
            sb.Append("<SettingsInfo>");
            sb.Append("<SequenceNumber>10011</SequenceNumber>");
            sb.Append("<IsRom>true</IsRom>");
            sb.Append("<IsCloseApp>false</IsCloseApp>");
            sb.Append("<IsStartSelf>true</IsStartSelf>");
            sb.Append("<IsRelativeApk>true</IsRelativeApk>");
            sb.Append("<FileSavePath>C:\\</FileSavePath>");
            sb.Append("<IsFirstStart>false</IsFirstStart>");
            sb.Append("<IsSideWindows>false</IsSideWindows>");
            sb.Append("</SettingsInfo>");
            sb.Append("</ArrayOfSettingsInfo>");

            return sb.ToString();
        }
        #endregion
    }
}
