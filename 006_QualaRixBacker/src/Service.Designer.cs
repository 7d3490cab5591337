namespace QualaRix.Backer
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Timers;
    using CommonServiceLocator;
    using QualaRix.Common;
    using QualaRix.Common.ADB;
    using QualaRix.Common.DeviceInfo;
    using QualaRix.BackgroundService;
    using QualaRix.Common.Tools;
    using QualaRix.Common.USBWatcher;
    using QualaRix.Model.Client;
    using QualaRix.Model.Service;
    using QualaRix.Service.Connect;

    public partial class Service : ServiceBase
    {
        public Timer _timer, _timerReg;
        private USBWatcher ezUSB = null;
        public string currentPath;

        private static string ProcessName = "QualaRix";

        [DllImport("user32.dll ", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private long updateTime = 604800000L;   //604800s = 7d

        /// <summary>
        /// Public Constructor for WindowsService.
        /// - Put all of your Initialization code here.
        /// </summary>
        public Service()
        {
            this.InitializeComponent();
            this.currentPath = QualaRix.Model.AppConfig.BaseDirectory;
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Start command is sent to the service by the Service Control Manager (SCM) or when the operating system starts (for a service that starts automatically). Specifies actions to take when the service starts.
        /// </summary>
        /// <param name="args">Data passed by the start command.</param>
        protected override void OnStart(string[] args)
        {
            try
            {
                var plist = USBQuery.GetPNPInfoList();
                BackLocalDbHelper.DeleteAll<PNPInfo>();
                BackLocalDbHelper.SaveList<PNPInfo>(plist);

                this.ezUSB = new USBWatcher();
                this.ezUSB.AddUSBEventWatcher(this.USBEventHandler, this.USBEventHandler, new TimeSpan(0, 0, 3));

                long curTime = this.updateTime;
                var info = new DeviceInfo(this.currentPath);
                var timeStr = info.LastUpdate;
                if (timeStr != null)
                {
                    TimeSpan ts1 = new TimeSpan(Convert.ToDateTime(info.LastUpdate).Ticks);
                    TimeSpan ts2 = new TimeSpan(DateTime.Now.Ticks);
                    TimeSpan ts = ts2.Subtract(ts1).Duration();
                    long leftTime = Convert.ToInt64(ts.TotalSeconds * 1000);
                    if (leftTime < this.updateTime)
                    {
                        //还剩下的时间间隔
                        curTime = this.updateTime - leftTime;  
                    }
                    else
                    {
                        this.Update();
                    }
                }
                else
                {
                    this.Update();
                }        
                
                this._timer = new Timer(curTime);
                this._timer.Elapsed += this.timer_Elapsed;
                this._timer.Start();

                SettingsInfo settingObj = BackLocalDbHelper.GetList<SettingsInfo>().FirstOrDefault();
                if (settingObj != null && settingObj.IsStartSelf)
                {
                    this.CheckPhone();
                }

                this._timerReg = new Timer(3000);
                this._timerReg.Elapsed += this.timerReg_Elapsed;
                this._timerReg.Start();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("后台服务启动失败:" + ex.Message);
            }
        }

        /// <summary>
        /// When implemented in a derived class, executes when a Stop command is sent to the service by the Service Control Manager (SCM). Specifies actions to take when a service stops running.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                this.ezUSB.RemoveUSBEventWatcher();
                this.ezUSB = null;
                this._timer.Stop();
                this._timerReg.Stop();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("后台服务停止失败:" + ex.Message);
            }
        }

        /// <summary>
        /// usb监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void USBEventHandler(object sender, EventArrivedEventArgs e)
        {
            try
            {
                if (e.NewEvent.ClassPath.ClassName == "__InstanceCreationEvent")
                {
                    bool isRun = true;
                    SettingsInfo settingObj = BackLocalDbHelper.GetList<SettingsInfo>().FirstOrDefault();
                    if (settingObj != null && !settingObj.IsStartSelf)
                    {
                        isRun = false;
                    }

                    if (isRun)
                    {
                        this.UsbIn(e);
                    }
                }
                else if (e.NewEvent.ClassPath.ClassName == "__InstanceDeletionEvent")
                {
                    this.UsbOut(e);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog("写注册表失败");
                LogHelper.WriteLog("后台服务USB监听异常:" + exc.Message);
            }
        }

        /// <summary>
        /// USB插入
        /// </summary>
        /// <param name="e"></param>
        private void UsbIn(EventArrivedEventArgs e)
        {
            try
            {
                Process[] procslist = Process.GetProcessesByName(ProcessName);
                foreach (var item in procslist)
                {
                    LogHelper.WriteLog("应用名为" + item.MainModule.ModuleName + "的应用数量为：" + item.ProcessName);
                }
                LogHelper.WriteLog("应用名为" + ProcessName + "的应用数量为：" + procslist.Length);
                if (procslist.Length == 0)
                {
                    bool isconnect = this.CheckAdbConnect();
                    LogHelper.WriteLog("CheckAdbConnect()的值" + isconnect);
                    if (!isconnect)
                    {
                        LogHelper.WriteLog("adb连接失败");
                        var devEntityList = USBQuery.AllPnPEntities;
                        if (devEntityList != null)
                        {
                            var dels = devEntityList.ToList();
                            if (dels.Where(ele => ele.Status != "OK").ToList().Count > 0)
                            {
                                var selectpEntity = dels.Where(ele => ele.Status != "OK").FirstOrDefault();
                                var firstcode = new QualaRix.Model.DeviceCode(selectpEntity.VID, selectpEntity.PID);
                                DeviceDriver.deviceCode = firstcode;
                                if (DeviceDriver.SetupCommonDriver() && this.CheckAdbConnect())
                                {
                                    ServiceLocator.Current.GetInstance<AppContext>().PreConnectFlag = true;
                                    isconnect = true;
                                }
                            }
                        }

                        if (!isconnect)
                        {
                            //在数据库中寻找匹配的硬件信息
                            var plist = USBQuery.GetPNPInfoList();

                            DeviceInfo info = new DeviceInfo(this.currentPath);
                            info.Update();
                            foreach (var item in plist)
                            {
                                var dev = new DeviceCode(item.VID, item.PID);
                                var b = info.CheckDeviceId(ref dev);
                                if (b)
                                {
                                    isconnect = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (isconnect)
                    {
                        LogHelper.WriteLog("adb连接成功");

                        if (!File.Exists(Path.Combine(this.currentPath, ProcessName + ".exe")))
                        {
                            LogHelper.WriteLog(Path.Combine(this.currentPath, ProcessName + ".exe") + "文件不存在");
                            return;
                        }

                        LogHelper.WriteLog("打开手机助手程序");
                        Interop.CreateProcess(ProcessName + ".exe", this.currentPath);

                        procslist = Process.GetProcessesByName(ProcessName);
                        LogHelper.WriteLog("手机助手程序的运行数量为：" + procslist.Count().ToString());
                        if (procslist.Length > 0)
                        {
                            IntPtr h = procslist[0].MainWindowHandle;
                            SetForegroundWindow(h);
                        }
                    }
                    else
                    {
                        //手机安装失败，则做 记录
                        var plist = USBQuery.GetPNPInfoList();
                        BackLocalDbHelper.DeleteAll<PNPInfo>();
                        BackLocalDbHelper.SaveList<PNPInfo>(plist);
                    }
                }
                else
                {
                    LogHelper.WriteLog("手机助手程序已经在运行：将手机助手程序前置");
                    IntPtr h = procslist[0].MainWindowHandle;
                    SetForegroundWindow(h);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog("USBIN_ERR:" + exc.Message);
            }
        }

        /// <summary>
        /// USB拔出
        /// </summary>
        /// <param name="e"></param>
        private void UsbOut(EventArrivedEventArgs e)
        {
            Process[] procslist = Process.GetProcessesByName(ProcessName);
            if (procslist.Length == 0)
            {
                var plist = USBQuery.GetPNPInfoList();
                BackLocalDbHelper.DeleteAll<PNPInfo>();
                BackLocalDbHelper.SaveList<PNPInfo>(plist);
            }
        }

        /// <summary>
        /// 检查adb连接
        /// </summary>
        /// <returns></returns>
        private bool CheckAdbConnect()
        {
            LogHelper.WriteLog("进行ADB连接！");
            bool isconnect = false;
            string adbresult = ADBManager.Devices();
            LogHelper.WriteLog("adbresult=" + adbresult);
            string sstr = "List of devices attached";
            if (adbresult.Length > sstr.Length)
            {
                string devresult = adbresult.Substring(adbresult.IndexOf("List of devices attached", StringComparison.Ordinal)).Replace("List of devices attached", "").Trim();
                if (devresult != "" && devresult.IndexOf("\t", StringComparison.Ordinal) > 0)
                {
                    string deviceid = devresult.Substring(0, devresult.IndexOf("\t", StringComparison.Ordinal));
                    LogHelper.WriteLog("deviceid=" + deviceid);
                    isconnect = true;
                }
            }
            return isconnect;
        }

        /// <summary>
        /// 计时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                this.Update();
                this._timer.Interval = this.updateTime;
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog("后台服务计时器异常:" + exc.Message);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            try
            {
                DeviceInfo info = new DeviceInfo(this.currentPath);
                info.Update();
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog("更新设备资料异常:" + exc.Message);
            }
        }

        /// <summary>
        /// 设置功能计时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerReg_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                this.ModifyReg();
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog("后台服务计时器--设置功能异常:" + exc.Message);
            }
        }

        /// <summary>
        /// 设置功能
        /// </summary>
        private void ModifyReg()
        {
            try
            {
                var setting = LocalDbHelper.GetList<SettingsInfo>().FirstOrDefault();
                if (setting != null)
                {
                    //设置文件关联
                    if (setting.IsRelativeApk)
                    {
                        string objPath = QualaRix.Model.AppConfig.BaseDirectory + "QualaRix.exe";
                        string type = ".apk";
                        RegistryHelper.SaveReg(objPath, type);
                    }
                    else
                    {
                        RegistryHelper.DelReg(".apk");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void CheckPhone()
        {
            try
            {
                Process[] procslist = Process.GetProcessesByName(ProcessName);
                if (procslist.Length == 0)
                {
                    bool isRun = true;
                    SettingsInfo settingObj = BackLocalDbHelper.GetList<SettingsInfo>().FirstOrDefault();
                    if (settingObj != null && !settingObj.IsStartSelf)
                    {
                        isRun = false;
                    }

                    if (isRun)
                    {
                        bool b = this.CheckAdbConnect();
                        if (!b)
                        {
                            var devEntityList = (USBQuery.AllPnPEntities ?? new PnPEntityInfo[0]).ToList();
                            if (devEntityList.Where(ele => ele.Status != "OK").ToList().Count > 0)
                            {
                                var selectpEntity = devEntityList.Where(ele => ele.Status != "OK").FirstOrDefault();
                                var firstcode = new QualaRix.Model.DeviceCode(selectpEntity.VID, selectpEntity.PID);
                                DeviceDriver.deviceCode = firstcode;
                                if (DeviceDriver.SetupCommonDriver() && this.CheckAdbConnect())
                                {
                                    ServiceLocator.Current.GetInstance<AppContext>().PreConnectFlag = true;
                                    b = true;
                                }
                            }

                            if (!b)
                            {
                                //在数据库中寻找匹配的硬件信息
                                var plist = USBQuery.GetPNPInfoList();

                                DeviceInfo info = new DeviceInfo(this.currentPath);
                                info.Update();
                                foreach (var item in plist)
                                {
                                    var dev = new DeviceCode(item.VID, item.PID);
                                    var ret = info.CheckDeviceId(ref dev);
                                    if (ret)
                                    {
                                        b = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (b)
                        {
                            if (!File.Exists(Path.Combine(this.currentPath, ProcessName + ".exe")))
                            {
                                LogHelper.WriteLog("文件不存在");
                                return;
                            }

                            Interop.CreateProcess(ProcessName + ".exe", this.currentPath);

                            //隐藏的情况下，先前置，
                            procslist = Process.GetProcessesByName(ProcessName);
                            if (procslist.Length > 0)
                            {
                                IntPtr h = procslist[0].MainWindowHandle;
                                SetForegroundWindow(h);
                            }
                        }
                        else
                        {
                            //手机安装失败，则做 记录
                            var plist = USBQuery.GetPNPInfoList();
                            BackLocalDbHelper.DeleteAll<PNPInfo>();
                            BackLocalDbHelper.SaveList<PNPInfo>(plist);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog("首次连接ERR:" + exc.Message);
            }
        }
    }
}
