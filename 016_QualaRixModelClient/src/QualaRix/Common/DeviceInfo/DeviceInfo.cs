/*
 * Keeps a device catalog as DES-encrypted XML in Config\Device.ini, keyed by VID and PID. A
 * constructor sets the shared file paths and calls Init. Init creates a default file if none
 * exists, reads and decrypts the file, reads the root's LastUpdate and ListVersion, and merges a
 * built-in list of codes. AddDeviceCode appends entries whose VID and PID pair is absent, and
 * CheckDeviceId fills a DeviceCode from a matching entry. Update fetches the server's list version
 * and, when that version is newer, merges the downloaded list. Every write re-encrypts the whole
 * XML and overwrites the file.
 */
using System;
using System.IO;
using System.Xml;
using QualaRix.Model.Client;
using QualaRix.Common.Tools;
using System.Collections.Generic;

namespace QualaRix.Common.DeviceInfo
{
    /// <summary>
    /// 设备资料
    /// </summary>
    public class DeviceInfo
    {
        /// <summary>
        /// 设备资料XML
        /// </summary>
        public string DeviceInfoXML;

        /// <summary>
        /// 设备资料文件位置
        /// </summary>
        private static string FolderPath;
        /// <summary>
        /// FolderPath and FilePath are static, so each constructor call repoints them for every
        /// DeviceInfo instance. All file reads and writes in this class go through FilePath.
        /// </summary>
        private static string FilePath;

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public string LastUpdate;

        /// <summary>
        /// 设备资料列表版本
        /// </summary>
        private string ListVersion;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public DeviceInfo()
        {
            //读取设备资料库
            FolderPath = Environment.CurrentDirectory + "\\Config";
            // Environment.CurrentDirectory is the process working directory, which need not be the
            // executable's folder.
            FilePath = FolderPath + "\\Device.ini";
            Init();
        }

        public DeviceInfo(string path)
        {
            FolderPath = Path.Combine(path, "Config");
            FilePath = Path.Combine(FolderPath, "Device.ini");
            Init();
        }

        /// <summary>
        /// All steps share one try block, so a failure in any step is only logged and leaves the
        /// instance partly initialised.
        /// </summary>
        private void Init()
        {
            try
            {
                //读取文件
                if (!File.Exists(FilePath))
                {
                    //如果本地文件不存在(重新生成)
                    CreateDeviceFile();
                }
                //读取文件(抛出异常是本地文件权限丢失)
                StreamReader sr = new StreamReader(FilePath);
                // DeviceInfoXML holds the file's raw encrypted text until decryption returns. If
                // DecryptDES throws, that raw text is what remains.
                DeviceInfoXML = sr.ReadToEnd();
                sr.Close();
                //解密后赋值
                string decrypt = EncryptDESString.DecryptDES(DeviceInfoXML, DESKey);
                DeviceInfoXML = decrypt;
                GetDeviceInfoPropty();
                // The built-in codes are merged on every load. Once they are all present,
                // AddDeviceCode finds nothing to add and does not rewrite the file.
                TestAddDeviceCode();
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("读取设备资料库异常", ex);
            }
        }

        /// <summary>
        /// 读取设备资料库属性
        /// </summary>
        private void GetDeviceInfoPropty()
        {
            XmlDocument xml = new XmlDocument();
            xml.InnerXml = DeviceInfoXML;

            // The root element must be DeviceInfo with both attributes. If the root or either
            // attribute is missing, a NullReferenceException is thrown, and Init's catch logs it.
            XmlNode rootNode = xml.SelectSingleNode("DeviceInfo");
            //最后更新时间
            LastUpdate = rootNode.Attributes.GetNamedItem("LastUpdate").InnerText;
            //设备列表版本号
            ListVersion = rootNode.Attributes.GetNamedItem("ListVersion").InnerText;
        }

        /// <summary>
        /// Re-parses the current XML, changes one attribute, writes the encrypted result back to
        /// the file, and updates the field only after the write succeeds, so an exception leaves
        /// ListVersion unchanged.
        /// </summary>
        private void SetListVersion(string listVersion)
        {
            XmlDocument xml = new XmlDocument();
            xml.InnerXml = DeviceInfoXML;

            XmlNode rootNode = xml.SelectSingleNode("DeviceInfo");
            //设备列表版本号
            rootNode.Attributes.GetNamedItem("ListVersion").InnerText = listVersion;

            DeviceInfoXML = xml.InnerXml;
            StreamWriter sw = new StreamWriter(FilePath);
            //加密
            string encrypt = EncryptDESString.EncryptDES(DeviceInfoXML, DESKey);
            sw.Write(encrypt);
            sw.Close();

            ListVersion = listVersion;
        }

