/*
 * Public fields, not properties, hold imei, apkSum and a list of string arrays.
 */
using System.Collections.Generic;

namespace QualaRix.Model
{
    public class WebUploadAppDetail
    {
        public string imei;
        public string apkSum;
        public List<string[]> apkInfo;
    }
}
