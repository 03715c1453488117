/*
 * Test support: Harness owns one MainForm and, when asked, a Server for one test. It writes the
 * property.txt that MainForm reads when constructed, and it runs a WinForms timer that clicks away
 * message boxes and records their texts in the static Messages list. Pump and Wait run
 * Application.DoEvents on the test thread until a condition holds or time runs out, which is how
 * replies from other threads reach the form. RawLines and its subclasses open plain TCP
 * connections to the server, read lines on a background thread into a locked list, and let tests
 * wait for and remove the first line with a given prefix. Messages and the timer are static, so
 * tests must not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MateOn.Entity;
using ServerStandIn;

namespace MateOn.Tests
{
    /// <summary>
    /// One client as Program builds it (MainForm, shown, on this thread) against the server stand-in.
    /// Message boxes are closed as they open and their texts kept in Messages.
    /// </summary>
    public class Harness : IDisposable
    {
        /// <summary>
        /// This is the folder of the MainForm assembly, where property.txt and accounts.txt are
        /// read and written.
        /// </summary>
        public static readonly string Dir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
        /// <summary>
        /// This list is shared by all tests and cleared at the start of each Harness.
        /// </summary>
        public static List<string> Messages = new List<string>();
        /// <summary>
        /// The first Harness creates this timer once and it is never stopped. Its ticks run only
        /// while the test thread dispatches messages, that is, inside Pump or Wait.
        /// </summary>
        private static System.Windows.Forms.Timer closer;

        public Server server;
        public MainForm form;

        public Harness(bool startServer)
        {
            Messages.Clear();
            if (startServer)
            {
                server = new Server(Path.Combine(Dir, "accounts.txt"));
                server.Start();
                // As the start command's http_proxy does: the web pages go to the stand-in.
                System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("127.0.0.1", server.WebPort);
            }
            if (closer == null)
            {
                closer = new System.Windows.Forms.Timer();
                closer.Interval = 100;
                closer.Tick += delegate
                {
                    // The collection is copied first, because clicking a button closes its form
                    // and changes OpenForms during the loop.
                    foreach (Form f in new List<Form>(Application.OpenForms.Cast()))
                    {
                        // A form counts as a message box only if its runtime type declares a
                        // private msgbox_text field.
                        FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null && f.Visible)
                        {
                            // The first button: OK, or Yes where the box asks.
                            Messages.Add((string)text.GetValue(f));
                            Get<Button[]>(f, "buttons")[0].PerformClick();
                        }
                    }
                };
                closer.Start();
            }
        }

        public static void WriteProperty(string id1, string pw, int grouping)
        {
            // ID2 is the second domain only for the id carol; every other id gets the default
            // domain. UseDefaultConnect is written as false, so the network probe stays off unless
            // a test ticks it.
            File.WriteAllText(Path.Combine(Dir, "property.txt"),
                "DefaultConnectURL : http://updates.example/MateOn.dummy\r\nUseDefaultConnect : false\r\nID1 : " + id1 + "\r\nID2 : " + (id1 == "carol" ? "lycos.co.kr" : "nate.com")
                + "\r\nPW : " + pw + "\r\nHowToFriendNameShow : 0\r\nHowToGrouping : " + grouping + "\r\nSoundPlay : Off\r\nFontSize : 10\r\nLoginIP : 127.0.0.1\r\n");
        }

        /// <summary>Starts the client with the login fields filled from property.txt.</summary>
        public MainForm Start(string id1, string pw, int grouping)
        {
            WriteProperty(id1, pw, grouping);
            form = new MainForm();
            form.Show();
            // This waits up to two seconds for the window handle, and the result isn't checked.
            Pump(() => form.IsHandleCreated, 2000);
            return form;
        }

        public bool Login(string id1, string pw, int grouping)
        {
            Start(id1, pw, grouping);
            form.Login();
            // This returns true only when both a login user exists and the tree has at least one
            // root, so callers can inspect the tree straight away.
            return Pump(() => User.LoginUser != null && Tree.Nodes.Count > 0, 5000);
        }

        public TreeView Tree { get { return Get<TreeView>(form, "friendListView"); } }

        /// <summary>
        /// Polls done about every 20 ms while dispatching window messages; ms 3000 gives roughly
        /// 150 rounds. After the deadline it pumps once more and returns done's final value, so a
        /// condition met on that last pass still counts.
        /// </summary>
        public static bool Pump(Func<bool> done, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Application.DoEvents();
            return done();
        }

        /// <summary>
        /// Since the condition is never true, this always pumps for the full time.
        /// </summary>
        public static void Wait(int ms) { Pump(() => false, ms); }

        public static T Get<T>(object o, string name)
        {
            // Looks a field up by name on the runtime type. Private fields are found only where
            // that type itself declares them, and a missing field makes GetValue fail on null.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static void Click(object o, string menu) { Get<MenuItem>(o, menu).PerformClick(); }

        /// <summary>
        /// Matches by prefix, checking each root before its children, and the first match wins. A
        /// group header such as one with counts can therefore be found by its text, but only two
        /// levels are searched.
        /// </summary>
        public static TreeNode Node(TreeView tree, string text)
        {
            foreach (TreeNode root in tree.Nodes)
            {
                if (root.Text.StartsWith(text))
                    return root;
                foreach (TreeNode n in root.Nodes)
                    if (n.Text.StartsWith(text))
                        return n;
            }
            return null;
        }

        public void Dispose()
        {
            // The form is logged out and disposed before the server stops. The final 200 ms pump
            // lets queued events run before the next test.
            if (form != null && !form.IsDisposed)
            {
                form.Logout();
                form.Dispose();
            }
            if (server != null)
                server.Stop();
            Wait(200);
        }
    }

    static class FormCollectionExtension
    {
        /// <summary>
        /// Exposes the non-generic FormCollection as IEnumerable&lt;Form&gt;, so the timer can copy
        /// it into a List.
        /// </summary>
        public static IEnumerable<Form> Cast(this FormCollection forms)
        {
            foreach (Form f in forms)
                yield return f;
        }
    }

    /// <summary>
    /// A connection of another user's, written as plain protocol lines; what arrives is kept
    /// (a CTOC line with its body) until a test waits for it.
    /// </summary>
    public class RawLines : IDisposable
    {
        protected Conn conn;
        /// <summary>
        /// Filled by the reader thread and searched by WaitFor, so both sides take its lock.
        /// </summary>
        private List<string> received = new List<string>();

        protected RawLines(int port)
        {
            conn = Connect(port);
            Thread reader = new Thread(Read);
            // As a background thread, the reader doesn't keep the test process alive after a
            // connection is left open.
            reader.IsBackground = true;
            reader.Start();
        }

        protected static Conn Connect(int port)
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            s.Connect("127.0.0.1", port);
            return new Conn(s);
        }

        private void Read()
        {
            try
            {
                string line;
                while ((line = conn.ReadLine()) != null)
                {
                    // The fifth field of a CTOC line is the body's byte count. Those exact bytes
                    // are read and appended after a LF, so header and body are stored as one
                    // entry; "CTOC 0 id N 12" reads 12 more bytes.
                    if (line.StartsWith("CTOC"))
                        line += "\n" + Encoding.UTF8.GetString(conn.ReadBytes(int.Parse(line.Split(' ')[4])));
                    lock (received)
                        received.Add(line);
                }
            }
            catch { }
        }

        public void Send(string line) { conn.Send(line + "\r\n"); }

        /// <summary>The first line received (pumping the client meanwhile) that starts with prefix.</summary>
        public string WaitFor(string prefix)
        {
            string found = null;
            Harness.Pump(delegate
            {
                lock (received)
                    found = received.Find(l => l.StartsWith(prefix));
                return found != null;
            }, 5000);
            // Removing the match lets a second WaitFor with the same prefix get the next such
            // line. If nothing arrives within five seconds, null is returned.
            if (found != null)
                lock (received)
                    received.Remove(found);
            return found;
        }

        public void Dispose() { conn.Close(); }
    }

    /// <summary>Another user logged in on the session server.</summary>
    public class RawUser : RawLines
    {
        /// <summary>
        /// The transaction number starts at 1 and is increased by each command this user sends.
        /// </summary>
        private int trid = 1;

        public RawUser(string id, string password, char status)
            : base(SessionPort(id))
        {
            // The login commands are sent without waiting for their replies. Only the echo of ONST
            // is awaited, which marks the session as ready.
            Send("LSIN " + trid++ + " " + id + " " + Server.Hash(id, password) + " MD5 3.871 UTF8");
            Send("CONF " + trid++ + " 276 0");
            Send("LIST " + trid++);
            Send("GLST " + trid++);
            Send("ONST " + trid++ + " " + status + " 0");
            WaitFor("ONST");
        }

        private static int SessionPort(string id)
        {
            Conn login = Connect(Server.LOGIN_PORT);
            // Three commands go to the login port. The first two reply lines are skipped, and
            // field 4 of the third is the session port to connect to.
            login.Send("PVER 1 3.871 3.0\r\nAUTH 2 DES\r\nREQS 3 DES " + id + "\r\n");
            login.ReadLine();
            login.ReadLine();
            string[] reqs = login.ReadLine().Split(' ');
            login.Close();
            return int.Parse(reqs[4]);
        }

        /// <summary>Sends a CTOC envelope with this body, as the client does.</summary>
        public void SendCTOC(string to, string body)
        {
            // The header carries N and the body's UTF-8 byte count, and the body follows the CRLF
            // with no terminator of its own.
            conn.Send("CTOC " + trid++ + " " + to + " N " + Encoding.UTF8.GetByteCount(body) + "\r\n" + body);
        }
    }

    /// <summary>Another user's chat connection.</summary>
    public class RawChat : RawLines
    {
        public RawChat(int port) : base(port) { }

        /// <summary>Enters the room of an INVT body ("INVT id ip port key") as this user.</summary>
        public static RawChat Enter(string invite, string id, string nick, string name)
        {
            // After splitting from INVT, f[3] is the port and f[4] the key, as in the summary's
            // layout.
            string[] f = invite.Substring(invite.IndexOf("INVT")).Split(' ');
            RawChat chat = new RawChat(int.Parse(f[3]));
            chat.Send("ENTR 1 " + id + " " + nick + " " + name + " " + f[4] + " UTF8 P");
            chat.WaitFor("ENTR");
            return chat;
        }
    }
}
