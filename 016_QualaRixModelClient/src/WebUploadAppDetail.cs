/*
 * Upload payload with public fields: imei, apkSum, and apkInfo as a list of string-array rows.
 */
using System;
using System.Web;
using System.Collections.Generic;
namespace QualaRix.Model.Client
{
    public class WebUploadAppDetail
    {
        public string imei;
        public string apkSum;
        public List<String[]> apkInfo;
    }
}
