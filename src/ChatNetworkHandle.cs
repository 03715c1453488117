/*
 * Runs one chat session over a TCP connection to a chat server. The constructor connects and
 * starts a background thread that reads CRLF-terminated text lines, while the Send methods write
 * numbered commands on the same socket from the caller's thread. Each command built by SendChat,
 * SendTyping, SendENTR, SendJOIN or SendFILE takes the next value of the shared trid counter.
 * Incoming lines are passed to the friend's chat form through NetworkEvent, and they also drive
 * the bQuit flag: while it is set, SendChat re-invites the friend and keeps the message until a
 * JOIN line arrives. File-transfer lines are handed to SendFile and ReceiveFile objects, new or
 * found through FileTransferManager, and Dispose closes the socket and stops the reader.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using MateOn.Entity;
using System.Windows.Forms;
using MateOn.Util;
using System.IO;

namespace MateOn
{
    public class ChatNetworkHandle
    {
        private Friend friend;
        private Socket socket;
        /// <summary>
        /// Transaction number written into each of these commands; it starts at 1 and each command
        /// takes the current value and increments it, so if SendENTR runs first it writes ENTR 1
        /// and a following SendChat writes MESG 2.
        /// </summary>
        private int trid;
        private Thread receiveThread;
        private NetworkListener listener;
        /// <summary>
        /// Value given to SendENTR, kept so that later re-invites through SendINVT can pass it
        /// again.
        /// </summary>
        private string ress;
        private string ip;
        private string port;
        /// <summary>
        /// Set by a 201 reply, or by a QUIT line for this friend or one that leaves chattingList
        /// empty; cleared by JOIN or USER lines. While it is set, SendChat also re-invites the
        /// friend and keeps the message for resending.
        /// </summary>
        private bool bQuit;
        private AutoResetEvent invokeSyncProtocolEvent; // invoke 이벤트의 동기화를 위해

        /// <summary>
        /// Chat line written while bQuit was set; the next JOIN line sends it again once and then
        /// empties it.
        /// </summary>
        private string resendChat;

        /// <summary>
        /// Connects synchronously, so a malformed ip or port or an unreachable server throws here,
        /// from IPAddress.Parse, int.Parse or Connect, before any thread starts. The listener comes
        /// from friend.chatForm, and the receive thread calls it without a null check.
        /// </summary>
        public ChatNetworkHandle(Friend friend, string ip, string port)
        {
            invokeSyncProtocolEvent = new AutoResetEvent(false);
            this.friend = friend;
            this.trid = 1;
            this.listener = friend.chatForm;
            this.ip = ip;
            this.port = port;
            
            IPEndPoint ie = new IPEndPoint(IPAddress.Parse(ip), int.Parse(port));
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(ie);

            receiveThread = new Thread(ChatReceiveThread);
            receiveThread.Start();
            
            // To connect Specified User
            this.Send("");
        }

        /// <summary>
        /// Waits 200 ms, then writes the chat line; for example, with trid 5 and "hi" it sends
        /// "MESG 5 MSG hi\r\n" and trid becomes 6. The line is sent even when bQuit is set, and in
        /// that case the friend is also re-invited through the main form's network object and the
        /// line is kept in resendChat for the JOIN handler.
        /// </summary>
        public void SendChat(string str)
        {
            // 서버가 끊어버리는 경우가 발생되어서
            Thread.Sleep(200);

            string chat = "MESG " + (trid++) + " MSG " + str + "\r\n";
            this.Send(chat);

            if (bQuit)
            {
                MainForm.main.network.SendINVT(friend, ip, port, ress);
                resendChat = chat;
            }
        }

        /// <summary>
        /// Sends TYPING 1 for true and TYPING 0 for false with the next trid, without the pause the
        /// other commands use.
        /// </summary>
        public void SendTyping(bool isTyping)
        {
            string typing = "MESG " + (trid++) + " TYPING " + (isTyping ? "1" : "0") + "\r\n";
            this.Send(typing);
        }
        
        /// <summary>
        /// Stores ress before sending, so later re-invites use the same value. It then writes ENTR
        /// with the login user's id, nick and name, turning spaces in nick and name into %20 so
        /// each stays a single space-separated field; for example, a nick "Kim A" is sent as
        /// Kim%20A.
        /// </summary>
        public void SendENTR(string ress)
        {
            // 서버가 끊어버리는 경우가 발생되어서
            Thread.Sleep(200);

            this.ress = ress;

            string str = "ENTR " + (trid++) + " " + MateOn.Entity.User.LoginUser.id + " ";
            str += MateOn.Entity.User.LoginUser.nick.Replace(" ", "%20") + " ";
            str += MateOn.Entity.User.LoginUser.name.Replace(" ", "%20") + " ";
            str += ress + " UTF8 P" + "\r\n";

            this.Send(str);
        }

        /// <summary>
        /// Uses the same field layout as ENTR without the trailing ress, UTF8 and P, and also
        /// pauses 200 ms first.
        /// </summary>
        public void SendJOIN()
        {
            // 서버가 끊어버리는 경우가 발생되어서
            Thread.Sleep(200);

            string str = "JOIN " + (trid++) + " " + MateOn.Entity.User.LoginUser.id + " ";
            str += MateOn.Entity.User.LoginUser.nick.Replace(" ", "%20") + " ";
            str += MateOn.Entity.User.LoginUser.name.Replace(" ", "%20") + "\r\n";

            this.Send(str);
        }

        /// <summary>
        /// Encodes the text with the system default encoding and reads those bytes back as UTF-8;
        /// ASCII-only text comes back unchanged.
        /// </summary>
        private string Default2UTF(string str)
        {
            byte[] tmp = Encoding.Default.GetBytes(str);
            return Encoding.UTF8.GetString(tmp, 0, tmp.Length);
        }

        /// <summary>
        /// Set by Dispose before the socket is closed, so the exceptions that the close triggers in
        /// Send and in the reader are not reported.
        /// </summary>
        private bool bDisposing = false;

        /// <summary>
        /// 메시지 보내기
        /// </summary>
        /// <param name="str"></param>
        public void Send(string str)
        {
            // A null string, or a socket already cleared by Dispose, sends nothing. Otherwise the
            // text goes out as UTF-8 in one Socket.Send call, and a failure reaches the listener
            // as an ERROR/NETWORK event carrying the exception unless Dispose has started.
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
                if(!bDisposing)
                    if(listener != null)
                        listener.NetworkEvent("ERROR", "NETWORK", e);
            }
        }

        /// <summary>
        /// Builds the request command from a new SendFile bound to this friend and sends it with
        /// the next trid.
        /// </summary>
        public void SendFILE(string filename)
        {
            SendFile sf = new SendFile(filename, this.friend);
            this.Send(sf.GetRequestCommand(trid++));
        }



        /// <summary>
        /// 수신 Thread
        /// </summary>
        private void ChatReceiveThread()
        {
            // Reads until the server closes the connection or an error occurs; either way the
            // finally block closes the socket.
            byte[] recvByte = new byte[4096];
            // An unfinished line, and the bytes of a split character, wait for the next read.
            char[] recvChar = new char[4096];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            string recv = "";
            Queue<string> queue = new Queue<string>();

            try
            {
                while (true)
                {
                    int count = socket.Receive(recvByte);

                    // 서버가 연결을 끊었다.
                    if (count == 0)
                        break;

                    recv += new string(recvChar, 0, decoder.GetChars(recvByte, 0, count, recvChar, 0));

                    while (true)
                    {
                        int index = recv.IndexOf('\n');
                        
                        if (index == -1)
                            break;

                        // Cuts the line before '\n' and also drops the character just before it,
                        // the '\r' of a CRLF ending, so "QUIT 4 kim\r\n" gives "QUIT 4 kim".
                        // Math.Max keeps a '\n' at index 0 from producing a length of -1.
                        string before = recv.Substring(0, Math.Max(0, index - 1));
                        recv = recv.Substring(index + 1);

                        queue.Enqueue(before);
                    }

                    while (queue.Count != 0)
                    {
                        string message = queue.Dequeue();
                        // Every line, empty ones included, is reported as a DEBUG event before it
                        // is dispatched by prefix.
                        listener.NetworkEvent("DEBUG", message, null);

                        if (message == null || message == "")
                            continue;

                        // Only the first matching prefix is handled, and a line that matches none
                        // is ignored.
                        if (message.StartsWith("270")) // 접속 오류
                        {
                            listener.NetworkEvent("ERROR", "ENTR\r\n대화서버에 접속하지 못했습니다. 다시 시도하세요", null);
                        }
                        else if (message.StartsWith("280")) // 상대방 입력 취소
                        {
                            // Re-invites the friend with the stored ip, port and ress.
                            MainForm.main.network.SendINVT(friend, ip, port, ress);
                        }
                        else if (message.StartsWith("201"))
                        {
                            bQuit = true;
                        }
                        // 자신 또는 타인의 ENTRNC
                        else if (message.StartsWith("ENTR"))
                        {
                        }
                        else if (message.StartsWith("JOIN")) // 입장
                        {
                            // Tokens 2 to 4 go to the form; for a line laid out like SendJOIN's,
                            // "JOIN 3 id nick name", these are id, nick and name. A line with
                            // fewer tokens throws, which ends the reader through the catch below.
                            string[] tmp = message.Split(' ');
                            string[] d = { tmp[2], tmp[3], tmp[4] };
                            listener.NetworkEvent("JOIN", d, null);
                            bQuit = false;
                            // A message that SendChat kept while the session was closed is sent
                            // once now that someone has joined.
                            if (resendChat != null && resendChat != "")
                            {
                                Send(resendChat);
                                resendChat = "";
                            }
                        }
                        else if (message.StartsWith("USER")) // 기존 입장 
                        {
                            string[] tmp = message.Split(' ');
                            // USER lines carry their three fields at tokens 4 to 6 instead.
                            string[] d = { tmp[4], tmp[5], tmp[6] };
                            listener.NetworkEvent("USER", d, null);
                            bQuit = false;
                        }
                        else if (message.StartsWith("MESG")) // 일반 메세지
                        {
                            string[] tmp = message.Split(' ');
                            // Typing 중일 때 오는 메시지
                            if (tmp.Length == 2)
                            {
                                listener.NetworkEvent("MESG", null, null);
                                continue;
                            }
                            // Only MSG lines are forwarded, with token 4 as the data and token 2
                            // as the third argument; other MESG kinds with more than two tokens
                            // are dropped.
                            if (tmp[3] == "MSG")
                                listener.NetworkEvent("MESG", tmp[4], tmp[2]);
                        }
                        else if (message.StartsWith("QUIT")) // 퇴장
                        {
                            // Token 2 names who left, and Split() with no arguments splits on any
                            // whitespace. The session counts as closed when that token is this
                            // friend's id or when the form's chattingList is empty.
                            listener.NetworkEvent("QUIT", message.Split()[2], null);
                            if (message.Split()[2] == friend.id || friend.chatForm.chattingList.Count == 0)
                                bQuit = true;
                        }
                        else if (message.StartsWith("WHSP")) // 대화 중 특별 명령어
                        {
                            // WHSP 11 FILE NACK REQUEST%091146130180870.5051%09복지부.hwp|1000000
                            //file 수신자 request|filename|filesize|cookie
                            // WHSP 15 FILE NACK REQUEST%09afldksflaksdjfl%09tagorechat|72|0.1725650956485334|500388512
                            string[] tmp = message.Split(' ');
                            // A two-token WHSP line carries nothing to act on.
                            if (tmp.Length == 2)
                                continue;

                            if (tmp[3] == "FILE")
                            {
                                if (tmp[4].StartsWith("REQUEST")) // 파일 요청
                                {
                                    // For "REQUEST%09x%09a.txt|72|c1", the name is the text after
                                    // the last %09 (a.txt), the size is 72 and the cookie is c1; a
                                    // new ReceiveFile is built and told REQUEST. A size that does
                                    // not parse throws and ends the reader.
                                    string[] tmp2 = tmp[4].Split('|');
                                    int startIndex = tmp2[0].LastIndexOf("%09");
                                    ReceiveFile f = new ReceiveFile(tmp2[0].Substring(startIndex +3), friend);
                                    f.SetFileSize(int.Parse(tmp2[1]));
                                    f.SetSSCookie(tmp2[2]);
                                    f.NetworkEvent("REQUEST", null, null);
                                }
                                else if (tmp[4].StartsWith("NACK")) // 파일 요청 받아들이기
                                {
                                    // The third |-field is the cookie of a file this side offered;
                                    // the lookup result is cast to SendFile and told NACK.
                                    string[] tmp2 = tmp[4].Split('|');
                                    string sscookie = tmp2[2];
                                    SendFile f = (SendFile)FileTransferManager.Instance.GetFileBySSCookie(sscookie);
                                    f.NetworkEvent("NACK", null, null);
                                }
                                else if (tmp[4].StartsWith("CANCEL"))
                                {
                                    //FILE NACK CANCEL%09FolderFiles_20061204141829.png
                                    int i= tmp[4].LastIndexOf("%09");
                                    // The text after the last %09 is used as the cookie, and the
                                    // matching transfer is told CANCEL whichever direction it
                                    // runs.
                                    string cookie = tmp[4].Substring(i + 3);
                                    TransferFile f = FileTransferManager.Instance.GetFileBySSCookie(cookie);
                                    if (f is SendFile)
                                        ((SendFile)f).NetworkEvent("CANCEL", null, null);
                                    else
                                        ((ReceiveFile)f).NetworkEvent("CANCEL", null, null);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors, including the one raised when Dispose closes the socket under a blocking
                // Receive, are reported only when not disposing.
                if (!bDisposing)
                    listener.NetworkEvent("ERROR", "CHAT\r\n" + ex.Message, null);
            }
            finally
            {
                // This also runs after a clean close where Receive returned 0, and that case
                // raises no event.
                if (socket != null)
                    socket.Close();
            }
        }

        /// <summary>
        /// 외부에서 마이당에 대한 모든 처리를 중단했을 때
        /// 마이당에서 할 수 있는 마무리를 한다.
        /// </summary>
        public void Dispose()
        {
            bDisposing = true;

            try
            {
                if (socket != null)
                    socket.Close();
                // Clearing the field makes later Send calls return without writing.
                socket = null;

                // Abort ends the reader if it is still running; any exception here is shown in a
                // message box.
                if (receiveThread != null)
                    receiveThread.Abort();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
