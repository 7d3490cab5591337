/*
 * Reads phone details and memory figures through Baseinfo and turns every storage size into a
 * gigabyte string with two decimals, such as "0.50GB". GetAboutPhoneInfo also rewrites the media
 * upload paths in AppConfig from the phone's external storage directory. Size conversion depends
 * on static unit state: GetSizeChange reads the unit from the raw string and sets CurSizeUnit and
 * SizeChange, then MemoryConvert strips that unit and divides by SizeChange. MemoryTrim removes
 * the "GB" suffix again so percentages and remainders can be calculated. Exceptions are caught, so
 * callers may get an entity that is only partly filled.
 */
using System;
using QualaRix.Communicate;
using QualaRix.Model.Server;
using QualaRix.IDataService.Base;
using QualaRix.Model.Client;
using QualaRix.Common.Tools;
using QualaRix.Common;
using System.Security.Cryptography;

namespace QualaRix.DataService.Base
{
    public class BaseDataService : IBaseDataService
    {
        /// <summary>
        /// Output unit appended to every converted size, and the suffix that MemoryTrim strips
        /// before parsing.
        /// </summary>
        private static string SizeUnit = "GB";
        private static string CurSizeUnit = "GB";
        /// <summary>
        /// Divisor from the last parsed unit to GB, and CurSizeUnit holds that unit. Both are
        /// static and are overwritten by every GetSizeChange call.
        /// </summary>
        private static int SizeChange = 1;

        /// <summary>
        /// 获取手机信息
        /// </summary>
        public void GetAllPhoneInfo()
        {

        }

        public AboutPhone GetAboutPhoneInfo()
        {
            var entity = new AboutPhone();
            try
            {

                // If Baseinfo throws or returns null data, the catch below returns the entity with
                // only the fields set before the failure.
                var serverResult = Baseinfo.AboutPhoneAction();
                //升级媒体文件上传的路径
                InitMediaUploadPath(serverResult);
                entity.brand = serverResult.data.brand;
                entity.IMEI = serverResult.data.IMEI;
                entity.kernelVersion = serverResult.data.kernelVersion;
                entity.model = serverResult.data.model;
                entity.netWorkOperator = serverResult.data.netWorkOperator;
                entity.netWorkType = serverResult.data.netWorkType;
                entity.processor = serverResult.data.processor;
                entity.ram = serverResult.data.ram;
                entity.screenPixel = serverResult.data.screenPixel;
                entity.systemVersion = serverResult.data.systemVersion;
                entity.availableROM = this.MemoryConvert(serverResult.data.availableROM);
                entity.totalROM = this.MemoryConvert(serverResult.data.totalROM);
                entity.usedROM = this.MemoryConvert(serverResult.data.usedROM);
            }
            catch (Exception)
            {

            }
            return entity;
        }

        private static void InitMediaUploadPath(ServerResult<ServerAboutPhone> serverResult)
        {
            // Each path is the phone's external storage directory plus a fixed subfolder, for
            // example "/sdcard" gives "/sdcard/qualaRix/Music/".
            AppConfig.VideoUploadPath = serverResult.data.externalStorageDirectory + "/qualaRix/Movies/";
            AppConfig.MusicUploadPath = serverResult.data.externalStorageDirectory + "/qualaRix/Music/";
            AppConfig.PicturesUploadPath = serverResult.data.externalStorageDirectory + "/qualaRix/Pictures/";
            // The ebook path uses its own subfolder rather than the qualaRix tree.
            AppConfig.EboookUPloadPath = serverResult.data.externalStorageDirectory + "/subook/suite/";
        }

