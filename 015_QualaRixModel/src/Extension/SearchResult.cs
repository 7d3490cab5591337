/*
 * Describes a search reply as a count plus a list of entries. Every field of an entry is a string,
 * including download count, score, size and isHD, so these values must be parsed before any
 * arithmetic or test.
 */
using System.Collections.Generic;

namespace QualaRix.Model.Extension
{
    public class SearchResult
    {
        public List<list> list
        {
            get;
            set;
        }

        /// <summary>
        /// Set independently of list, so nothing here keeps it equal to list.Count.
        /// </summary>
        public int count
        {
            get;
            set;
        }
    }

    public class list
    {
        public string apkName
        {
            get;
            set;
        }
        public string packageName
        {
            get;
            set;
        }
        public string apkId
        {
            get;
            set;
        }
        public string author
        {
            get;
            set;
        }
        public string versionName
        {
            get;
            set;
        }
        public string apkDownloadPath
        {
            get;
            set;
        }
        public string downloadNum
        {
            get;
            set;
        }
        public string lastModified
        {
            get;
            set;
        }
        public string score
        {
            get;
            set;
        }
        public string apkLogoPath
        {
            get;
            set;
        }
        public string size
        {
            get;
            set;
        }
        public string isHD
        {
            get;
            set;
        }
    }

    
}
