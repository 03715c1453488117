/*
 * Drives a messenger session. Login talks to a login server with PVER, AUTH and REQS, moves to the
 * session server named in the REQS reply, and runs LSIN, CONF, LIST, GLST and ONST synchronously
 * before starting the receive and process threads. After that, ProcessReceiveData dispatches each
 * incoming line by its four-letter header: it raises listener events, answers PINGs, and unpacks
 * CTOC payloads for chat invitations, memos and file transfer negotiation. RESS requests block on
 * invokeSyncProtocolEvent until the dispatcher stores the reply in chatRequestObject and signals
 * the event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Net;
using System.Net.Sockets;
using MateOn.Entity;
using System.IO;


namespace MateOn
{
    /// <summary>
    /// Client side of the messenger protocol: a login handshake on one socket, then a session
    /// socket served by a receive thread and a process thread from the base class. Every command
    /// carries a transaction id taken from trid, which is reset to 1 on each Initialize.
    /// </summary>
    public class NetworkHandle : NetworkBase
    {
        /// <summary>
        /// Protocol version string sent in both the PVER and LSIN commands.
        /// </summary>
        private const string VER = "3.871";
        private int trid;
        /// <summary>
        /// Holds the latest RESS reply as a three-element string array. The dispatcher thread
        /// writes it, and the caller blocked in OfflineResearch or ChatRequest reads it.
        /// </summary>
        private Object chatRequestObject;

        public NetworkHandle(NetworkListener listener)
        {
            this.listener = listener;
            this.Initialize();
        }

        public void Initialize()
        {
            this.trid = 1;

            if (socket != null)
                socket.Close();
            socket = null;

            if (queue != null)
                queue.Clear();
            else
                queue = new Queue<string>(100);

            // A non-null syncEvents means Initialize has run before, so only then can threads from
            // an earlier login exist to abort; the existing event object is reused rather than
            // replaced.
            if (syncEvents != null)
            {
                if (receiveThread != null)
                    receiveThread.Abort();
                if (processThread != null)
                    processThread.Abort();
            }
            else
                syncEvents = new NetworkSyncEvents();
        }

        public void Dispose()
        {
            // bExitThread is set before the threads are aborted, so the loops can also see the
            // stop request through the flag.
            this.bExitThread = true;
            try
            {
                if (receiveThread != null)
                    receiveThread.Abort();
                if (processThread != null)
                    processThread.Abort();
                if (socket != null)
                    socket.Close();
                socket = null;
            }
            catch { }
            finally
            {
                // Both protocol events are set in finally, so any thread blocked on them is
                // released even if aborting or closing threw.
                syncEvents.invokeProcessProtocolEvent.Set();
                syncEvents.invokeWaitProtocolEvent.Set();
            }

            listener = null;
            if (queue != null)
                queue.Clear();
            queue = null;
        }

        public bool ConnectNetwork()
        {
            try
            {
                // Reachability is tested by a GET to the main form's defaultURL. Any exception,
                // including the WebException GetResponse throws for an error status, yields false;
                // the response body is never read.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(((MainForm)listener).defaultURL);
                request.Method = "GET";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                response.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool Login(string id, string pw, bool bShadowLogin)
        {
            // Initialize runs first, so trid restarts at 1 and any socket or threads from an
            // earlier session are gone before the handshake.
            this.Initialize();

            Socket client = null;
            // The password is lower-cased here, before ProcessLSIN hashes it.
            if (pw != null)
                pw = pw.ToLower();
            try
            {
                IPEndPoint ip = new IPEndPoint(IPAddress.Parse(((MainForm)listener).loginIP), LOGIN_PORT);
                client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                client.Connect(ip);

                listener.NetworkEvent(LOGIN_SERVER, null, null);

                // Each handshake step returns false on a reply with the wrong header and throws on
                // I/O failure; a throw lands in the catch below and is reported as a LOGIN error.
                if (!ProcessPVER(client))
                    return false;
                if (!ProcessAUTH(client))
                    return false;
                // ProcessREQS returns a new connection to the session server, and the login socket
                // is no longer needed. The finally block closes it again, which also covers the
                // early returns.
                socket = ProcessREQS(client, id);
                if (socket == null)
                    return false;
                client.Close();

                // These steps read their replies directly from socket before any thread reads it,
                // so they must run in this order and before the threads start.
                ProcessLSIN(id, pw, bShadowLogin);
                ProcessCONF();
                ProcessLIST();
                ProcessGLST();

                // Lines that arrived during LIST and GLST but belonged to neither were parked in
                // queue; they are dispatched here in arrival order, before ONST is sent.
                while (queue.Count != 0)
                    ProcessReceiveData(queue.Dequeue());

                ProcessONST(bShadowLogin);


                // From here on, the two threads handle all incoming data on socket.
                receiveThread = new Thread(new ThreadStart(this.ReceiveThreadRun));
                processThread = new Thread(new ThreadStart(this.ProcessThreadRun));
                receiveThread.Start();
                processThread.Start();

                return true;
            }
            catch (Exception e)
            {
                listener.NetworkEvent(ERROR, "LOGIN\n" + e.Message, null);
            }
            finally
            {
                if (client != null)
                    client.Close();
            }
            return false;
        }

        public Object OfflineResearch()
        {
            // Blocks with no timeout until the RESS branch of ProcessReceiveData sets the event.
            // It must therefore not be called on the thread that runs ProcessReceiveData.
            Send(socket, "RESS " + trid++);
            syncEvents.invokeSyncProtocolEvent.WaitOne();
            return chatRequestObject;
        }

        public bool ChatRequest(Friend friend)
        {
            try
            {
                Send(socket, "RESS " + trid++);
                syncEvents.invokeSyncProtocolEvent.WaitOne();

                // The three RESS values are used in order as the chat address, port and RESS
                // value. The local chat window connects first, and INVT then passes the same three
                // values to the friend.
                String[] ss = (String[])chatRequestObject;

                ConnectChat(friend, ss[0], ss[1], ss[2], true);
                SendINVT(friend, ss[0], ss[1], ss[2]);

                return true;
            }
            catch (Exception e)
            {
                listener.NetworkEvent(ERROR, "CHAT\n" + e.Message, null);
            }
            return false;
        }

        public void SendINVT(Friend friend, string ip, string port, string ress)
        {
            string param = "INVT " + User.LoginUser.id + " " + ip + " " + port + " " + ress;
            // The CTOC line names the recipient, then N and the payload length, here param.Length
            // in characters. The payload follows after \r\n with no line ending of its own.
            string message = "CTOC " + trid++ + " " + friend.id + " N " + param.Length + "\r\n" + param;
            SendWithoutLine(socket, message);
        }

        private void ConnectChat(Friend friend, string ip, string port, string ress, bool bRequest)
        {
            try
            {
                // A chat window is created and registered in chatFriendList only when the friend
                // has none; an existing window is reused. bRequest is true when this side started
                // the chat and false for an incoming INVT. Failures are reported to the listener
                // rather than thrown.
                if (friend.chatForm == null)
                {
                    friend.chatForm = new ChatForm((MainForm)listener, friend);
                    friend.StartChatForm();
                    ((MainForm)listener).chatFriendList.Add(friend);
                }
                friend.chatForm.StartNetwork(ip, port, ress, bRequest);
            }
            catch (Exception e)
            {
                listener.NetworkEvent(ERROR, friend.name + "님과의 대화서버에 접속하지 못하였습니다.\r\n" + e.Message, null);
            }
        }

        private string GetDate(int i)
        {
            // Pads to two digits: 7 gives "07", 12 gives "12".
            if (i < 10)
                return "0" + i;
            return "" + i;
        }

        public string GetDate()
        {
            // Builds the year followed by two-digit month, day, hour, minute and second, with no
            // separators. The hour runs 0 to 23 because DateTime.Hour is 24-hour.
            DateTime now = DateTime.Now;
            String date = "" + now.Year;
            date += GetDate(now.Month);
            date += GetDate(now.Day);
            date += GetDate(now.Hour);
            date += GetDate(now.Minute);
            date += GetDate(now.Second);

            return date;
        }

        public bool SendMemo(Memo memo)
        {
            String date = GetDate();
            // Carriage returns are stripped, so lines are separated by \n alone, and the caller's
            // memo is changed too. The receiving branch in ProcessReceiveData turns \n back into
            // \r\n.
            memo.content = memo.content.Replace("\r", "");
            byte[] body_buffer = System.Text.Encoding.UTF8.GetBytes(memo.content);

            string title = "";
            // The title header is the first line, so "Hi\nthere" gives "Hi"; a memo with one line
            // is its own title.
            int index = memo.content.IndexOf("\n");
            if (index == -1)
                title = memo.content;
            else
                title = memo.content.Substring(0, index);

            string param = "";
            param += "IMSG\r\n";
            param += "contenttype:text\r\n";
            param += "date:" + date + "\r\n";
            param += "font-name:굴림\r\n";
            param += "font-style:\r\n";
            param += "font-size:9\r\n";
            param += "font-color:#050505\r\n";
            param += "from:" + User.LoginUser.id + "\r\n";
            // The length is the body's UTF-8 byte count plus one, for the space appended after the
            // body below. For example, "abc" gives length:4 and sends "abc ".
            param += "length:" + (body_buffer.Length + 1) + "\r\n";
            param += "ref:" + memo.friend.id + "\r\n";
            param += "session_id:658810\r\n";
            param += "title:" + title + "\r\n";
            param += "uuid:" + GUID() + "\r\n";
            // A blank line ends the headers; the receiver stops header parsing at the first empty
            // line.
            param += "\r\n";
            param += memo.content + " ";

            // The CTOC count here is the UTF-8 byte count of the whole IMSG block, headers
            // included, because header values and content may contain multi-byte characters.
            string message = "CTOC " + trid++ + " " + memo.friend.id + " N " + System.Text.Encoding.UTF8.GetByteCount(param) + "\r\n";


            SendWithoutLine(socket, message + param);

            return true;
        }

        public void SendReceiveFileCommand(ReceiveFile receiveFile)
        {
            // The ReceiveFile formats the entire command; only the transaction id comes from here.
            SendWithoutLine(socket, receiveFile.GetNEWCommand(trid++));
        }

        public void SendREQCFR(ReceiveFile file)
        {
            StringBuilder buffer = new StringBuilder();
            // The REQC FR line carries the FR address, DP cookie and FR cookie separated by
            // spaces. It is wrapped in CTOC with its UTF-8 byte length, the same framing as
            // SendMemo.
            buffer.Append("REQC FR ");
            buffer.Append(file.GetFRIPInfo() + " ");
            buffer.Append(file.GetDPCookie() + " ");
            buffer.Append(file.GetFRCookie() + "\r\n");

            string request = buffer.ToString();
            buffer = new StringBuilder();
            buffer.Append("CTOC ");
            buffer.Append(trid++ + " ");
            buffer.Append(file.friend.id + " ");
            buffer.Append("N ");
            buffer.Append(System.Text.Encoding.UTF8.GetBytes(request).Length);
            buffer.Append("\r\n");
            buffer.Append(request);

            SendWithoutLine(socket, buffer.ToString());
        }

        public void SendFileTransferCancel(TransferFile file)
        {
            StringBuilder buffer = new StringBuilder();
            // WHSP is sent with transaction id 0, so trid is not advanced. The fields after FILE
            // CANCEL are separated by %09, the percent-encoded tab.
            buffer.Append("WHSP 0 ");
            buffer.Append(file.friend.id + " ");
            buffer.Append("FILE CANCEL%091%09");
            buffer.Append(file.GetSSCookie());
            buffer.Append("\r\n");

            SendWithoutLine(socket, buffer.ToString());
        }

        private string GUID()
        {
            // Produces 32 random lowercase hex digits in the 8-4-4-4-12 grouping, 36 characters
            // with hyphens. No version bits are set.
            StringBuilder buffer = new StringBuilder();

            buffer.Append(GUID(8) + "-");
            buffer.Append(GUID(4) + "-");
            buffer.Append(GUID(4) + "-");
            buffer.Append(GUID(4) + "-");
            buffer.Append(GUID(12));

            return buffer.ToString();
        }

        private Random random = new Random();

        private string GUID(int len)
        {
            StringBuilder buffer = new StringBuilder(len);

            // One Random serves every call, so groups made in quick succession differ.
            for (int i = 0; i < len; i++)
            {
                // The remainder modulo 16 picks one hex digit from 0 to 15.
                int tmp = random.Next() % 16;
                // random.Next() is never negative, so this branch does not change the result. Each
                // digit is in the range 0 to 15.
                if (tmp < 0)
                    tmp *= -1;
                // Values 10 to 15 map to a to f, so 11 yields "b".
                if (tmp < 10)
                    buffer.Append(tmp);
                else if (tmp == 10)
                    buffer.Append("a");
                else if (tmp == 11)
                    buffer.Append("b");
                else if (tmp == 12)
                    buffer.Append("c");
                else if (tmp == 13)
                    buffer.Append("d");
                else if (tmp == 14)
                    buffer.Append("e");
                else if (tmp == 15)
                    buffer.Append("f");
            }

            return buffer.ToString();
        }

        protected override void ProcessReceiveData(string str)
        {
            try
            {
                // A line shorter than four characters has no header and is dropped.
                if (str.Length < 4)
                    return;
                string header = str.Substring(0, 4);
                if (header.StartsWith("PING"))
                {
                    // PING is answered at once with transaction id 0.
                    Send(socket, "PING 0");
                    return;
                }

                String[] tmp;
                Friend friend;
                char oldStatus;
                if (header.StartsWith(ONST))
                {
                    tmp = str.Split(' ');
                    // ONST carries the user's own status as the first character of the third
                    // field.
                    listener.NetworkEvent(ONST, tmp[2][0], null);
                }
                else if (header.StartsWith(NTFY) || header.StartsWith(INFY))
                {
                    // For NTFY and INFY, the third field is a friend id and the fourth a status; a
                    // status starting with F is stored as X. Only NTFY raises an event, and its
                    // flag is true when the friend moves from X to any other status.
                    tmp = str.Split(' ');
                    friend = Friend.GetFriendByID(tmp[2]);
                    if (friend != null)
                    {
                        oldStatus = friend.status;
                        friend.status = (tmp[3][0] == 'F') ? 'X' : tmp[3][0];

                        if (header.StartsWith(NTFY))
                            listener.NetworkEvent(NTFY, friend, oldStatus == 'X' && friend.status != 'X');
                    }
                }
                else if (header.StartsWith("RESS"))
                {
                    tmp = str.Split(' ');
                    // RESS reply fields three to five are stored for the thread blocked in
                    // OfflineResearch or ChatRequest, and the event then releases it.
                    chatRequestObject = new String[] { tmp[2], tmp[3], tmp[4] };
                    syncEvents.invokeSyncProtocolEvent.Set();

                }
                else if (header.StartsWith("PACK")) { }
                else if (header.StartsWith("CTOC"))
                {
                    // The CTOC header names the sending friend in its third field. The payload
                    // type is chosen by searching receivedString, and the payload fields are split
                    // from remainData; both are inherited fields.
                    tmp = str.Split(' ');
                    friend = Friend.GetFriendByID(tmp[2]);
                    if (receivedString.IndexOf("INVT") != -1)
                    {

                        // INVT fields three to five are the address, port and RESS value in the
                        // order SendINVT writes them. ConnectChat is posted to the UI thread
                        // because it may create a ChatForm.
                        tmp = remainData.Split(' ');
                        ((MainForm)listener).BeginInvoke(new EventHandler(delegate(object sender, EventArgs e)
                        {
                            ConnectChat(friend, tmp[2], tmp[3], tmp[4], false);
                        }));
                        MainForm.main.soundHandle.SoundPlayRecvChat();
                    }
                    else if (receivedString.IndexOf("IMSG") != -1)
                    {
                        // Headers are read line by line from receivedData up to the first empty
                        // line. The from header replaces the CTOC sender, and the length header
                        // gives how many UTF-8 bytes of the body form the memo.
                        Memo memo = new Memo();
                        memo.friend = friend;
                        MemoryStream mem = new MemoryStream(receivedData);
                        StreamReader text = new StreamReader(mem, Encoding.UTF8);

                        try
                        {
                            string line = "";
                            while ((line = text.ReadLine()) != null)
                            {
                                if (line.StartsWith("date"))
                                    memo.date = line.Substring(line.IndexOf(":") + 1);
                                else if (line.StartsWith("from"))
                                    memo.friend = Friend.GetFriendByID(line.Substring(line.IndexOf(":") + 1));
                                else if (line.StartsWith("length"))
                                    memo.length = int.Parse(line.Substring(line.IndexOf(":") + 1));
                                else
                                    if (line == "")
                                        break;
                            }
                            // The rest is re-encoded and cut to length bytes. With SendMemo's
                            // framing, "abc " and length:4 keep all four bytes, trailing space
                            // included. A body shorter than length throws, which the outer catch
                            // reports as a PARSE error.
                            String body = text.ReadToEnd();
                            byte[] byteData = System.Text.Encoding.UTF8.GetBytes(body);
                            MainForm.main.soundHandle.SoundPlayRecvMemo();
                            memo.content = System.Text.Encoding.UTF8.GetString(byteData, 0, memo.length);
                            // Newlines become \r\n again, undoing the stripping done in SendMemo.
                            memo.content = memo.content.Replace("\n", "\r\n");
                            listener.NetworkEvent("IMSG", memo, null);
                        }
                        finally
                        {
                            text.Close();
                            mem.Close();
                        }
                    }
                    else if (receivedString.IndexOf("REQC NEW") != -1)
                    {
                        // REQC NEW answers the pending outgoing transfer. Fields three and four
                        // set its address and DP cookie, and the RES command goes back immediately
                        // with the next trid.
                        tmp = remainData.Split(' ');
                        SendFile.CURRENT_FILE.SetIPInfo(tmp[2]);
                        SendFile.CURRENT_FILE.SetDPCookie(tmp[3]);
                        SendWithoutLine(socket, SendFile.CURRENT_FILE.GetRESCommand(trid++));
                    }
                    else if (receivedString.IndexOf("REQC RES") != -1)
                    {
                        // REQC RES configures the pending incoming transfer the same way, then
                        // sends REFR naming the friend. The REFR reply is handled in the REFR
                        // branch below.
                        tmp = remainData.Split(' ');
                        ReceiveFile receiveFile = ReceiveFile.CURRENT_FILE;
                        receiveFile.SetIPInfo(tmp[2]);
                        receiveFile.SetDPCookie(tmp[3]);

                        Send(socket, "REFR " + trid++ + " " + receiveFile.friend.id);
                    }
                    else if (receivedString.IndexOf("REQC FR") != -1)
                    {
                        // Fields are REQC, FR, address, DP cookie and FR cookie, as SendREQCFR
                        // writes them, so field four is skipped before the FR send starts.
                        tmp = remainData.Split(' ');
                        SendFile.CURRENT_FILE.SetFRIPInfo(tmp[2]);
                        SendFile.CURRENT_FILE.SetFRCookie(tmp[4]);
                        SendFile.CURRENT_FILE.StartSendFR();
                    }
                    else if (receivedString.IndexOf("INCK") != -1)
                    {
                        friend.reverseReject = true;
                    }
                    // Each CTOC ends by clearing remainData and the whole queue, so no payload
                    // carries over into the next dispatch.
                    remainData = "";
                    queue.Clear();

                }
                else if (header.StartsWith("INVT"))
                {
                    Send(socket, "PING 0");
                }
                else if (header.StartsWith("NNIK"))
                {
                    // Split() with no arguments splits on any whitespace, unlike the other
                    // branches. Fields three and four go to the listener.
                    tmp = str.Split();
                    listener.NetworkEvent("NNIK", tmp[2], tmp[3]);
                }
                else if (header.StartsWith("KILL"))
                {
                    ((MainForm)listener).BeginInvoke(new EventHandler(delegate(object sender, EventArgs e)
                    {
                        // Kill is posted to the UI thread rather than run on this worker thread.
                        MainForm.main.Kill();
                    }));
                }
                else if (header.StartsWith("PNAK")) { }
                else if (header.StartsWith("REFR"))
                {
                    tmp = str.Split(' ');
                    // Fields three and four are joined as host:port for the incoming file's FR
                    // address, and the fifth is its FR cookie. Receiving starts once both are set.
                    ReceiveFile.CURRENT_FILE.SetFRIPInfo(tmp[2] + ":" + tmp[3]);
                    ReceiveFile.CURRENT_FILE.SetFRCookie(tmp[4]);
                    ReceiveFile.CURRENT_FILE.StartReceiveFR();

                }
            }
            catch (Exception e)
            {
                // Any parse failure, such as a missing field, is reported with true as the extra
                // argument, and the dispatcher carries on with the next line.
                listener.NetworkEvent(ERROR, "PARSE\n" + e.Message, true);
            }
        }

        public void ChangeUserNick()
        {
            // The nickname is converted by GetProtocolString before it goes on the wire.
            string nick = MainForm.main.GetProtocolString(User.LoginUser.nick);
            Send(socket, "CNIK " + trid++ + " " + nick);
        }
        public void SendONST(char chNewStatus)
        {
            Send(socket, "ONST " + trid++ + " " + chNewStatus + " 0");
        }

        private bool ProcessPVER(Socket client)
        {
            try
            {
                // A reply with another header gives false. Any exception is replaced by one whose
                // message is just the command name, and Login reports that message.
                Send(client, "PVER " + trid++ + " " + VER + " 3.0");
                String str = ReceiveTotal(client);
                if (str.StartsWith(PVER))
                {
                    listener.NetworkEvent(PVER, null, null);
                    return true;
                }
            }
            catch { throw new Exception(PVER); }
            return false;
        }

        private bool ProcessAUTH(Socket client)
        {
            try
            {
                // Same pattern as ProcessPVER: a wrong header gives false, and an exception
                // becomes one named after the command.
                Send(client, "AUTH " + trid++ + " DES");
                string str = ReceiveTotal(client);
                if (str.StartsWith(AUTH))
                {
                    listener.NetworkEvent(AUTH, null, null);
                    return true;
                }
            }
            catch { throw new Exception(AUTH); }
            return false;
        }

        private Socket ProcessREQS(Socket client, string id)
        {
            try
            {
                Send(client, "REQS " + trid++ + " DES " + id);
                string str = ReceiveTotal(client);
                // The fourth and fifth reply fields give the session server IP and port. Unlike
                // PVER and AUTH, the rethrown message keeps the original cause.
                if (!str.StartsWith(REQS))
                    return null;
                string[] tmp = str.Split(' ');
                string ip = tmp[3];
                int port = int.Parse(tmp[4]);
                IPEndPoint ip2 = new IPEndPoint(IPAddress.Parse(ip), port);
                Socket newClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                newClient.Connect(ip2);
                if (!newClient.Connected)
                    return null;
                listener.NetworkEvent(REQS, null, null);
                return newClient;
            }
            catch (Exception e) { throw new Exception("REQS\n" + e.Message); }
        }

        private void ProcessLSIN(string id, string pw, bool isOffline)
        {
            try
            {
                // The hash input is the lower-cased password followed by the part before the @ for
                // ids in the domain checked here, or by the whole id otherwise. An id without @
                // makes tmp[1] throw, which ends in the generic failure below.
                String[] tmp = id.Split('@');
                String encPW = "";
                if (tmp[1] == "nate.com")
                    encPW = pw + tmp[0];
                else
                    encPW = pw + id;
                // The MD5HashCrypt result is lower-cased and sent together with VER. The whole
                // LSIN reply is split into fields and handed to the User constructor.
                String str = MD5HashCrypt(encPW).ToLower();
                Send(socket, "LSIN " + trid++ + " " + id + " " + str + " MD5 " + VER + " UTF8");
                str = ReceiveTotal(socket);
                tmp = str.Split(' ');
                User user = new User(tmp, isOffline);
                listener.NetworkEvent(LSIN, user, null);
            }
            catch
            {
                throw new Exception("로그인 실패");
            }
        }

        private void ProcessCONF()
        {
            try
            {
                Send(socket, "CONF " + trid++ + " 276 0");
                string str = ReceiveLine(socket);

                // The CONF reply line ends with a byte count. Exactly that many bytes are read,
                // and the result is not used, so the next read starts at the following reply.
                int len = int.Parse(str.Substring(str.LastIndexOf(' ')).Trim());
                ReceiveDataCount(socket, len);

                listener.NetworkEvent(CONF, null, null);
            }
            catch
            {
                throw new Exception(CONF);
            }
        }

        private void ProcessLIST()
        {
            try
            {
                Friend.FriendList.Clear();

                Send(socket, "LIST " + trid++);

                string str = "";
                while (true)
                {
                    str = ReceiveLine(socket);
                    String[] tmp = str.Split(' ');
                    // Reading stops on a line with exactly four fields, or when the third field
                    // equals the fourth minus one, marking the last entry. For example, fields 2
                    // and 3 end a list of three.
                    if (tmp.Length == 4)
                        break;
                    new Friend(tmp);
                    if (int.Parse(tmp[2]) == int.Parse(tmp[3]) - 1)
                        break;
                }
                // Only lines already buffered are drained. INFY lines update a friend's status,
                // with F stored as X, and the first other line is queued for Login to dispatch,
                // which ends the drain.
                while (socket.Available != 0)
                {
                    str = ReceiveLine(socket);
                    if (str.StartsWith(INFY))
                    {
                        String[] tmp = str.Split(' ');
                        Friend friend = Friend.GetFriendByID(tmp[2]);
                        if (friend != null)
                        {
                            friend.status = (tmp[3][0] == 'F') ? 'X' : tmp[3][0];
                        }
                    }
                    else
                    {
                        lock (queue)
                            queue.Enqueue(str);
                        break;
                    }
                }
                listener.NetworkEvent(LIST, Friend.FriendList, null);
            }
            catch
            {
                throw new Exception(LIST);
            }
        }

        private void ProcessGLST()
        {
            try
            {
                Group.GroupList.Clear();

                Send(socket, "GLST " + trid++);

                string str = "";
                while (true)
                {
                    // Lines that arrive before the GLST reply header are queued for Login to
                    // dispatch later.
                    str = ReceiveLine(socket);
                    if (str.StartsWith(GLST))
                        break;
                    lock (queue)
                        queue.Enqueue(str);
                }
                while (true)
                {
                    str = ReceiveLine(socket);
                    String[] tmp = str.Split(' ');

                    // An entry whose fifth field is Y creates a group; any other entry adds the
                    // friend in field seven to the group in field six. The same index and total
                    // test as LIST ends the loop.
                    if (tmp[4] == "Y")
                        new Group(tmp);
                    else
                        Group.AddFriend(tmp[6].Trim(), tmp[5]);
                    if (int.Parse(tmp[2]) == int.Parse(tmp[3]) - 1)
                        break;
                }
                listener.NetworkEvent(GLST, null, null);
            }
            catch
            {
                throw new Exception(GLST);
            }
            finally
            {
                // Group.Sort runs in finally, so groups are sorted even when reading fails
                // partway.
                Group.Sort();
            }
        }

        private void ProcessINFY()
        {
            // Only sends the request; a reply is left for the INFY branch of ProcessReceiveData.
            Send(socket, "INFY " + trid++);
        }

        private void ProcessONST(bool bShadowLogin)
        {
            try
            {
                // A shadow login requests status X, otherwise O. The one reply line is read and
                // ignored, since the threads are not yet running.
                char chNewStatus = bShadowLogin ? 'X' : 'O';
                Send(socket, "ONST " + trid++ + " "+ chNewStatus+" 0");
                ReceiveLine(socket);
                listener.NetworkEvent(ONST, null, null);
            }
            catch
            {
                throw new Exception(ONST);
            }
        }
    }
}
