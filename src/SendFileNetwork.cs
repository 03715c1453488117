/*
 * Sends one local file to a friend who accepted it. The reader thread follows the receiver's
 * replies: FILE ACCEPT is answered with FILE 0 INFO carrying the file size, FILE START starts
 * SendData on a second thread, and FILE END marks success and disposes the connection. SendData
 * streams the file in chunks of at most 4096 bytes, each preceded by a "FILE seq DATA length"
 * header line in the layout that ReceiveFileNetwork parses. The SendFile object gets status and
 * events for sending, progress, end, success or failure, while progressSize tracks bytes written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using MateOn.Util;
using System.IO;
using System.Windows.Forms;

namespace MateOn
{
    public class SendFileNetwork : FileTransferNetwork
    {
        private SendFile sendFile;

        public SendFileNetwork(SendFile file, string ip, int port)
        {
            this.sendFile = file;
            this.ip = ip;
            this.port = port;
        }

        private void SendData()
        {
            FileStream fs = null;
            try
            {
                // 파일 보내기
                byte[] data = new byte[4096];
                // The file is opened read-only; a missing file throws into the catch, which marks
                // SEND_FAIL unless disposing.
                fs = new FileStream(sendFile.GetFilename(), FileMode.Open, FileAccess.Read);
                int seq = 0;
                int readCount;
                // For example, a 10000-byte file goes out as frames with seq 0, 1 and 2, carrying
                // 4096, 4096 and 1808 bytes.
                while ((readCount = fs.Read(data, 0, data.Length)) != 0)
                {
                    // 안해주면 서버가 끊어버릿다.. 흐잌~~
                    Thread.Sleep(500);
                    StringBuilder sb = new StringBuilder();
                    sb.Append("FILE ");
                    sb.Append(seq++ + " ");
                    sb.Append("DATA ");
                    sb.Append(readCount);
                    sb.Append("\r\n");
 
                    // Header and payload are joined into one buffer so that each frame goes out in
                    // a single Send; "FILE 0 DATA 4096\r\n" is 18 bytes, which gives a 4114-byte
                    // buffer.
                    byte[] first = Encoding.UTF8.GetBytes(sb.ToString());
                    byte[] send = new byte[first.Length + readCount];
                    Array.Copy(first, 0, send, 0, first.Length);
                    Array.Copy(data, 0, send, first.Length, readCount);

                    socket.Send(send);

                    progressSize += readCount;
                    sendFile.NetworkEvent("ING", null, null);
                }
                // Set to the full size after the loop so that progress reads as complete.
                progressSize = sendFile.GetFileSize();
                sendFile.NetworkEvent("END", null, null);
            }
            catch (Exception e)
            {
                // A socket error marks SEND_FAIL even during Dispose; other errors do so only when
                // not disposing.
                if (e is SocketException || !bDisposing)
                    sendFile.SetStatus(FileStatus.SEND_FAIL);
            }
            finally
            {
                if (fs != null)
                    fs.Close();
            }
        }

        /// <summary>
        /// Shares the socket with SendData: this thread keeps reading replies while the other
        /// writes frames.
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

                        string before = recv.Substring(0, Math.Max(0, index - 1));
                        recv = recv.Substring(index + 1);

                        queue.Enqueue(before);
                    }

                    while (queue.Count != 0)
                    {
                        string message = queue.Dequeue();
                        // ATHC lines are read and ignored on this side.
                        if (message.StartsWith("ATHC"))
                        {
                        }
                        else if (message.StartsWith("FILE")) // 파일
                        {
                            string[] tmp = message.Split(' ');
                            if (tmp[2] == "ACCEPT")
                            {
                                StringBuilder sb = new StringBuilder();
                                // The INFO line carries the literal word FILENAME, the size and
                                // CHAT 0; the receiver checks only token 2, INFO.
                                sb.Append("FILE 0 INFO FILENAME ");

                                sb.Append(sendFile.GetFileSize() + " ");
                                sb.Append("CHAT 0");
                                sb.Append("\r\n");
                                Send(sb.ToString());
                            }
                            else if (tmp[2] == "START")
                            {
                                sendFile.SetStatus(FileStatus.SEND_SENDING);
                                sendFile.NetworkEvent("START", null, null);
                                // 실제 데이터 보내고 읽기 스레드
                                Thread sendThread = new Thread(SendData);
                                sendThread.Start();
                            }
                            else if (tmp[2] == "END")
                            {
                                // The receiver sends END only after the last expected byte, so
                                // success is set only on its confirmation.
                                sendFile.SetStatus(FileStatus.SEND_SUCCESS);
                                sendFile.NetworkEvent("END", null, null);

                                Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (bDisposing)
                    return;

                // Outside Dispose, failures raise FAIL and show a message box from this worker
                // thread.
                sendFile.NetworkEvent("FAIL", null, null);
                MessageBox.Show(e.Message);
            }
            finally
            {
                if (socket != null)
                    socket.Close();
            }
        }
    }
}
