/*
 * Stores a list with an XmlSerializer for List<T> and reads it back with the same type. Both
 * methods catch every exception, log it and report failure as false or an empty list, so callers
 * never receive the exception.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace QualaRix.Common.Tools
{
    /// <summary>
    /// Export files of lists (contacts, call history, messages) as XML, and reading them back.
    /// </summary>
    public class ExportXml
    {
        public static bool SaveList<T>(string folder, string fileName, IList<T> list)
        {
            try
            {
                Directory.CreateDirectory(folder);
                // FileMode.Create truncates an existing file, so a new export replaces the old
                // content.
                using (FileStream fs = File.Open(Path.Combine(folder, fileName), FileMode.Create))
                {
                    // Copying into List<T> makes the root element match what GetList deserializes,
                    // whatever IList type was passed.
                    new XmlSerializer(typeof(List<T>)).Serialize(fs, new List<T>(list));
                }
                return true;
            }
            catch (System.Exception ex)
            {
                LoggingHelper.Error("导出文件失败：" + fileName, ex);
                return false;
            }
        }

        /// <summary>
        /// An unreadable file gives an empty list.
        /// </summary>
        public static IList<T> GetList<T>(string path)
        {
            try
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    // The cast holds because the serializer was built for List<T>.
                    return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(fs);
                }
            }
            catch (System.Exception ex)
            {
                LoggingHelper.Error("导入文件失败：" + path, ex);
                return new List<T>();
            }
        }
    }
}
