/*
 * Keeps up to ten SnSocket connections to a fixed loopback endpoint in one shared instance. Slots
 * start empty and are filled on demand. GetSocket picks the first free socket or connects a new
 * one in the first empty slot, marks it busy, and waits in one-second steps when all slots are
 * busy. A failed connect or a Destroy clears isConnected, so the next GetSocket calls Restart,
 * which closes every socket and starts again with an empty array.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace QualaRix.Communicate
{
    /// <summary>
    /// Socket连接池
    /// </summary>
    public class SocketPool
    {
        /// <summary>
        /// 连接池初始大小
        /// </summary>
        private int min_size;

        /// <summary>
        /// 连接池最大容量
        /// </summary>
        private int max_size = 10;

        /// <summary>
        /// SocketPool对象锁
        /// </summary>
        private static object symObj = new object();

        /// <summary>
        /// 监测是否断开连接
        /// </summary>
        public bool isConnected = true;

        /// <summary>
        /// Destroy锁
        /// </summary>
        private static object destroyLock = new object();

        /// <summary>
        /// Created when the type is first used, so the private constructor runs once and every
        /// caller shares this pool.
        /// </summary>
        private static SocketPool _instance = new SocketPool();

        /// <summary>
        /// Socket连接池
        /// </summary>
        private SnSocket[] _socketPool;

        /// <summary>
        /// 获取实例对象
        /// </summary>
        /// <returns></returns>
        public static SocketPool GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        private SocketPool()
        {
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // min_size keeps its default of zero in this class, so the loop below makes no
            // connections and all max_size slots start null.
            _socketPool = new SnSocket[max_size];

            for (int i = 0; i < min_size; i++)
            {
                _socketPool[i] = new SnSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                SocketConnect(_socketPool[i]);
            }
        }

        /// <summary>
        /// 初始化服务端终端参数
        /// </summary>
        /// <returns></returns>
        private IPEndPoint GetEndPoint()
        {
            string ipAddress = "127.0.0.1";
            int port = 6100;
            IPEndPoint ipep = new IPEndPoint(IPAddress.Parse(ipAddress), port);
            return ipep;
        }

        /// <summary>
        /// 连接池选择socket
        /// </summary>
        /// <returns></returns>
        private SnSocket SelectSocket()
        {
            SnSocket so = null;

            for (int i = 0; i < _socketPool.Length; i++)
            {
                // Slots are scanned in order and busy ones are skipped: with slot 0 busy and slot
                // 1 free, slot 1 is returned.
                if (_socketPool[i] != null && _socketPool[i].Status)
                {
                    so = _socketPool[i];
                    so.Status = false;
                    return so;
                }

                if (_socketPool[i] == null)
                {
                    so = _socketPool[i] = new SnSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // With slots 0 and 1 busy and slot 2 null, a new connection goes into slot 2.
                    // It is returned even if the connect failed; only isConnected records that.
                    SocketConnect(so);
                }

                if (so != null)
                {
                    so.Status = false;
                    return so;
                }
            }

            return null;
        }

        private void SocketConnect(SnSocket socket)
        {
            try
            {
                // isConnected reflects only the most recent connect attempt, since it is set true
                // before each attempt and false on failure.
                isConnected = true;
                socket.Connect(GetEndPoint());
            }
            catch (Exception)
            {
                isConnected = false;
            }
        }

        public SnSocket GetSocket()
        {
            lock (symObj)
            {
                // A failed connect or a Destroy, including one from SnSocket.ReceMessage, leads
                // here to a full restart before a socket is chosen.
                if (!isConnected)
                {
                    Restart();
                }

                SnSocket so = SelectSocket();

                while (so == null)
                {
                    // The wait happens while holding symObj, so other GetSocket callers block
                    // until this one gets a socket.
                    System.Threading.Thread.Sleep(1000);
                    so = SelectSocket();
                }

                return so;
            }
        }

        /// <summary>
        /// 断开全部连接
        /// </summary>
        public void Destroy()
        {
            int socketCnt;
            lock (destroyLock)
            {
                for (socketCnt = 0; socketCnt < _socketPool.Length; socketCnt++)
                {
                    if (_socketPool[socketCnt] != null)
                    {
                        try
                        {
                            // Shutdown throws on a socket that never connected. The catch swallows
                            // that so Close and Dispose still run.
                            _socketPool[socketCnt].Shutdown(SocketShutdown.Both);
                        }
                        catch
                        {
                        }

                        if (_socketPool[socketCnt] != null)
                        {
                            _socketPool[socketCnt].Close();
                            _socketPool[socketCnt].Dispose();
                        }

                        _socketPool[socketCnt] = null;
                    }
                }

                // This makes the next GetSocket call Restart, which destroys again and replaces
                // the array with a fresh one of max_size empty slots.
                isConnected = false;
            }
        }

        /// <summary>
        /// 销毁全部连接，重新连接
        /// </summary>
        public void Restart()
        {
            Destroy();
            Init();
        }
    }
}
