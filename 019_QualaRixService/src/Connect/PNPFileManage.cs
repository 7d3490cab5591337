/*
 * Keeps a snapshot of the USB plug-and-play devices in the local database. Recording replaces the
 * stored rows with the current query, and reading returns whatever snapshot was last saved.
 */
using System.Collections.Generic;
using QualaRix.Common.Tools;
using QualaRix.Model.Client;

namespace QualaRix.Service.Connect
{
    public class PNPFileManage
    {


        /// <summary>
        /// 覆盖文件
        /// </summary>
        public static void RecordCurrentPNPList()
        {
            var list = USBQuery.GetPNPInfoList();
            // Deleting before saving leaves only the latest snapshot in the table, with no rows
            // carried over from earlier ones.
            LocalDbHelper.DeleteAll<PNPInfo>();
            LocalDbHelper.SaveList<PNPInfo>(list);
        }

        /// <summary>
        /// 获取插入PNPList
        /// </summary>
        /// <returns></returns>
        public static List<PNPInfo> GetCurrentPNPList()
        {
            
            var oldPNPList = new List<PNPInfo>();
            oldPNPList = LocalDbHelper.GetList<PNPInfo>();
            return oldPNPList;
        }
    }

}