        public PhoneMemory GetPhoneMemoryInfo()
        {
            var entity = new PhoneMemory();
            try
            {
                var serverResult = Baseinfo.BaseinfoAction();
                entity.availableROM = this.MemoryConvert(serverResult.data.availableROM);
                entity.availableSDCard2Memeory = this.MemoryConvert(serverResult.data.availableSDCard2Memeory);
                entity.availableSDCardMemeory = this.MemoryConvert(serverResult.data.availableSDCardMemeory);
                entity.batteryLevel = serverResult.data.batteryLevel;
                entity.batteryStatus = serverResult.data.batteryStatus;
                entity.totalROM = this.MemoryConvert(serverResult.data.totalROM);
                entity.totalSDCard2Memory = this.MemoryConvert(serverResult.data.totalSDCard2Memory);
                entity.totalSDCardMemory = this.MemoryConvert(serverResult.data.totalSDCardMemory);
                entity.usedROM = this.MemoryConvert(serverResult.data.usedROM);
                entity.usedSDCard2Memory = this.MemoryConvert(serverResult.data.usedSDCard2Memory);
                entity.usedSDCardMemory = this.MemoryConvert(serverResult.data.usedSDCardMemory);

                // A percentage is computed only when both sizes converted, that is, when Baseinfo
                // returned both values, and the total is non-zero. Otherwise the percent field
                // keeps its default.
                if (entity.usedROM != null && entity.totalROM != null)
                {
                    if (Convert.ToDouble(this.MemoryTrim(entity.totalROM)) != 0)
                    {
                        // Convert.ToInt16 rounds to the nearest value instead of truncating. For
                        // example, used 12.34 and total 32.00 give 38.5625, which becomes 39.
                        entity.totalRomUsePercent = (int)Convert.ToInt16(Convert.ToDouble(this.MemoryTrim(entity.usedROM)) / Convert.ToDouble(this.MemoryTrim(entity.totalROM)) * (double)100);
                    }
                }
                if (entity.usedSDCardMemory != null && entity.totalSDCardMemory != null)
                {
                    if (Convert.ToDouble(this.MemoryTrim(entity.totalSDCardMemory)) != 0)
                    {
                        entity.sdCardMemoryUsePercent = (int)Convert.ToInt16(Convert.ToDouble(this.MemoryTrim(entity.usedSDCardMemory)) / Convert.ToDouble(this.MemoryTrim(entity.totalSDCardMemory)) * (double)100);
                    }
                    // The remainder is total minus used in GB. For example, 32.00 - 12.34 gives
                    // "19.66GB". It is set even when the total is zero.
                    entity.sdCardMemoryRemainder = (Convert.ToDouble(this.MemoryTrim(entity.totalSDCardMemory))
                                                 - Convert.ToDouble(this.MemoryTrim(entity.usedSDCardMemory))).ToString("0.00") + SizeUnit;
                }
                if (entity.usedSDCard2Memory != null && entity.totalSDCard2Memory != null)
                {
                    if (Convert.ToDouble(this.MemoryTrim(entity.totalSDCard2Memory)) != 0)
                    {
                        entity.sdCard2MemoryUsePercent = (int)Convert.ToInt16(Convert.ToDouble(this.MemoryTrim(entity.usedSDCard2Memory)) / Convert.ToDouble(this.MemoryTrim(entity.totalSDCard2Memory)) * (double)100);
                    }
                    entity.sdCard2MemoryRemainder = (Convert.ToDouble(this.MemoryTrim(entity.totalSDCard2Memory))
                                                - Convert.ToDouble(this.MemoryTrim(entity.usedSDCard2Memory))).ToString("0.00") + SizeUnit;
                    // The second card is reported as present only when Baseinfo gave both its used
                    // and total sizes.
                    entity.hasSDCard2 = true;
                }
            }
            catch (Exception)
            {

            }
            return entity;
        }

        /// <summary>
        /// The checks run in the order GB, MB, KB, B because "GB", "MB" and "KB" all contain "B". A
        /// string with no unit matches nothing and keeps the unit and divisor from the previous
        /// call.
        /// </summary>
        private void GetSizeChange(string size)
        {
            if (size.ToUpper().IndexOf("GB") > -1)
            {
                CurSizeUnit = "GB";
                SizeChange = 1;
            }
            else if (size.ToUpper().IndexOf("MB") > -1)
            {
                CurSizeUnit = "MB";
                SizeChange = 1024;
            }
            else if (size.ToUpper().IndexOf("KB") > -1)
            {
                CurSizeUnit = "KB";
                SizeChange = 1048576;    //1024*1024
            }
            else if (size.ToUpper().IndexOf("B") > -1)
            {
                CurSizeUnit = "B";
                SizeChange = 1024*1024*1024;
            }
        }

        /// <summary>
        /// Converts a raw size to GB. For example, "512 MB" sets the divisor to 1024 and strips
        /// "MB" and spaces to leave "512", which gives 0.5 and so "0.50GB". A null size stays null,
        /// which makes the callers skip their calculations.
        /// </summary>
        private string MemoryConvert(string size)
        {
            string result = null;
            if (size != null)
            {
                this.GetSizeChange(size);
                size = size.ToUpper().Replace(CurSizeUnit, "").Replace(" ", "");
                result = (Convert.ToDouble(size) / SizeChange).ToString("0.00") + SizeUnit;
            }
            return result;
        }

        private string MemoryTrim(string memory)
        {
            return memory.Trim().ToUpper().Replace(SizeUnit, "");
        }

        /// <summary>
        /// 获取手机助手APK信息
        /// </summary>
        public SuiteApkInfo GetSNSuiteVersion()
        {
            var entity = new SuiteApkInfo();
            try
            {
                var serverResult = Baseinfo.AppVersionAction();
                entity.versionCode = serverResult.data.versionCode;
            }
            catch (Exception ex)
            {
              // On failure the error is logged and the entity is returned with versionCode left at
              // its default.
              LoggingHelper.Error("获取手机助手APK版本服务异常:",ex, true);
            }
            return entity;
        }
    }
}
