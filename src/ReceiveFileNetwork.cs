/*
 * Receives one file offered by a friend. The reader thread answers control lines: FRIN triggers
 * SendREQCFR on the main network, ATHC is answered and followed by FILE ACCEPT with the file's
 * cookie, and a FILE INFO line hands the socket to ReceiveData on a new thread and sends FILE 1
 * START. ReceiveData then reads DATA frames, each a text header line giving the payload length
 * followed by that many raw bytes. It writes them to a down folder beside the program and sends
 * FILE 2 END once the expected size is reached. The ReceiveFile object is told START, ING, END or
 * FAIL along the way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using MateOn.Util;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MateOn
{
    public class ReceiveFileNetwork : FileTransferNetwork 
    {
        private ReceiveFile receiveFile;

        public ReceiveFileNetwork(ReceiveFile file, string ip, int port)
        {
            this.receiveFile = file;
            this.ip = ip;
            this.port = port;
        }

        private void ReceiveData()
        {
            receiveFile.NetworkEvent("START", null, null);
            
            // The folder is named down and sits next to the executable module; any directory part
            // of the offered name is dropped, so only its file name is kept.
            string filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName)
                        + "\\down";
            if(!Directory.Exists(filename))
                Directory.CreateDirectory(filename);

            filename += "\\" + Path.GetFileName(receiveFile.GetFilename());

            FileStream fs = null;
            long need = receiveFile.GetFileSize();
            long now = 0;
            // Header buffer; a header line longer than 30 bytes raises an exception, and the
            // transfer ends as FAIL.
            byte[] header = new byte[30];
            // Reading one byte per Receive lets the loop stop exactly at the header's newline and
            // exactly at the end of the payload, leaving the next frame's bytes in the socket.
            byte[] b = new byte[1];
            try
            {
                // FileMode.Create replaces any existing file of the same name.
                fs = new FileStream(filename, FileMode.Create);

                while (true)
                {
                    // 안해주면 서버에서 중분리?하는 데이터를 보낸당..
                    System.Threading.Thread.Sleep(500);
                    // 헤더 받기 (개행 만날때까지)
                    int recvCount = 0;
                    while (true)
                    {
                        // A connection closed partway through is turned into a SocketException so
                        // that it ends in the FAIL path.
                        if (socket.Receive(b) == 0)
                            throw new SocketException((int)SocketError.ConnectionReset);
                        header[recvCount++] = b[0];
                        if (b[0] == 0x0A) // 개행문자
                            break;
                    }

                    string ack = Encoding.UTF8.GetString(header, 0, recvCount).Trim();

                    string[] tmp = ack.Split(' ');
                    // For a header "FILE 0 DATA 4096", as SendFileNetwork writes it, token 3 gives
                    // 4096 payload bytes.
                    int realByte = int.Parse(tmp[3]);

                    // 데이터 읽기
                    byte[] realBuffer = new byte[realByte];
                    for (int i = 0; i < realByte; i++)
                    {
                        if (socket.Receive(b) == 0)
                            throw new SocketException((int)SocketError.ConnectionReset);
                        realBuffer[i] = b[0];
                    }

                    fs.Write(realBuffer, 0, realByte);
                    fs.Flush();

                    now += realByte;
                    progressSize = now;
                    // Completion requires an exact match with the size from the request; for
                    // example, 10000 bytes arrive as 4096, 4096 and 1808.
                    if (now == need)
                        break;

                    receiveFile.NetworkEvent("ING", null, null);
                }
                receiveFile.NetworkEvent("ING", null, null);
                receiveFile.NetworkEvent("END", null, null);
                // The sender's reader turns this END line into SEND_SUCCESS.
                Send("FILE 2 END N 0\r\n");
            }
            catch (Exception e)
            {
                // When disposing, no FAIL is raised, but the finally block still closes the file.
                if (bDisposing)
                    return;
                receiveFile.NetworkEvent("FAIL", null, null);
                // The message box is posted to the main form's UI thread with BeginInvoke rather
                // than shown from this worker.
                MainForm.main.BeginInvoke(new EventHandler(delegate(object sender, EventArgs ea)
                {
                    MessageBox.Show(e.Message);
                }));
            }
            finally
            {
                if (fs != null)
                    fs.Close();
                // Dispose closes the socket whatever the outcome.
                Dispose();
            }
        }

        /// <summary>
        /// Handles only the control phase; it ends when a FILE INFO line hands over to ReceiveData,
        /// or on close or error.
        /// </summary>
        protected override void ReceiveThread()
        {
            byte[] recvByte = new byte[4096];
            // An unfinished line waits for the next read.
            string recv = "";
            Queue<string> queue = new Queue<string>();

            try
            {
                while (true)
                {
                    int count = socket.Receive(recvByte);

                    // 상대방이 연결을 끊었다.
                    if (count == 0)
                        break;

                    recv += Encoding.UTF8.GetString(recvByte, 0, count);

                    while (true)
                    {
                        int index = recv.IndexOf('\n');

                        if (index == -1)
                            break;

                        // Drops the '\n' and the character before it, as the chat reader does.
                        string before = recv.Substring(0, Math.Max(0, index - 1));
                        recv = recv.Substring(index + 1);

                        queue.Enqueue(before);
                    }

                    while (queue.Count != 0)
                    {
                        string message = queue.Dequeue();

                        if (message.StartsWith("FRIN"))
                        {
                            MainForm.main.network.SendREQCFR(receiveFile);
                        }
                        else if (message.StartsWith("ATHC"))
                        {
                            // Answers ATHC and then accepts the transfer; with cookie c1, for
                            // example, it sends "FILE 0 ACCEPT c1 0".
                            Send("ATHC 0 100 0\r\n");
                            StringBuilder sb = new StringBuilder();
                            sb.Append("FILE ");
                            sb.Append("0 ");
                            sb.Append("ACCEPT ");
                            sb.Append(receiveFile.GetSSCookie() + " 0");
                            sb.Append("\r\n");
                            Send(sb.ToString());
                        }
                        else if (message.StartsWith("FILE"))
                        {
                            string[] tmp = message.Split(' ');
                            if (tmp[2] == "INFO")
                            {
                                Thread dataThread = new Thread(ReceiveData);
                                dataThread.Start();
                                // With the field null, the finally block below leaves the socket
                                // open for ReceiveData, and Dispose has no thread to abort.
                                this.receiveThread = null;
                                Send("FILE 1 START 0 0\r\n");

                                // Any lines still queued after INFO are dropped by this return.
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (bDisposing)
                    return;
                MessageBox.Show(e.Message);
            }
            finally
            {
                if(receiveThread!= null)
                    if (socket != null)
                        socket.Close();
            }
        }
    }
}