        private void SetLastUpdate()
        {
            XmlDocument xml = new XmlDocument();
            xml.InnerXml = DeviceInfoXML;

            XmlNode rootNode = xml.SelectSingleNode("DeviceInfo");
            //最后更新时间
            string lastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            rootNode.Attributes.GetNamedItem("LastUpdate").InnerText = lastUpdate;

            DeviceInfoXML = xml.InnerXml;
            StreamWriter sw = new StreamWriter(FilePath);
            //加密
            string encrypt = EncryptDESString.EncryptDES(DeviceInfoXML, DESKey);
            sw.Write(encrypt);
            sw.Close();

            LastUpdate = lastUpdate;
        }

        /// <summary>
        /// 测试(添加设备信息)
        /// </summary>
        public bool TestAddDeviceCode()
        {
            // Only VID and PID are given for these six pairs; every other field defaults to "",
            // and AppendTextElement writes each as an empty element.
            List<DeviceCode> listDeviceCode = new List<DeviceCode>();
            listDeviceCode.Add(new DeviceCode("22B8", "2DE8"));
            listDeviceCode.Add(new DeviceCode("05C6", "9025"));
            listDeviceCode.Add(new DeviceCode("0BB4", "0C03"));  
            listDeviceCode.Add(new DeviceCode("12D1", "2505"));  
            listDeviceCode.Add(new DeviceCode("1004", "618E"));  
            listDeviceCode.Add(new DeviceCode("0BB4", "0CB0"));  

            return AddDeviceCode(listDeviceCode);
        }

        /// <summary>
        /// 生成设备资料库文件
        /// </summary>
        private void CreateDeviceFile()
        {
            try
            {
                //判断该目录是否存在
                if (!Directory.Exists(FolderPath))
                {
                    Directory.CreateDirectory(FolderPath);
                }

                string deviceInfoDemo = "";
                // The default catalog holds one placeholder Device whose fields are all "0", so a
                // lookup for VID "0" and PID "0" matches it.
                deviceInfoDemo = "<?xml version=\"1.0\"?>\r\n";
                deviceInfoDemo += "<DeviceInfo LastUpdate=\"2013-12-16 01:01:00\" ListVersion=\"2013010101\">\r\n";
                deviceInfoDemo += "<Device>\r\n";
                deviceInfoDemo += "<VID>0</VID>\r\n";
                deviceInfoDemo += "<PID>0</PID>\r\n";
                deviceInfoDemo += "<BRAND>0</BRAND>\r\n";
                deviceInfoDemo += "<MODEL>0</MODEL>\r\n";
                deviceInfoDemo += "<DOWNLOADURL>0</DOWNLOADURL>\r\n";
                deviceInfoDemo += "<SIZE>0</SIZE>\r\n";
                deviceInfoDemo += "<IMG>0</IMG>\r\n";
                deviceInfoDemo += "<CTIME>0</CTIME>\r\n";
                deviceInfoDemo += "</Device>\r\n";
                deviceInfoDemo += "</DeviceInfo>\r\n";

                // Encrypted with the same key as every other write, so Init can decrypt the file
                // it just created.
                deviceInfoDemo = EncryptDESString.EncryptDES(deviceInfoDemo, DESKey);


                StreamWriter sw = new StreamWriter(FilePath);
                sw.Write(deviceInfoDemo);
                sw.Flush();
                sw.Close();
            }
            catch (Exception ex)
            {
                // Errors are only logged; if no file was written, Init's StreamReader then throws,
                // and Init logs that too.
                LoggingHelper.Error("生成设备资料库异常", ex);
            }
        }

