/*
 * A TCP Socket that SocketPool hands out, carrying a busy flag and two string tags, with helpers
 * that send and receive UTF-8 text. A receive error tears down the whole pool and, when the
 * application context reports a disconnect, sends the SMS notify command.
 */
using System;
using System.Net.Sockets;
using System.Text;
using CommonServiceLocator;
using QualaRix.Common;
using QualaRix.Model.Client.DefineEventArgs;

namespace QualaRix.Communicate
{
    /// <summary>
    /// 客户端Socket
    /// </summary>
    public class SnSocket : Socket
    {
        /// <summary>
        /// 线程状态
        /// </summary>
        private bool status = true;

        /// <summary>
        /// 连接id
        /// </summary>
        private string name;

        private string args;

        /// <summary>
        /// SocketPool.SelectSocket treats true as free to hand out and sets it false when it
        /// returns the socket.
        /// </summary>
        public bool Status { get => status; set => status = value; }
        public string Name { get => name; set => name = value; }

        public string Args { get => args; set => args = value; }

        /// <summary>
        /// 为Socket 连接传入参数
        /// </summary>
        /// <param name="af"></param>
        /// <param name="st"></param>
        /// <param name="pt"></param>
        public SnSocket(AddressFamily af, SocketType st, ProtocolType pt) : base(af, st, pt)
        {
        }

        /// <summary>
        /// 向服务器发送消息
        /// </summary>
        /// <param name="msg">消息内容</param>
        /// <returns>result</returns>
        public string SendMessage(string msg)
        {
            try
            {
                byte[] buffer = Encoding.UTF8.GetBytes(msg);
                // Only SocketException is turned into its message text. Others, such as
                // ObjectDisposedException on a closed socket, are not caught here and reach the
                // caller.
                Send(buffer, SocketFlags.None);
                return "success";
            }
            catch (SocketException err)
            {
                return err.Message.ToString();
            }
        }

        /// <summary>
        /// 接收服务器消息
        /// </summary>
        /// <returns>服务端返回内容</returns>
        public string ReceMessage(byte[] recedate)
        {
            try
            {
                if (Connected)
                {
                    // Receive blocks until data arrives and returns at most recedate.Length bytes
                    // per call, so a longer reply arrives over several calls.
                    int n = Receive(recedate);
                    if (n > 0)
                    {
                        // Only the n bytes received are decoded.
                        return Encoding.UTF8.GetString(recedate, 0, n);
                    }

                    // Zero bytes means the remote side closed the connection. This case, a
                    // disconnected socket and every caught exception all return null, so callers
                    // cannot tell them apart.
                    return null;
                }

                return null;
            }
            catch (ArgumentNullException)
            {
            }
            catch (SocketException)
            {
                // Any socket error closes every pooled connection, not just this one, and leaves
                // the pool marked disconnected so the next GetSocket restarts it.
                SocketPool.GetInstance().Destroy();

                // The WinForms program sets no locator (and keeps no AppContext).
                if (ServiceLocator.IsLocationProviderSet && ServiceLocator.Current.GetInstance<AppContext>().IsConnect == ConnectStatus.Disconnected)
                {
                    SMS.NotifySmsAsync();
                }
            }
            catch(ObjectDisposedException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
