// Stand-in for the messenger service, which cannot be had here: the login server, the session
// server, the chat server and the file relay, written from what the MateOn client sends and reads.
// Accounts, groups and friends come from its data file; every reply is computed from the request
// and its state. All addresses it hands out are 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ServerStandIn
{
    public class Account
    {
        public string id, password, uid, name, nick, phone, email, birthday, cyNum;
        public bool lunar;
        public int smsLeft;
        public List<string[]> groups = new List<string[]>();   // gid, name
        public List<string[]> friends = new List<string[]>();  // gid, friend id, blocked
    }

    /// <summary>
    /// A connection read line by line, or by byte count for a CTOC body.
    /// </summary>
    public class Conn
    {
        public Socket socket;
        private byte[] buffer = new byte[8192];
        private int start, end;
        private object sendLock = new object();

        public Conn(Socket socket) { this.socket = socket; }

        private bool Fill()
        {
            if (start == end)
                start = end = 0;
            if (end == buffer.Length)
                Array.Resize(ref buffer, buffer.Length * 2);
            int n = socket.Receive(buffer, end, buffer.Length - end, SocketFlags.None);
            end += n;
            return n > 0;
        }

        /// <summary>The next line without its CRLF, or null when the peer has closed.</summary>
        public string ReadLine()
        {
            while (true)
            {
                int i = Array.IndexOf(buffer, (byte)'\n', start, end - start);
                if (i != -1)
                {
                    string line = Encoding.UTF8.GetString(buffer, start, i - start).TrimEnd('\r');
                    start = i + 1;
                    return line;
                }
                if (!Fill())
                    return null;
            }
        }

        public byte[] ReadBytes(int count)
        {
            while (end - start < count)
                if (!Fill())
                    return null;
            byte[] data = new byte[count];
            Array.Copy(buffer, start, data, 0, count);
            start += count;
            return data;
        }

        /// <summary>Whatever was read past the last line, handed on by the relay.</summary>
        public byte[] TakeBuffered() { return ReadBytes(end - start); }

        public void Send(string text) { Send(Encoding.UTF8.GetBytes(text)); }

        /// <summary>
        /// One write per message. The client reads a CTOC body from the same read as its header and
        /// takes nothing after it, so a short pause keeps the next message out of that read.
        /// </summary>
        public void Send(byte[] data)
        {
            lock (sendLock)
            {
                try { socket.Send(data); }
                catch { }
                if (data.Length > 4 && Encoding.ASCII.GetString(data, 0, 4) == "CTOC")
                    Thread.Sleep(150);
            }
        }

        public void Close()
        {
            try { socket.Shutdown(SocketShutdown.Both); } catch { }
            socket.Close();
        }
    }

    public class Session
    {
        public Conn conn;
        public Account account;
        public char status = 'F';
        public bool ready;   // after the ONST reply of the login: the client reads its own thread's lines
        public List<byte[]> pending = new List<byte[]>();
    }

    public class ChatMember
    {
        public Conn conn;
        public string id, nick, name;
    }

    public partial class Server
    {
        public const int LOGIN_PORT = 5004;
        public int SessionPort, ChatPort, RelayPort;

        private Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private Dictionary<string, Session> online = new Dictionary<string, Session>();
        private Dictionary<string, List<ChatMember>> rooms = new Dictionary<string, List<ChatMember>>();
        private Dictionary<string, List<byte[]>> keptNotes = new Dictionary<string, List<byte[]>>();
        private Dictionary<string, Conn> relayWaiting = new Dictionary<string, Conn>();
        private Dictionary<string, string> tickets = new Dictionary<string, string>();
        private List<TcpListener> listeners = new List<TcpListener>();
        private List<Conn> conns = new List<Conn>();
        private Random random = new Random();
        private object state = new object();

        public static void Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.txt");
            Server server = new Server(dataFile);
            server.WebPort = args.Length > 1 ? int.Parse(args[1]) : 8080;
            server.Start();
            Console.WriteLine("login 127.0.0.1:" + LOGIN_PORT + ", web proxy 127.0.0.1:" + server.WebPort);
            Thread.Sleep(Timeout.Infinite);
        }

        public Server(string dataFile)
        {
            foreach (string line in File.ReadAllLines(dataFile, Encoding.UTF8))
            {
                if (line.Trim() == "" || line.StartsWith("#"))
                    continue;
                string[] f = line.Split('|');
                if (f[0] == "A")
                {
                    Account a = new Account();
                    a.id = f[1]; a.password = f[2]; a.uid = f[3]; a.name = f[4]; a.nick = f[5];
                    a.phone = f[6]; a.email = f[7]; a.birthday = f[8]; a.cyNum = f[9];
                    a.lunar = f[10] == "1"; a.smsLeft = int.Parse(f[11]);
                    accounts[a.id] = a;
                }
                else if (f[0] == "G")
                    accounts[f[1]].groups.Add(new string[] { f[2], f[3] });
                else if (f[0] == "F")
                    accounts[f[1]].friends.Add(new string[] { f[2], f[3], f[4] });
            }
        }

        public void Start()
        {
            Listen(LOGIN_PORT, ServeLogin);
            SessionPort = Listen(0, ServeSession);
            ChatPort = Listen(0, ServeChat);
            RelayPort = Listen(0, ServeRelay);
            WebPort = Listen(WebPort, ServeWeb);
        }

        public void Stop()
        {
            lock (state)
            {
                foreach (TcpListener l in listeners)
                    l.Stop();
                foreach (Conn c in conns)
                    c.Close();
            }
        }

        private int Listen(int port, Action<Conn> serve)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            listeners.Add(listener);
            Thread accept = new Thread(delegate()
            {
                try
                {
                    while (true)
                    {
                        Conn conn = new Conn(listener.AcceptSocket());
                        lock (state)
                            conns.Add(conn);
                        Thread t = new Thread(delegate()
                        {
                            try { serve(conn); }
                            catch { }
                        });
                        t.IsBackground = true;
                        t.Start();
                    }
                }
                catch { }
            });
            accept.IsBackground = true;
            accept.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private string NewKey()
        {
            lock (random)
                return random.Next(100000000, 999999999).ToString();
        }

        private static string Escape(string s)
        {
            return s == "" ? "%00" : s.Replace("%", "%25").Replace(" ", "%20");
        }

        private static string Field(string s) { return s == "" ? "%00" : s; }

        public static string Hash(string id, string password)
        {
            string[] parts = id.Split('@');
            string text = password.ToLower() + (parts[1] == "nate.com" ? parts[0] : id);
            byte[] hash = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(text));
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        // ---- login server ----

        private void ServeLogin(Conn c)
        {
            string line;
            while ((line = c.ReadLine()) != null)
            {
                string[] f = line.Split(' ');
                if (f[0] == "PVER")
                    c.Send("PVER " + f[1] + " 3.871 3.0\r\n");
                else if (f[0] == "AUTH")
                    c.Send("AUTH " + f[1] + " DES\r\n");
                else if (f[0] == "REQS")
                    c.Send("REQS " + f[1] + " DES 127.0.0.1 " + SessionPort + "\r\n");
            }
            c.Close();
        }

        // ---- session server ----

        private void Deliver(Session s, byte[] data)
        {
            lock (s)
            {
                if (!s.ready)
                {
                    s.pending.Add(data);
                    return;
                }
            }
            s.conn.Send(data);
        }

        private void Deliver(Session s, string text) { Deliver(s, Encoding.UTF8.GetBytes(text)); }

        /// <summary>Sessions past login whose account lists this account as an unblocked friend.</summary>
        private List<Session> Watchers(Account account)
        {
            List<Session> list = new List<Session>();
            lock (state)
            {
                foreach (Session s in online.Values)
                    foreach (string[] f in s.account.friends)
                        if (f[1] == account.id && f[2] != "1" && s.ready)
                            list.Add(s);
            }
            return list;
        }

        private void Notify(Account account, char status)
        {
            foreach (Session s in Watchers(account))
                Deliver(s, "NTFY 0 " + account.id + " " + (status == 'X' ? 'F' : status) + " 0\r\n");
        }

        private Session Online(string id)
        {
            Session s;
            lock (state)
                return online.TryGetValue(id, out s) ? s : null;
        }

        private void ServeSession(Conn c)
        {
            Session session = new Session();
            session.conn = c;
            try
            {
                string line;
                while ((line = c.ReadLine()) != null)
                    HandleSession(session, line);
            }
            finally
            {
                c.Close();
                bool left = false;
                lock (state)
                {
                    if (session.account != null && Online(session.account.id) == session)
                    {
                        online.Remove(session.account.id);
                        left = true;
                    }
                }
                if (left)
                    Notify(session.account, 'F');
            }
        }

        private void HandleSession(Session s, string line)
        {
            string[] f = line.Split(' ');
            string cmd = f[0];
            string t = f.Length > 1 ? f[1] : "0";
            if (cmd == "LSIN")
            {
                Account a;
                if (!accounts.TryGetValue(f[2], out a) || Hash(a.id, a.password) != f[3])
                {
                    s.conn.Send("301 " + t + "\r\n");
                    return;
                }
                Session old = Online(a.id);
                if (old != null)
                {
                    old.conn.Send("KILL 0\r\n");
                    lock (state)
                        online.Remove(a.id);
                }
                string ticket = NewKey() + NewKey();
                lock (state)
                {
                    s.account = a;
                    online[a.id] = s;
                    tickets[ticket] = a.id;
                }
                s.conn.Send("LSIN " + t + " " + a.uid + " " + a.name + " " + Escape(a.nick) + " " + Field(a.phone) + " "
                    + Field(a.email) + " " + ticket + " " + Field(a.cyNum) + " 0 0 0 N 0 " + a.id + " " + a.id + "\r\n");
            }
            else if (s.account == null)
                return;
            else if (cmd == "CONF")
            {
                string block = "LOGIN=127.0.0.1:" + LOGIN_PORT + "\r\nCHAT=127.0.0.1:" + ChatPort + "\r\nRELAY=127.0.0.1:" + RelayPort + "\r\n";
                s.conn.Send("CONF " + t + " 0 " + Encoding.UTF8.GetByteCount(block) + "\r\n" + block);
            }
            else if (cmd == "LIST")
                s.conn.Send(ListReply(s.account, t));
            else if (cmd == "GLST")
                s.conn.Send(GroupReply(s.account, t));
            else if (cmd == "ONST")
            {
                char status = f[2][0];
                bool first;
                lock (s)
                {
                    first = !s.ready;
                    s.status = status;
                    s.conn.Send("ONST " + t + " " + status + " 0\r\n");
                    s.ready = true;
                }
                foreach (byte[] data in s.pending)
                    s.conn.Send(data);
                s.pending.Clear();
                if (!(first && status == 'X'))
                    Notify(s.account, status);
                List<byte[]> notes;
                lock (state)
                {
                    if (keptNotes.TryGetValue(s.account.id, out notes))
                        keptNotes.Remove(s.account.id);
                }
                if (notes != null)
                    foreach (byte[] note in notes)
                        s.conn.Send(note);
            }
            else if (cmd == "CNIK")
            {
                string nick = f.Length > 2 ? f[2] : "";
                s.account.nick = nick.Replace("%20", " ").Replace("%25", "%");
                s.conn.Send("CNIK " + t + " " + nick + "\r\n");
                foreach (Session w in Watchers(s.account))
                    Deliver(w, "NNIK 0 " + s.account.id + " " + Escape(s.account.nick) + "\r\n");
            }
            else if (cmd == "RESS")
            {
                string key = NewKey();
                lock (state)
                    rooms[key] = new List<ChatMember>();
                s.conn.Send("RESS " + t + " 127.0.0.1 " + ChatPort + " " + key + "\r\n");
            }
            else if (cmd == "CTOC")
            {
                byte[] body = s.conn.ReadBytes(int.Parse(f[4]));
                byte[] header = Encoding.UTF8.GetBytes("CTOC 0 " + s.account.id + " N " + body.Length + "\r\n");
                byte[] message = new byte[header.Length + body.Length];
                header.CopyTo(message, 0);
                body.CopyTo(message, header.Length);
                Session target = Online(f[2]);
                if (target != null)
                    Deliver(target, message);
                else if (Encoding.UTF8.GetString(body).StartsWith("IMSG"))
                {
                    lock (state)
                    {
                        if (!keptNotes.ContainsKey(f[2]))
                            keptNotes[f[2]] = new List<byte[]>();
                        keptNotes[f[2]].Add(message);
                    }
                }
            }
            else if (cmd == "REFR")
                s.conn.Send("REFR " + t + " 127.0.0.1 " + RelayPort + " " + NewKey() + "\r\n");
            else if (cmd == "WHSP")
            {
                // The client reads WHSP only on its chat connection: forward it there.
                ChatMember target = SharedRoomMember(s.account.id, f[2]);
                if (target != null)
                    target.conn.Send("WHSP 0 " + s.account.id + " " + line.Substring(line.IndexOf(" FILE ") + 1) + "\r\n");
            }
        }

        private string ListReply(Account a, string t)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder infy = new StringBuilder();
            int count = a.friends.Count;
            if (count == 0)
                return "LIST " + t + " 0 0\r\n";
            for (int i = 0; i < count; i++)
            {
                string[] f = a.friends[i];
                Account b = accounts[f[1]];
                sb.Append("LIST " + t + " " + i + " " + count + " " + (f[2] == "1" ? "0010" : "0000") + " " + b.id + " " + b.uid + " "
                    + b.name + " " + Escape(b.nick) + " " + Field(b.phone) + " " + Field(b.email) + " " + Field(b.birthday) + " "
                    + Field(b.cyNum) + " " + (b.lunar ? "2" : "1") + " 0\r\n");
                Session on = Online(b.id);
                if (f[2] != "1" && on != null && on.ready && on.status != 'X')
                    infy.Append("INFY 0 " + b.id + " " + on.status + " 0\r\n");
            }
            return sb.ToString() + infy.ToString();
        }

        private string GroupReply(Account a, string t)
        {
            List<string> items = new List<string>();
            foreach (string[] g in a.groups)
                items.Add("Y " + g[0] + " " + g[1].Replace(" ", "%20") + " 0");
            foreach (string[] f in a.friends)
                if (f[2] != "1")
                    items.Add("N " + accounts[f[1]].uid + " " + f[0]);
            StringBuilder sb = new StringBuilder("GLST " + t + " " + items.Count + "\r\n");
            for (int i = 0; i < items.Count; i++)
                sb.Append("GLST " + t + " " + i + " " + items.Count + " " + items[i] + "\r\n");
            return sb.ToString();
        }

        // ---- chat server ----

        private ChatMember SharedRoomMember(string fromId, string toId)
        {
            lock (state)
            {
                foreach (List<ChatMember> room in rooms.Values)
                {
                    ChatMember from = null, to = null;
                    foreach (ChatMember m in room)
                    {
                        if (m.id == fromId) from = m;
                        if (m.id == toId) to = m;
                    }
                    if (from != null && to != null)
                        return to;
                }
            }
            return null;
        }

        private void ServeChat(Conn c)
        {
            ChatMember me = null;
            List<ChatMember> room = null;
            try
            {
                string line;
                while ((line = c.ReadLine()) != null)
                {
                    string[] f = line.Split(' ');
                    if (f[0] == "ENTR" && f.Length > 5)
                    {
                        List<ChatMember> others;
                        lock (state)
                        {
                            if (!rooms.TryGetValue(f[5], out room))
                            {
                                c.Send("270 " + f[1] + "\r\n");
                                continue;
                            }
                            me = new ChatMember();
                            me.conn = c; me.id = f[2]; me.nick = f[3]; me.name = f[4];
                            others = new List<ChatMember>(room);
                            room.Add(me);
                        }
                        StringBuilder sb = new StringBuilder();
                        for (int i = 0; i < others.Count; i++)
                            sb.Append("USER " + f[1] + " " + (i + 1) + " " + others.Count + " " + others[i].id + " " + others[i].nick + " " + others[i].name + "\r\n");
                        sb.Append("ENTR " + f[1] + "\r\n");
                        c.Send(sb.ToString());
                        foreach (ChatMember m in others)
                            m.conn.Send("JOIN 0 " + me.id + " " + me.nick + " " + me.name + "\r\n");
                    }
                    else if (me == null)
                        continue;
                    else if (f[0] == "MESG" && f.Length > 2)
                    {
                        if (f[2] == "MSG")
                            c.Send("MESG " + f[1] + "\r\n");
                        string rest = line.Substring(f[0].Length + f[1].Length + 2);
                        foreach (ChatMember m in Members(room))
                            if (m != me)
                                m.conn.Send("MESG " + f[1] + " " + me.id + " " + rest + "\r\n");
                    }
                    else if (f[0] == "WHSP" && f.Length > 3)
                    {
                        foreach (ChatMember m in Members(room))
                            if (m.id == f[2])
                                m.conn.Send("WHSP " + f[1] + " " + me.id + " " + line.Substring(line.IndexOf(" FILE ") + 1) + "\r\n");
                    }
                }
            }
            finally
            {
                c.Close();
                if (me != null)
                {
                    lock (state)
                        room.Remove(me);
                    foreach (ChatMember m in Members(room))
                        m.conn.Send("QUIT 0 " + me.id + "\r\n");
                    lock (state)
                    {
                        if (room.Count == 0)
                            foreach (KeyValuePair<string, List<ChatMember>> r in rooms)
                                if (r.Value == room)
                                {
                                    rooms.Remove(r.Key);
                                    break;
                                }
                    }
                }
            }
        }

        private List<ChatMember> Members(List<ChatMember> room)
        {
            lock (state)
                return new List<ChatMember>(room);
        }

        // ---- file relay ----

        private void ServeRelay(Conn c)
        {
            string line = c.ReadLine();
            if (line == null)
                return;
            string[] f = line.Trim().Split(' ');
            string cookie = f[f.Length - 1].Trim();
            c.Send("FRIN 0\r\n");
            Conn other = null;
            lock (state)
            {
                if (relayWaiting.TryGetValue(cookie, out other))
                    relayWaiting.Remove(cookie);
                else
                    relayWaiting[cookie] = c;
            }
            if (other == null)
                return;
            other.Send("ATHC 0 100\r\n");
            c.Send("ATHC 0 100\r\n");
            Thread back = new Thread(delegate() { Pump(other, c); });
            back.IsBackground = true;
            back.Start();
            Pump(c, other);
        }

        /// <summary>Copies bytes from one side to the other until either closes, then closes both.</summary>
        private void Pump(Conn from, Conn to)
        {
            try
            {
                byte[] rest = from.TakeBuffered();
                if (rest.Length > 0)
                    to.socket.Send(rest);
                byte[] data = new byte[8192];
                int n;
                while ((n = from.socket.Receive(data)) > 0)
                    to.socket.Send(data, 0, n, SocketFlags.None);
            }
            catch { }
            from.Close();
            to.Close();
        }
    }
}
