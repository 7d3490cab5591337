using System;
using Newtonsoft.Json;
using QualaRix.Model.Service;
using System.IO;

namespace QualaRix.Model
{
    /// <summary>
    /// APP详情
    /// </summary>
    public class AppDetail : ServerAppDetail
    {
        /// <summary>
        /// APP进程
        /// </summary>
        public AppProcess AppProcess
        {
            get;
            set;
        }

        public string VersionName
        {
            get;
            set;
        }

        public string ApkDownloadPath { get; set; }


        /// <summary>
        /// true:忽略升级，false：不忽略升级
        /// </summary>
        public bool IsIgnore { get; set; }


        /// <summary>
        /// true:可以升级，false：不可以升级
        /// </summary>
        public bool IsCanUpgrade
        {
            get
            {
                // Ignoring wins: an ignored app never reports an upgrade, even if it has a
                // download path.
                if (IsIgnore)
                {
                    return false;
                }
                // A null or empty download path means there is nothing to fetch, so no upgrade.
                if (string.IsNullOrEmpty(this.ApkDownloadPath))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// true:选中状态，false未选中状态
        /// </summary>
        public bool IsChecked
        {
            get;
            set;
        }

        /// <summary>
        /// 图片位置
        /// </summary>
        public string IconImageLocation
        {
            get 
            {
                // The path is BaseProgramDataDirectory + \QualaRix\AppIcons\ + PackageName + .png,
                // e.g. ...\AppIcons\com.example.app.png. The file is checked on every read, and
                // the default is returned if it is absent.
                string path = AppConfig.BaseProgramDataDirectory + @"\QualaRix\AppIcons\" + PackageName + ".png";
                if (File.Exists(path))
                {
                    return path;
                }
                else
                {
                    return IconDefaultLocation;
                }
            }
        }

        /// <summary>
        /// 判断搜索结果与已安装软件对比的时候，没有icon图像，所以给予一个默认图像
        /// </summary>
        public string IconDefaultLocation
        {
            get 
            {
                // BaseDirectory normally ends with a separator, so the file name is appended
                // directly.
                return AppDomain.CurrentDomain.BaseDirectory + "QualaRix.png";
            }
        }

        /// <summary>
        /// 在首页的时候，需要从搜索结果里面获取icon下载图标下载信息
        /// </summary>
        public string IconLocation
        {
            get;
            set;
        }


        /// <summary>
        /// 程序状态
        /// </summary>
        public AppStatus AppStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 完成大小
        /// </summary>
        public string CompleteSize
        {
            get;
            set;
        }

        /// <summary>
        /// 完成进度(可空int类型)
        /// </summary>
        public int? ProgressPercent
        {
            // Null means no progress is known yet, which is distinct from 0%.
            get;
            set;
        }

        /// <summary>
        /// 下载速度
        /// </summary>
        public double DownSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// 安装完成的时间
        /// </summary>
        public DateTime CompleteDate
        {
            // Holds DateTime.MinValue until it is set.
            get;
            set;
        }
    }

}
