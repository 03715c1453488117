using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using MateOn.Entity;
using ServerStandIn;
using Xunit;

namespace MateOn.Tests
{
    /// <summary>Alice is the client, logged in; bob is online, written as plain lines.</summary>
    public class ChatTests : IDisposable
    {
        Harness h = new Harness(true);
        RawUser bob;
        Friend friend;

        public ChatTests()
        {
            bob = new RawUser("bob@nate.com", "bob123", 'O');
            Assert.True(h.Login("alice", "alice123", 0));
            friend = Friend.GetFriendByID("bob@nate.com");
        }

        public void Dispose()
        {
            bob.Dispose();
            h.Dispose();
        }

        /// <summary>Alice asks bob to chat from the menu, and bob enters.</summary>
        RawChat StartChat()
        {
            h.Tree.SelectedNode = friend.node;
            Harness.Click(h.form, "chatMenu");
            string invite = bob.WaitFor("CTOC 0 alice@nate.com");
            Assert.Contains("\nINVT alice@nate.com 127.0.0.1 " + h.server.ChatPort + " ", invite);
            return RawChat.Enter(invite, "bob@nate.com", "bob", "이두리");
        }

        static TextBox ChatText(Friend friend) { return Harness.Get<TextBox>(friend.chatForm, "chatTextBox"); }

        static bool Shows(Friend friend, string line)
        {
            // The text must be followed by "\r\n", so a line counts only once it is complete; this
            // is false while no chat form exists, and gives up after 3000 ms.
            return Harness.Pump(() => friend.chatForm != null && ChatText(friend).Text.Contains(line + "\r\n"), 3000);
        }

        static void Type(Friend friend, string text)
        {
            // Nothing is clicked: the trailing Environment.NewLine is what makes the client send,
            // as Enter would.
            Harness.Get<TextBox>(friend.chatForm, "sendTextBox").Text = text + Environment.NewLine;
        }

        [Fact]
        public void ChatStartsFromTheMenuOrAnInvitationAndIsNotRequestedTwice()
        {
            using (RawChat chat = StartChat())
            {
                Assert.True(friend.chatForm.Visible);
                Assert.True(Shows(friend, "** 이두리님이 들어오셨습니다."));
                // A second menu click while the chat is open must not invite again; WaitFor giving
                // null means no CTOC reached bob.
                Harness.Click(h.form, "chatMenu");
                Assert.Null(bob.WaitFor("CTOC"));
                friend.chatForm.Close();
            }

            bob.Send("RESS 9");
            string[] room = bob.WaitFor("RESS").Split(' ');
            using (RawChat chat = new RawChat(int.Parse(room[3])))
            {
                chat.Send("ENTR 1 bob@nate.com bob 이두리 " + room[4] + " UTF8 P");
                bob.SendCTOC("alice@nate.com", "INVT bob@nate.com 127.0.0.1 " + room[3] + " " + room[4]);
                // Alice's client answers the invitation by joining with her ID and her nickname,
                // whose space is encoded as %20.
                Assert.Equal("JOIN 0 alice@nate.com 하나의%20하루 김하나", chat.WaitFor("JOIN"));
                Assert.True(Shows(friend, "** 이두리님이 들어오셨습니다."));
            }
        }

        [Fact]
        public void ChatIsRefusedForOfflineFriendsGroupsAndTheHiddenStatus()
        {
            // Three refusals are collected in order: an offline friend, then the first tree node
            // (a group), then any chat while alice's own status is 'X'.
            h.Tree.SelectedNode = Friend.GetFriendByID("carol@lycos.co.kr").node;
            Harness.Click(h.form, "chatMenu");
            h.Tree.SelectedNode = h.Tree.Nodes[0];
            Harness.Click(h.form, "chatMenu");
            Harness.Click(h.form, "statusXmenu");
            Assert.True(Harness.Pump(() => User.LoginUser.status == 'X', 3000));
            Harness.Click(h.form, "chatMenu");
            Assert.Equal(new[] { "온라인 사용자에게 신청하세요", "온라인 사용자에게 신청하세요", "현재 오프라인 표시로 로그인중입니다." }, Harness.Messages);
        }

        [Fact]
        public void LinesGoBothWaysIntactAndTheChatIsListedAndMarked()
        {
            using (RawChat chat = StartChat())
            {
                // The line is echoed with "> " and sent encoded: each space becomes %20 and the %
                // becomes %25, giving a%20b%20100%25.
                Type(friend, "a b 100%");
                Assert.True(Shows(friend, "> a b 100%"));
                Assert.Equal("MESG 2 alice@nate.com MSG a%20b%20100%25", chat.WaitFor("MESG"));

                Assert.Equal("이두리", h.form.selectChatMenu.MenuItems[0].Text);
                // The friend's menu entry is unchecked until a line comes from bob; the incoming
                // "안녕%20%25" is decoded to "안녕 %" and shown with "< ".
                Assert.False(friend.menu.Checked);
                chat.Send("MESG 2 MSG 안녕%20%25");
                Assert.True(Shows(friend, "< 안녕 %"));
                Assert.True(Harness.Pump(() => friend.menu.Checked, 2000));
            }
        }

