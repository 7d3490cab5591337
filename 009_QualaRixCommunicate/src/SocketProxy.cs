/*
 * Sends requests to a server over sockets taken from SocketPool and reads typed replies, using a
 * text framing in which each header field ends with '#'. A request is Type#Code#Length#Args, or
 * only Type#Code# when the payload is empty, and a reply starts with its own type and code fields
 * followed by a payload whose layout depends on the CodeTpye value. Each SocketSend overload
 * writes the header, either through GetSocket or directly, and then calls SocketReceive, which
 * dispatches on the reply code to a reader. A reader pulls a '#'-ended field, a length-prefixed
 * UTF-8 text, a byte array, or a file written to disk. Payloads reach T through a plain cast in
 * GetConvertTo, and a failed or null reply falls back to an empty ServerResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QualaRix.Model.Server;
using QualaRix.Common.Tools;
using System.Threading;
using System.IO;
using QualaRix.Model.Client.DefineEventArgs;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using QualaRix.IService.DefineEvents;

namespace QualaRix.Communicate
{
    /// <summary>
    /// Socket对外标准输出
    /// </summary>
    public class SocketProxy<T>
    {
        /// <summary>
        /// This static field sits on a generic class, so each closed type such as
        /// SocketProxy&lt;string&gt; has its own lock object. It therefore serializes exchanges
        /// only among calls that share the same T.
        /// </summary>
        private static Object Lock = new object();
        /// <summary>
        /// Socket请求处理
        /// </summary>
        /// <param name="type"></param>
        /// <param name="args"></param>
        /// <param name="codeType"></param>
        /// <returns></returns>
        public ServerResult<T> SocketSend(string type, string args, CodeTpye codeType)
        {
            // Holding the lock from sending the header until the reply has been read keeps each
            // request paired with its reply, so another call with the same T cannot start its own
            // exchange in between.
            lock (Lock)
            {
                //检查Socket是否可用
                SnSocket snSocket = GetSocket(type, args, codeType);

                // GetSocket returns null when the pool hands out no socket; nothing has been sent
                // in that case, so an empty result is returned without reading.
                if (null == snSocket)
                {
                    return new ServerResult<T>();
                }

                //特殊Type处理
                if ("sms/notify" == type)
                {
                    // For "sms/notify" the connection first carries pushed SMS messages, which
                    // ReceiveNotifySMSResult consumes until an empty code field or an exception
                    // ends them. Only after that is the final reply read.
                    ReceiveNotifySMSResult(snSocket);
                }

                ServerResult<T> result = SocketReceive(snSocket);

                // Ensures callers always receive a non-null result object, whatever SocketReceive
                // produced.
                if (result == null)  //针对服务器错误问题
                {
                    result = new ServerResult<T>();
                }

                return result;
            }
        }

        /// <summary>
        /// Socket请求处理
        /// </summary>
        /// <param name="type"></param>
        /// <param name="args"></param>
        /// <param name="codeType"></param>
        /// <param name="savePath">文件保存路径</param>
        /// <returns></returns>
        public ServerResult<T> SocketSend(string type, string args, CodeTpye codeType, string savePath)
        {
            lock (Lock)
            {
                //检查Socket是否可用
                SnSocket snSocket = GetSocket(type, args, codeType);

                if (null == snSocket)
                {
                    return new ServerResult<T>();
                }

                // The save path is stored on the socket because ReceiveFileResult reads
                // snSocket.Args as the full output file path when the reply is TYPE_STREAM. This
                // overload does not do the sms/notify handling.
                snSocket.Args = savePath;

                ServerResult<T> result = SocketReceive(snSocket);

                if (result == null)  //针对服务器错误问题
                {
                    result = new ServerResult<T>();
                }

                return result;
            }
        }

        /// <summary>
        /// Socket请求处理
        /// </summary>
        /// <param name="type"></param>
        /// <param name="args"></param>
        /// <param name="codeType"></param>
        /// <param name="resultCount">接收次数</param>
        /// <returns></returns>
        public ServerResult<T> SocketSend(string type, string args, CodeTpye codeType, int resultCount)
        {
            lock (Lock)
            {
                //检查Socket是否可用
                SnSocket snSocket = GetSocket(type, args, codeType);

                if (null == snSocket)
                {
                    return new ServerResult<T>();
                }

                //特殊Type处理
                if ("sms/notify" == type)
                {
                    ReceiveNotifySMSResult(snSocket);
                }

                ServerResult<T> result = null;
                // Reads resultCount consecutive replies from the same socket and keeps only the
                // last one. With a count of 0 nothing is read, result stays null, and an empty
                // result is returned.
                for (int i = 0; i < resultCount; i++)
                {
                    result = SocketReceive(snSocket);
                }

                if (result == null)  //针对服务器错误问题
                {
                    result = new ServerResult<T>();
                }

                return result;
            }
        }


        /// <summary>
        /// Socket请求处理
        /// </summary>
        /// <param name="type"></param>
        /// <param name="locakPath">本地文件路径</param>
        /// <param name="path"></param>
        /// <param name="size"></param>
        /// <param name="codeType"></param>
        /// <returns></returns>
        public ServerResult<T> SocketSend(string type, string locakPath, string path, string size, CodeTpye codeType)
        {
            ServerResult<T> result = new ServerResult<T>();
            //检查Socket是否可用
            SnSocket snSocket = SocketPool.GetInstance().GetSocket();
            // Unlike the other overloads, this one does not take Lock. For example, type
            // "file/up", code 301, path "a/b.txt" (7 bytes) and size "1024" give
            // "file/up#301#7#a/b.txt1024#". The byte count of the path lets the receiver split the
            // path from the size, since nothing separates them.
            string headerString = string.Format("{0}#{1}#{2}#{3}{4}#", type, (int)codeType, Encoding.UTF8.GetByteCount(path), path, size);

            if (snSocket != null)
            {
                snSocket.Name = type;
                snSocket.SendMessage(headerString);
                try
                {
                    snSocket.SendFile(locakPath);
                }
                catch
                {
                    // Any exception from SendFile ends the call with result 1 and this message,
                    // and no reply is read.
                    LoggingHelper.Error("文件损坏或已删除", null, true);
                    result = new ServerResult<T>();
                    result.result = 1;
                    result.msg = "文件损坏或已删除";
                    return result;
                }
               
            }
            // When no socket was obtained, the header reads in SocketReceive return null, parsing
            // the code fails, and the result carries result 1 with the device-connection message.
            result = SocketReceive(snSocket);

            if (result == null)  //针对服务器错误问题
            {
                result = new ServerResult<T>();
            }
            return result;
        }

        /// <summary>
        /// 消息头信息类型：a#c#Length# 
        /// e.g: 
        /// SMS/SEND#101#34# 短信发送
        /// CONTACT/SAVEADDGROUP#101# 添加分组
        /// </summary>
        /// <param name="type"></param>
        /// <param name="args">此处的参数是以json格式传送</param>
        /// <param name="codeType"></param>
        /// <returns></returns>
        /// <summary>
        /// Sends a frame built by the caller (Type#Code#Length#Args), reads the reply and keeps it
        /// in the WinForms generation's cache under key, as QualaRix.Model.Service.ServerResult.
        /// </summary>
        public void SendData(string senddata, QualaRix.Model.DataCacheKey key)
        {
            lock (Lock)
            {
                SnSocket snSocket = SocketPool.GetInstance().GetSocket();
                if (snSocket == null)
                {
                    return;
                }
                // The first '#'-separated field of the prebuilt frame is the request type, which
                // serves as the socket's Name just as type does in the other senders.
                snSocket.Name = senddata.Split('#')[0];
                snSocket.SendMessage(senddata);
                // The reply is converted and cached under key. If no socket was available, the
                // method returns before this point and the cache is left unchanged.
                QualaRix.Model.DataCache<QualaRix.Model.Service.ServerResult<T>>.AddCache(key, ToCacheResult(SocketReceive(snSocket)));
            }
        }

        /// <summary>
        /// The same reply as the WinForms generation's result type.
        /// </summary>
        public static QualaRix.Model.Service.ServerResult<T> ToCacheResult(ServerResult<T> result)
        {
            // Copies result, msg and data field by field; the argument must not be null.
            return new QualaRix.Model.Service.ServerResult<T> { result = result.result, msg = result.msg, data = result.data };
        }

        /// <summary>
        /// Builds and sends the request header. For example, "SMS/SEND" with TYPE_SIMPLE_TEXT and
        /// args {"a":1} (7 bytes) becomes SMS/SEND#101#7#{"a":1}, with no '#' after the args
        /// because the receiver relies on the length. TYPE_SIMPLE_EMPTY gives SMS/SEND#104# and
        /// ignores args.
        /// </summary>
        private SnSocket GetSocket(string type, string args, CodeTpye codeType)
        {
            //数据内容的字节数
            int lenght = 0;
            // The length is a UTF-8 byte count, not a character count: "短信" is 2 characters but 6
            // bytes. Skipping the count for TYPE_SIMPLE_EMPTY also lets args be null there.
            if (CodeTpye.TYPE_SIMPLE_EMPTY != codeType)
            {
                lenght = Encoding.UTF8.GetByteCount(args);
            }

            //包装数据的头
            string messageHead = string.Empty;

            //传输类型为TYPE_SIMPLE_EMPTY时，简化传输字符
            switch (codeType)
            {
                case CodeTpye.TYPE_SIMPLE_EMPTY:
                    messageHead = string.Format("{0}#{1}#", type, (int)codeType);
                    break;
                default:
                    messageHead = string.Format("{0}#{1}#{2}#{3}", type, (int)codeType, lenght, args);
                    break;
            }

            // The socket is requested only after the header is built, so when the pool returns
            // null the method returns it without sending anything.
            SnSocket snSocket = SocketPool.GetInstance().GetSocket();
            if (snSocket != null)
            {
                snSocket.Name = type;
                snSocket.SendMessage(messageHead);
            }

            return snSocket;
        }

        private ServerResult<T> SocketReceive(SnSocket snSocket)
        {
            ServerResult<T> serverResult = new ServerResult<T>();

            // The first reply field is the echoed request type and is discarded; the second is the
            // numeric code. A missing or non-numeric code yields result 1 before any payload is
            // read.
            ReceiveHeaderResult(snSocket, null, null);
            string codeResult = ReceiveHeaderResult(snSocket, null, null);
            
            int codeType = 0;
            try
            {
                codeType = int.Parse(codeResult);
            }
            catch
            {
                LoggingHelper.Debug("Soceket codeResult返回为NULL");
                serverResult.result = 1;
                serverResult.msg = "设备连接出错";
                return serverResult;
            }
            

            // Codes without a case, such as TYPE_SIMPLE_EMPTY and TYPE_BYTE_LINKED_LIST, are only
            // logged, and the result keeps default data.
            switch ((CodeTpye)codeType)
            {
                case CodeTpye.TYPE_SIMPLE_INT:
                    string intResult = ReceiveHeaderResult(snSocket, null, null);
                    // The value stays a string, so GetConvertTo gives the number only when T is
                    // string or object; for any other T the cast fails and data is default(T).
                    serverResult.data = GetConvertTo(intResult);
                    break;
                case CodeTpye.TYPE_SIMPLE_TEXT:
                    string textResult = ReceiveContentResult(snSocket);
                    serverResult.data = GetConvertTo(textResult);
                    break;
                // TYPE_SIMPLE_ARRAY and TYPE_BYTE_ARRAY are read identically: a '#'-ended length
                // field, then exactly that many raw bytes.
                case CodeTpye.TYPE_SIMPLE_ARRAY:
                    string dataLength = ReceiveHeaderResult(snSocket, null, null);
                    byte[] dataResult = ReceiveByteArrayResult(snSocket, dataLength);
                    serverResult.data = GetConvertTo(dataResult);
                    break;
                case CodeTpye.TYPE_BYTE_ARRAY:
                    string byteDataLength = ReceiveHeaderResult(snSocket, null, null);
                    byte[] byteDataResult = ReceiveByteArrayResult(snSocket, byteDataLength);
                    serverResult.data = GetConvertTo(byteDataResult);
                    break;
                case CodeTpye.TYPE_SIMPLE_JSON:
                    string jsonResult = ReceiveContentResult(snSocket);
                    if (!string.IsNullOrEmpty(jsonResult))
                    {
                        // The JSON body replaces the whole ServerResult, including result and msg;
                        // an empty body keeps the default result.
                        serverResult = JsonHelper.Deserialize<ServerResult<T>>(jsonResult);
                    }
                    break;
                case CodeTpye.TYPE_STREAM:
                    serverResult.data = GetConvertTo(ReceiveStreamResult(snSocket));
                    break;
                default:
                    LoggingHelper.Error("Code type Is Not In Socket", null, true);
                    break;
            }
            // Status is set to true only after a payload branch has run; the early return on a bad
            // code leaves it untouched.
            snSocket.Status = true;
            return serverResult;
        }
       
        //接收返回信息类型:(Type#Code#Length#Data#)  
        private string ReceiveHeaderResult(SnSocket snSocket, string result, string typeResult)
        {
            // A null socket returns the seed typeResult unchanged. Otherwise the method reads one
            // byte at a time until '#' or a null from ReceMessage; bytes "101#" yield "101". With
            // a null seed, an immediate '#' returns null, while a string.Empty seed returns "".
            if (snSocket == null)
            {
                return typeResult;
            }

            byte[] readData = new byte[1];
            while (true)
            {
                result = snSocket.ReceMessage(readData);
                if (result == null || result.Equals("#"))
                {
                    break;
                }
                typeResult = typeResult + System.Text.Encoding.UTF8.GetString(readData, 0, 1);
            }

            return typeResult;
        }

        //其他类型的字节头接收机制
        private string ReceiveHeaderStringResult(SnSocket snSocket, int fileNameLength)
        {
            // Reads exactly fileNameLength bytes in chunks of at most 1024 and shrinks the last
            // buffer so no byte past the field is consumed. For example, 2500 bytes are read as
            // 1024, 1024 and 452. A Receive result of 0 or less stops early.
            StringBuilder builderResult = new StringBuilder();
            if (fileNameLength > 0)
            {
                List<byte> lstData = new List<byte>();
                int length = fileNameLength; //目标字节数量
                int cLength = 0; //实际接收到的字节数量
                byte[] receive = new byte[1024];


                while (length > 0)
                {
                    if (length < 1024)
                    {
                        receive = new byte[length];
                    }

                    cLength = snSocket.Receive(receive);
                    if (cLength <= 0)
                    {
                        break;
                    }
                    byte[] readData = new byte[cLength];
                    //保证发送的数据和返回的数据大小 readData = receive
                    for (var i = 0; i < cLength; i++)
                    {
                        readData[i] = receive[i];
                    }

                    length -= cLength;

                    //末位不停的添加读取的字节信息，添加需要临时分配内存
                    lstData.AddRange(readData.ToList());
                }
                byte[] arrayData = lstData.ToArray(); //在lstData末位添加完字节信息后转换为数组，此处有WPF类库转换禁用
                builderResult.Append(Encoding.UTF8.GetString(arrayData, 0, arrayData.Length));
            }
            return builderResult.ToString();
        }

        private string ReceiveContentResult(SnSocket snSocket)
        {
            StringBuilder builderResult = new StringBuilder();
            // The body is a '#'-ended byte length followed by that many UTF-8 bytes; an empty or
            // non-numeric length yields "". The text always passes through JsonKeywords.
            string dataLength = ReceiveHeaderResult(snSocket, null, null);

            int length; //目标字节数量
            if (!string.IsNullOrEmpty(dataLength) && int.TryParse(dataLength, out length))
            {
                List<byte> lstData = new List<byte>();
                int cLength = 0; //实际接收到的字节数量
                byte[] receive = new byte[1024];

                while (length > 0)
                {
                    if (length < 1024)
                    {
                        receive = new byte[length];
                    }

                    // Uses the same chunking as ReceiveHeaderStringResult, so the read stops
                    // exactly at the declared length or at the first non-positive Receive result.
                    cLength = snSocket.Receive(receive);
                    if (cLength <= 0)
                    {
                        break;
                    }
                    byte[] readData = new byte[cLength];
                    //保证发送的数据和返回的数据大小 readData = receive
                    for (var i = 0; i < cLength; i++)
                    {
                        readData[i] = receive[i];
                    }

                    length -= cLength;

                    //末位不停的添加读取的字节信息，添加需要临时分配内存
                    lstData.AddRange(readData.ToList());
                }
                byte[] arrayData = lstData.ToArray(); //在lstData末位添加完字节信息后转换为数组，此处有WPF类库转换禁用
                builderResult.Append(Encoding.UTF8.GetString(arrayData, 0, arrayData.Length));
            }
            return JsonKeywords(builderResult.ToString());
        }

        private byte[] ReceiveByteArrayResult(SnSocket snSocket, string dataLength)
        {
            List<byte> lstData = new List<byte>();
            // A null or empty length yields an empty array, while a non-numeric length returns
            // null; GetConvertTo then maps that null to default(T).
            if (!string.IsNullOrEmpty(dataLength))
            {
                int length = 0; //目标字节数量
                try
                {
                    length = int.Parse(dataLength);
                }
                catch
                {
                    LoggingHelper.Error("Soceket dataLength返回为NULL", null, true);
                    return null;
                }
                
                int cLength = 0; //实际接收到的字节数量
                byte[] receive = new byte[1024];

                while (length > 0)
                {
                    if (length < 1024)
                    {
                        receive = new byte[length];
                    }

                    cLength = snSocket.Receive(receive);
                    if (cLength <= 0)
                    {
                        break;
                    }
                    byte[] readData = new byte[cLength];
                    //保证发送的数据和返回的数据大小 readData = receive
                    for (var i = 0; i < cLength; i++)
                    {
                        readData[i] = receive[i];
                    }

                    length -= cLength;

                    //末位不停的添加读取的字节信息，添加需要临时分配内存
                    lstData.AddRange(readData.ToList());
                }
            }

            byte[] arrayData = lstData.ToArray(); //在lstData末位添加完字节信息后转换为数组，此处有WPF类库转换禁用
            return arrayData;
        }

        private string ReceiveFileResult(SnSocket snSocket, string dataLength)
        {
            // The output path comes from snSocket.Args, set by the savePath overload; the file
            // name sent by the server is not used here.
            string outputStreamName = snSocket.Args;//上一行命令中已将文件名传来

            if (!string.IsNullOrEmpty(dataLength))
            {

                int length = 0; //目标字节数量
                try
                {
                    length = int.Parse(dataLength);
                }
                catch
                {
                    LoggingHelper.Error("Soceket dataLength返回为NULL", null, true);
                    return null;
                }
                int cLength = 0; //实际接收到的字节数量
                // Like the other readers, the last buffer is cut to the remaining length, so a
                // read never takes bytes past the declared file size.
                byte[] receive = new byte[60 * 1024];

                string filePath = Path.GetDirectoryName(outputStreamName);
                // Creates the target folder when it is missing. FileMode.Create truncates any
                // existing file at that path.
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
                FileStream outputStream = new FileStream(outputStreamName, FileMode.Create, FileAccess.Write);
                BinaryWriter writer = new BinaryWriter(outputStream);

                // Each chunk is written straight to disk through a buffer of up to 60 KB. An early
                // end of data leaves a shorter file, and the path is still returned.
                while (length > 0)
                {
                    if (length < receive.Length)
                    {
                        receive = new byte[length];
                    }

                    cLength = snSocket.Receive(receive);
                    if (cLength <= 0)
                    {
                        break;
                    }
                    writer.Write(receive, 0, cLength);

                    length -= cLength;
                }
                outputStream.Close();
            }
            return outputStreamName;
        }

        private string ReceiveStreamResult(SnSocket snSocket)
        {
            // A stream reply is laid out as nameLength#, the name bytes, dataLength#, then the
            // file bytes. For example, "10#report.txt5#hello" reads name "report.txt" and length
            // 5, then writes "hello" to the path in Args. A non-numeric name length counts as 0,
            // so no name bytes are read.
            string fileNameLength = ReceiveHeaderResult(snSocket, string.Empty, string.Empty);

            int fileNameCount;
            if (!int.TryParse(fileNameLength, out fileNameCount))
            {
                fileNameCount = 0;
            }

            string fileName = ReceiveHeaderStringResult(snSocket, fileNameCount);

            string dataLength = ReceiveHeaderResult(snSocket, string.Empty, string.Empty);

            string filePath = ReceiveFileResult(snSocket, dataLength);

            return filePath;
        }

        //实时短信接收机制
        private void ReceiveNotifySMSResult(SnSocket snSocket)
        {
            // Each pushed message is a code field, one more '#'-ended field, and a length-prefixed
            // text. Non-blank text is published as an SmsServiceEvent through the Prism event
            // aggregator. Any exception ends the loop with only a debug log, and SocketSend then
            // goes on to read the final reply.
            ServerResult<T> serverResult = new ServerResult<T>();
            try
            {
                while (true)
                {
                    LoggingHelper.Debug("短信实时接收开启");
                    string codeArges = ReceiveHeaderResult(snSocket, null, null);

                    // A null or empty code field marks the end of the pushed messages.
                    if (string.IsNullOrEmpty(codeArges))
                    {
                        LoggingHelper.Debug("短信实时接收关闭");
                        break;
                    }

                    string jsonResult = ReceiveHeaderResult(snSocket, null, null);

                    jsonResult = ReceiveContentResult(snSocket);

                    SmsServiceEventArgs result = new SmsServiceEventArgs();

                    jsonResult = jsonResult.Trim();
                    if (!string.IsNullOrEmpty(jsonResult))
                    {
                        result.jsonSMS = jsonResult;
                        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<SmsServiceEvent>().Publish(result);

                    }

                }
            }
            catch
            {
                LoggingHelper.Debug("短信实时接收关闭");
            }
        }
 

        /// <summary>
        /// This is a plain unboxing or reference cast with no conversion. For example, the string
        /// "5" with T as int fails and yields 0, and null yields default(T).
        /// </summary>
        private T GetConvertTo(object ct)
        {
            T result = default(T);
            try
            {
                if (ct != null)
                {
                    return (T)ct;
                }

            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// 兼容new为关键字
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        private String JsonKeywords(String json)
        {
            // Renames the key "new" to "isNew" wherever the exact text "new": occurs, including
            // inside string values; {"new":1} becomes {"isNew":1}. A space before the colon is not
            // matched.
            json = json.Replace("\"new\":", "\"isNew\":");

            return json;
        }

    }
}
