/*
 * Base class for the two file-transfer connections. A subclass sets ip and port, Start connects
 * synchronously and runs the overridable ReceiveThread on a new thread, Send writes UTF-8 text on
 * the same socket, and Dispose stops that thread and closes the socket. progressSize counts
 * transferred bytes and is updated by the subclasses.
 */
using System;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using MateOn.Util;
using System.IO;
using System.Windows.Forms;

namespace MateOn
{
    public class FileTransferNetwork
    {
        protected string ip;
        protected int port;
        protected Socket socket;
        protected Thread receiveThread;

        protected bool bDisposing = false;
        protected TransferFile transferFile;

        public long progressSize = 0;

        public void Start()
        {
            IPEndPoint ie = new IPEndPoint(IPAddress.Parse(ip), port);
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(ie);

            receiveThread = new Thread(ReceiveThread);
            receiveThread.Start();
        }

        /// <summary>
        /// 메시지 보내기
        /// </summary>
        /// <param name="str"></param>
        public void Send(string str)
        {
            if (str == null)
                return;

            try
            {
                if (socket == null)
                    return;

                byte[] sendbyte = Encoding.UTF8.GetBytes(str);
                socket.Send(sendbyte);
            }
            catch (Exception e)
            {
                // Errors after Dispose has started are ignored; other errors appear in a message
                // box.
                if (bDisposing)
                    return;
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 외부에서 마이당에 대한 모든 처리를 중단했을 때
        /// 마이당에서 할 수 있는 마무리를 한다.
        /// </summary>
        public void Dispose()
        {
            // Set before the abort and the close, so the errors they cause stay quiet in Send and
            // in the subclass threads.
            bDisposing = true;

            try
            {
                if (receiveThread != null)
                    receiveThread.Abort();
            }
            catch
            {
            }
            finally
            {
                if (socket != null)
                    socket.Close();
            }
        }

        /// <summary>
        /// Empty here, so Start on the base class only connects, and its thread ends at once.
        /// </summary>
        protected virtual void ReceiveThread()
        { 
        }
    }
}