        /// <summary>
        /// 添加DeviceCode
        /// </summary>
        /// <param name="listDeviceCode"></param>
        /// <returns></returns>
        public bool AddDeviceCode(List<DeviceCode> listDeviceCode)
        {
            //添加Device显示是否成功
            bool result = false;
            //是否有添加
            bool flag = false;
            try
            {
                if (DeviceInfoXML != string.Empty)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.InnerXml = DeviceInfoXML;

                    XmlNode newElem;
                    XmlElement xe;

                    foreach (DeviceCode dc in listDeviceCode)
                    {
                        // The lookup runs against the document being built, so a pair repeated
                        // within listDeviceCode is added once. For example, two entries with the
                        // same VID and PID produce one Device element, and the second is skipped.
                        if (FindDevice(xml, dc.VID, dc.PID) == null)
                        {
                            //添加设备
                            newElem = xml.DocumentElement;

                            xe = xml.CreateElement("Device");
                            AppendTextElement(xml, xe, "VID", dc.VID);
                            AppendTextElement(xml, xe, "PID", dc.PID);
                            AppendTextElement(xml, xe, "BRAND", dc.BRAND);
                            AppendTextElement(xml, xe, "MODEL", dc.MODEL);
                            AppendTextElement(xml, xe, "DOWNLOADURL", dc.DOWNLOADURL);
                            AppendTextElement(xml, xe, "SIZE", dc.SIZE);
                            AppendTextElement(xml, xe, "IMG", dc.IMG);
                            AppendTextElement(xml, xe, "CTIME", dc.CTIME);
                            newElem.AppendChild(xe);

                            flag = true;
                        }
                    }

                    // The file is rewritten only when at least one element was added; an empty or
                    // fully duplicate list causes no write.
                    if (flag)
                    {
                        DeviceInfoXML = xml.InnerXml;
                        StreamWriter sw = new StreamWriter(FilePath);
                        //加密
                        string encrypt = EncryptDESString.EncryptDES(DeviceInfoXML, DESKey);
                        sw.Write(encrypt);
                        sw.Close();
                    }
                    xml = null;
                    // The result is true whenever the document parsed and the loop finished, even
                    // if nothing was added. It is false only when an exception was logged.
                    result = true;
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("写入设备资料库异常", ex);
            }
            return result;
        }

