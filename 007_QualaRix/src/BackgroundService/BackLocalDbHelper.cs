using System.Collections.Generic;
using QualaRix.Common.Tools;
using QualaRix.Model;

namespace QualaRix.BackgroundService
{
    /// <summary>
    /// The background service's access to the program's XML store, the same files the program
    /// reads (the recorded USB devices, the settings).
    /// </summary>
    class BackLocalDbHelper
    {
        /// <summary>
        /// Each method passes straight to LocalDbHelper, so the service and the program read and
        /// write the same XML records.
        /// </summary>
        public static bool DeleteAll<T>() where T : IXmlDbObject
        {
            return LocalDbHelper.DeleteAll<T>();
        }

        public static bool SaveList<T>(List<T> listT) where T : IXmlDbObject
        {
            return LocalDbHelper.SaveList(listT);
        }

        public static List<T> GetList<T>() where T : IXmlDbObject
        {
            return LocalDbHelper.GetList<T>();
        }
    }
}