        [Fact]
        public void TheChatBoxEndsAboveTheInputRowOnceTheWindowIsActivated()
        {
            using (RawChat chat = StartChat())
            {
                Form form = friend.chatForm;
                // OnActivated is called through reflection because the test never really activates
                // the window, and the layout is checked only after activation.
                typeof(Form).GetMethod("OnActivated", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { EventArgs.Empty });
                TextBox box = ChatText(friend);
                Panel input = Harness.Get<Panel>(form, "panel4");
                // The text box and the panel have different parents, so both bottoms are converted
                // to the form's client coordinates before they are compared.
                int boxBottom = form.PointToClient(box.Parent.PointToScreen(new System.Drawing.Point(0, box.Bottom))).Y;
                Assert.True(boxBottom <= form.PointToClient(input.Parent.PointToScreen(input.Location)).Y);
            }
        }

        [Fact]
        public void ChatCommandsHelpListClearAndSave()
        {
            using (RawChat chat = StartChat())
            {
                Type(friend, "/?");
                Assert.True(Shows(friend, "/y or /ㅛ : 파일 받기 수락"));
                Type(friend, "/w");
                Assert.True(Shows(friend, "** 이두리 이두리 bob@nate.com"));
                Assert.True(Shows(friend, "** 총 1 명"));
                // /? and /w are answered locally; null here shows neither reached the room.
                Assert.Null(chat.WaitFor("MESG"));

                string dir = Path.Combine(Harness.Dir, "chat");
                // The folder is emptied first so that the only file in it afterwards is the one /s
                // wrote, which makes GetFiles(dir)[0] that log.
                if (Directory.Exists(dir))
                    Directory.Delete(dir, true);
                Type(friend, "/s");
                string saved = Directory.GetFiles(dir)[0];
                Assert.StartsWith("이두리_", Path.GetFileName(saved));
                Assert.Contains("** 총 1 명", File.ReadAllText(saved));
                Assert.EndsWith("에 저장하였습니다.", Harness.Messages[0]);

                Type(friend, "/c");
                Assert.Equal("", ChatText(friend).Text);
            }
        }

        [Fact]
        public void ALineSplitBetweenReadsArrivesWholeAndAClosedRoomEndsTheThread()
        {
            // Bob invites alice to a room of the test's own, which writes as it likes.
            TcpListener room = new TcpListener(IPAddress.Loopback, 0);
            room.Start();
            bob.SendCTOC("alice@nate.com", "INVT bob@nate.com 127.0.0.1 " + ((IPEndPoint)room.LocalEndpoint).Port + " 1");
            Assert.True(Harness.Pump(() => room.Pending(), 3000));
            Conn chat = new Conn(room.AcceptSocket());
            // The client speaks first, with ENTR, before the room sends JOIN.
            Assert.StartsWith("ENTR 1 alice@nate.com", chat.ReadLine());
            chat.Send("JOIN 0 bob@nate.com bob 이두리\r\n");
            Assert.True(Shows(friend, "** 이두리님이 들어오셨습니다."));

            // The split falls inside a character.
            byte[] line = Encoding.UTF8.GetBytes("MESG 0 bob@nate.com MSG 안녕\r\n");
            chat.Send(line.Take(25).ToArray());
            Harness.Wait(300);
            chat.Send(line.Skip(25).ToArray());
            Assert.True(Shows(friend, "< 안녕"));

            // The thread is fetched before the room closes; it must end on its own once the socket
            // is gone.
            System.Threading.Thread receive = Harness.Get<System.Threading.Thread>(friend.chatForm.network, "receiveThread");
            chat.Close();
            room.Stop();
            Assert.True(Harness.Pump(() => !receive.IsAlive, 3000));
        }

        [Fact]
        public void AFriendWhoLeftIsInvitedAgainByTheNextLine()
        {
            // Bob enters and leaves at once, so the room is left with alice alone.
            StartChat().Dispose();
            Assert.True(Shows(friend, "** 이두리님이 나가셨습니다."));

            // Typing into a room bob has left makes the client invite him again, and the waiting
            // line is delivered once he re-enters.
            Type(friend, "still there?");
            using (RawChat chat = RawChat.Enter(bob.WaitFor("CTOC 0 alice@nate.com"), "bob@nate.com", "bob", "이두리"))
                Assert.Equal("MESG 2 alice@nate.com MSG still%20there?", chat.WaitFor("MESG"));
        }
    }
}