        /// <summary>
        /// 验证DeviceId
        /// </summary>
        /// <param name="deviceCode"></param>
        /// <returns></returns>
        public bool CheckDeviceId(ref DeviceCode deviceCode)
        {
            bool result = false;
            try
            {
                if (DeviceInfoXML != string.Empty)
                {
                    XmlDocument xml = new XmlDocument();
                    xml.InnerXml = DeviceInfoXML;

                    // On a match, the caller's object receives the stored BRAND, MODEL,
                    // DOWNLOADURL, IMG, SIZE and CTIME; VID, PID and DEVICEID are left unchanged.
                    XmlNode device = FindDevice(xml, deviceCode.VID, deviceCode.PID);

                    if (device != null)
                    {
                        // If the matched node lacks one of these children, SelectSingleNode
                        // returns null and the access throws. The catch then returns false, but
                        // the fields assigned before that point keep their new values.
                        deviceCode.BRAND = device.SelectSingleNode("BRAND").InnerText;
                        deviceCode.MODEL = device.SelectSingleNode("MODEL").InnerText;
                        deviceCode.DOWNLOADURL = device.SelectSingleNode("DOWNLOADURL").InnerText;
                        deviceCode.IMG = device.SelectSingleNode("IMG").InnerText;
                        deviceCode.SIZE = device.SelectSingleNode("SIZE").InnerText;
                        deviceCode.CTIME = device.SelectSingleNode("CTIME").InnerText;

                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("设备资料验证失败", ex);
            }
            return result;
        }

        /// <summary>
        /// 更新设备资料库
        /// </summary>
        public void Update()
        {
            try
            {
                if (DeviceInfoXML != string.Empty)
                {
                    //获取设备资料文件地址
                    HttpWebClient webClient;
                    string requestData = string.Empty;
                    string popDeviceList = string.Empty;
                    string deviceInfoXML = string.Empty;

                    //根据历史版本号计算是否该更新服务器设备信息，调接口取出设备信息列表最新版本号并得到下载地址
                    webClient = new HttpWebClient();
                    // The endpoint returns JSON describing the server's list version and the XML
                    // download address.
                    requestData = AppConfig.PopDeviceInfoListUrl;
                    popDeviceList = webClient.RequestData(requestData);
                    QualaRix.Model.Server.WebPopDeviceList webPopDeviceList = Tools.JsonHelper.Deserialize<QualaRix.Model.Server.WebPopDeviceList>(popDeviceList);
                    if (webPopDeviceList != null)
                    {
                        if (webPopDeviceList.listURL!=null)
                        {
                            // Versions are compared as strings, not numbers. For example, "0005"
                            // against "0010" is negative, so an update runs, while an equal or
                            // greater server version skips the download. A null ListVersion sorts
                            // before any non-null string, so it also triggers an update.
                            if (string.Compare(ListVersion, webPopDeviceList.listVersion) < 0)
                            {
                                //从地址中获取需要更新的XML
                                deviceInfoXML = webClient.GetData(webPopDeviceList.listURL);
                                //新的XML格式化转List，历史XML格式化成List，匹配vid和pid，addList
                                List<DeviceCode> list = GetXmlData(deviceInfoXML);
                                //根据List增加vid和pid
                                AddDeviceCode(list);
                                SetListVersion(webPopDeviceList.listVersion);
                            }
                        }
                        else
                        {
                            // These exceptions only route control to the catch below, which logs
                            // them; in that case SetLastUpdate is skipped.
                            throw new Exception("主流设备信息文件接口返回下载地址为空");
                        }
                    }
                    else
                    {
                        throw new Exception("主流设备信息文件接口返回值为空");
                    }
                    // Runs whenever the response and its listURL are present, whether or not the
                    // version was newer, so LastUpdate records the last successful check.
                    SetLastUpdate();
                }
                else
                {
                    throw new Exception("DeviceInfoXML为空");
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.Error("设备资料更新失败", ex);
            }
        }

        /// <summary>
        /// 从XML数据读取设备资料并转化为List<DeviceCode>
        /// </summary>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        private List<DeviceCode> GetXmlData(string xmlData)
        {
            // Reads the downloaded list with a forward-only reader, matching element names
            // exactly: lowercase names, plus camelCase downloadUrl.
            List<DeviceCode> list = new List<DeviceCode>();
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(xmlData)))
            {
                #region variable数据
                string vid = string.Empty;
                string pid = string.Empty;
                string brand = string.Empty;
                string model = string.Empty;
                string img = string.Empty;
                string downloadUrl = string.Empty;
                string size = string.Empty;
                string ctime = string.Empty;
                #endregion
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element)
                    {
                        switch (xmlReader.Name)
                        {
                            case "device":
                                break;
                            case "item":
                                // The values are reset at each item start, so a field missing from
                                // one item stays "" instead of carrying over the previous item's
                                // value.
                                vid = string.Empty;
                                pid = string.Empty;
                                brand = string.Empty;
                                model = string.Empty;
                                img = string.Empty;
                                downloadUrl = string.Empty;
                                size = string.Empty;
                                ctime = string.Empty;
                                break;
                            case "vid":
                                vid = xmlReader.ReadString();
                                break;
                            case "pid":
                                pid = xmlReader.ReadString();
                                break;
                            case "brand":
                                brand = xmlReader.ReadString();
                                break;
                            case "model":
                                model = xmlReader.ReadString();
                                break;
                            case "img":
                                img = xmlReader.ReadString();
                                break;
                            case "downloadUrl":
                                downloadUrl = xmlReader.ReadString();
                                break;
                            case "size":
                                size = xmlReader.ReadString();
                                break;
                            case "ctime":
                                ctime = xmlReader.ReadString();
                                break;
                        }
                    }
                    else if (xmlReader.NodeType == XmlNodeType.EndElement)
                    {
                        switch (xmlReader.Name)
                        {
                            case "item":
                                // An entry is added only when an item end tag is reached. A
                                // self-closing <item/> produces no EndElement node, so it adds
                                // nothing. DEVICEID is always "".
                                list.Add(new DeviceCode(vid, pid, brand, model, "", img, downloadUrl, size, ctime));
                                break;
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 按VID和PID查找设备节点
        /// </summary>
        private static XmlNode FindDevice(XmlDocument xml, string vid, string pid)
        {
            // Null VID or PID is treated as "", matching elements whose text is empty. The
            // comparison is ordinal and case-sensitive, so "0bb4" does not match "0BB4".
            string v = vid ?? string.Empty;
            string p = pid ?? string.Empty;
            foreach (XmlNode node in xml.SelectNodes("/DeviceInfo/Device"))
            {
                XmlNode vidNode = node.SelectSingleNode("VID");
                XmlNode pidNode = node.SelectSingleNode("PID");
                // The first match in document order wins; Device elements missing a VID or PID
                // child are skipped.
                if (vidNode != null && pidNode != null && vidNode.InnerText == v && pidNode.InnerText == p)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 添加文本子节点
        /// </summary>
        private static void AppendTextElement(XmlDocument xml, XmlElement parent, string name, string value)
        {
            XmlElement child = xml.CreateElement(name);
            // A null value is written as an empty element, so every Device element keeps all eight
            // children.
            child.InnerText = value ?? string.Empty;
            parent.AppendChild(child);
        }

        #region 私有属性
        /// <summary>
        /// DES 加密密钥 
        /// </summary>
        private static string DESKey = QualaRix.Common.AppConfig.DESKey;
        #endregion
    }
}
