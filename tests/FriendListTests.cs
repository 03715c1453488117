/*
 * End-to-end tests run a real MainForm against the local Server through Harness, and RawUser
 * connections act as other logged-in users whose received protocol lines the tests read back. Each
 * test builds its own Harness in a using block, so the server, the form and the collected
 * message-box texts start fresh and are torn down afterwards. Replies arrive on network threads
 * and reach the UI only through the message loop, so most checks pump with Harness.Pump until a
 * condition holds. Order inside a test matters: a RawUser connected before the login receives the
 * login's presence notice, while one connected after it appears as a presence change.
 */
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MateOn.Entity;
using Xunit;

namespace MateOn.Tests
{
    public class FriendListTests
    {
        /// <summary>
        /// Pumps for up to three seconds until a visible form of type T is open. If several match,
        /// the last one in Application.OpenForms is kept, and null is returned when none appears in
        /// time.
        /// </summary>
        static T OpenForm<T>() where T : Form
        {
            T found = null;
            Harness.Pump(delegate
            {
                foreach (Form f in Application.OpenForms)
                    if (f is T && f.Visible)
                        found = (T)f;
                return found != null;
            }, 3000);
            return found;
        }

        [Fact]
        public void LoginShowsOnlineFriendsLeavesBlockedOutAndIsRemembered()
        {
            using (Harness h = new Harness(true))
            using (RawUser bob = new RawUser("bob@nate.com", "bob123", 'O'))
            {
                // Grouping 0 reaches the form through property.txt. A group header reads
                // online/total, as the later drop to 0/1 in the presence test shows.
                Assert.True(h.Login("alice", "alice123", 0));
                Assert.Equal("하나의 하루", Harness.Get<Label>(h.form, "nickLabel").Text);
                Assert.Equal("친구 (1/1)", h.Tree.Nodes[0].Text);
                Assert.Equal(0, Harness.Node(h.Tree, "이두리").ImageIndex);
                Assert.Equal(3, Harness.Node(h.Tree, "박세나").ImageIndex);
                Assert.Equal("기타 (0/0)", h.Tree.Nodes[2].Text);
                // The test name says blocked entries stay out of the tree, so Node finds nothing
                // for this name at any level.
                Assert.Null(Harness.Node(h.Tree, "최네오"));
                // Saving after login writes the id, but the password never appears in plain text,
                // yet reloading restores it, so the file keeps it in another form.
                string saved = File.ReadAllText(Path.Combine(Harness.Dir, "property.txt"));
                Assert.Contains("ID1 : alice", saved);
                Assert.DoesNotContain("alice123", saved);
                // Clearing pw first proves the restored value comes from the file and is not left
                // over in the field.
                h.form.pw = "";
                h.form.property.LoadProperty();
                Assert.Equal("alice123", h.form.pw);
                // This RawUser connected before the login, so the server sends it the new
                // session's presence with status O.
                Assert.Equal("NTFY 0 alice@nate.com O 0", bob.WaitFor("NTFY"));
            }
        }

        [Fact]
        public void WrongPasswordShowsLoginFailedAndStaysOnTheLoginPanel()
        {
            using (Harness h = new Harness(true))
            {
                // Start only fills the login fields from property.txt, and Login is then called
                // directly. The failure is read from the box text that the Harness timer
                // collected, and that text begins with a header line.
                h.Start("alice", "wrong", 0);
                h.form.Login();
                Assert.Contains("LOGIN\n로그인 실패", Harness.Messages);
                Assert.IsType<LoginPanel>(h.form.Controls[0]);
                Assert.Null(User.LoginUser);
            }
        }

        [Fact]
        public void LoginHashTakesTheWholeIdOutsideNateCom()
        {
            using (Harness h = new Harness(true))
            {
                // An id outside the default domain has to be hashed as the whole address. The
                // successful login proves this, and LoginUser.id carries the second domain that
                // WriteProperty chose for this id.
                Assert.True(h.Login("carol", "CAROL123", 0));
                Assert.Equal("carol@lycos.co.kr", User.LoginUser.id);
            }
        }

        [Fact]
        public void HiddenLoginShowsOfflineAndTellsNoFriend()
        {
            using (Harness h = new Harness(true))
            using (RawUser bob = new RawUser("bob@nate.com", "bob123", 'O'))
            {
                h.Start("alice", "alice123", 0);
                // Ticking the panel's offline box before Login starts the session hidden.
                Harness.Get<CheckBox>(h.form.loginPanel, "offlineCheckBox").Checked = true;
                h.form.Login();
                Assert.True(Harness.Pump(() => User.LoginUser != null, 5000));
                Assert.Equal('X', User.LoginUser.status);
                Assert.True(Harness.Get<MenuItem>(h.form, "statusXmenu").Checked);
                // Hidden shows locally as X, but the connected user gets no NTFY at all within
                // WaitFor's five seconds.
                Assert.Null(bob.WaitFor("NTFY"));
            }
        }

        [Fact]
        public void FriendsPresenceMovesTheirNodeInEachGrouping()
        {
            // The same presence sequence is replayed for groupings 0, 1 and 2. Each pass uses a
            // new Harness, so property.txt, the server and the tree start fresh.
            for (int grouping = 0; grouping < 3; grouping++)
            {
                using (Harness h = new Harness(true))
                {
                    Assert.True(h.Login("alice", "alice123", grouping));
                    // Connecting after the login makes the friend come online as a change to an
                    // existing node. This connection is disposed by hand further down, not by a
                    // using block.
                    RawUser bob = new RawUser("bob@nate.com", "bob123", 'O');
                    Friend friend = Friend.GetFriendByID("bob@nate.com");
                    Assert.True(Harness.Pump(() => friend.node.ImageIndex == 0, 3000));
                    // In grouping 2 the first root collects online friends whatever their group;
                    // in the other groupings the node stays under its own group's node.
                    TreeNode online = grouping == 2 ? h.Tree.Nodes[0] : friend.owner.node;
                    Assert.Equal(online, friend.node.Parent);
                    if (grouping != 2)
                        Assert.Equal(grouping == 0 ? "친구 (1/1)" : "친구 (1)", friend.owner.node.Text);
                    else
                        Assert.Equal(new[] { "온라인 (1)", "휴대폰 (0)" }, new[] { h.Tree.Nodes[0].Text, h.Tree.Nodes[1].Text });

                    // Status A keeps the friend online, so only the icon changes and the parent
                    // stays the same.
                    bob.Send("ONST 9 A 0");
                    Assert.True(Harness.Pump(() => friend.node.ImageIndex == 2, 3000));
                    Assert.Equal(online, friend.node.Parent);

                    // Closing the connection takes the friend offline. The result depends on the
                    // grouping: in 0 the group count drops, in 1 the node leaves the tree, and in
                    // 2 it moves under the second root.
                    bob.Dispose();
                    Assert.True(Harness.Pump(() => friend.node.ImageIndex == 3, 3000));
                    if (grouping == 0)
                        Assert.Equal("친구 (0/1)", friend.owner.node.Text);
                    else if (grouping == 1)
                        Assert.Null(friend.node.Parent);
                    else
                    {
                        Assert.Equal(h.Tree.Nodes[1], friend.node.Parent);
                        Assert.Equal(new[] { "온라인 (0)", "휴대폰 (1)" }, new[] { h.Tree.Nodes[0].Text, h.Tree.Nodes[1].Text });
                    }
                }
            }
        }

        [Fact]
        public void OwnStatusIsSetFromTheEchoAndHiddenLooksOffline()
        {
            using (Harness h = new Harness(true))
            using (RawUser bob = new RawUser("bob@nate.com", "bob123", 'O'))
            {
                Assert.True(h.Login("alice", "alice123", 0));
                // This drains the login's NTFY, so the next WaitFor sees only the notice caused by
                // the status click.
                bob.WaitFor("NTFY");
                Harness.Click(h.form, "statusAmenu");
                Assert.Equal("NTFY 0 alice@nate.com A 0", bob.WaitFor("NTFY"));
                // The test name says the menu check follows the server's echo rather than the
                // click itself, so it is pumped for and not asserted at once.
                Assert.True(Harness.Pump(() => Harness.Get<MenuItem>(h.form, "statusAmenu").Checked, 2000));
                Assert.False(Harness.Get<MenuItem>(h.form, "statusOmenu").Checked);

                Harness.Click(h.form, "statusXmenu");
                // Hidden is announced to friends as F, while the client's own status becomes X.
                Assert.Equal("NTFY 0 alice@nate.com F 0", bob.WaitFor("NTFY"));
                Assert.True(Harness.Pump(() => User.LoginUser.status == 'X', 2000));
            }
        }

        [Fact]
        public void NicknameChangesTheLabelAndFriendsSeeIt()
        {
            using (Harness h = new Harness(true))
            using (RawUser bob = new RawUser("bob@nate.com", "bob123", 'O'))
            {
                Assert.True(h.Login("alice", "alice123", 0));
                // This name-show mode is set directly on the form, so the friend node's text can
                // be compared below with the nickname alone.
                h.form.howToFriendNameShow = 1;
                Harness.Click(h.form, "changeNickMenu");
                Harness.Get<ComboBox>(h.form.changeNickForm, "sampleComboBox").SelectedIndex = 2;
                Harness.Click(h.form.changeNickForm, "changeMenu");
                Assert.Equal("[하나] PDA로 접속중", Harness.Get<Label>(h.form, "nickLabel").Text);
                // Spaces in the chosen nickname go out as %20 in the NNIK line.
                Assert.Equal("NNIK 0 alice@nate.com [하나]%20PDA로%20접속중", bob.WaitFor("NNIK"));

                // Incoming %20 and %25 decode to a space and a percent sign, which gives the text
                // the node is pumped for.
                bob.Send("CNIK 9 새%20별명%25");
                TreeNode node = Friend.GetFriendByID("bob@nate.com").node;
                Assert.True(Harness.Pump(() => node.Text == "새 별명%", 3000));

                // A line longer than one read of the client's arrives in two.
                string longNick = new string('별', 2000);
                // Each of the 2000 characters is 3 bytes in UTF-8, so about 6000 bytes arrive on
                // one line. The text has no space or percent sign, so it needs no escaping.
                bob.Send("CNIK 10 " + longNick);
                Assert.True(Harness.Pump(() => node.Text == longNick, 3000));
            }
        }

        [Fact]
        public void ProfileShowsTheSelectedFriendOrAsksForOne()
        {
            using (Harness h = new Harness(true))
            {
                Assert.True(h.Login("alice", "alice123", 0));
                // With a group root selected instead of a friend, the info menu shows a box asking
                // for a user and opens no profile.
                h.Tree.SelectedNode = h.Tree.Nodes[0];
                Harness.Click(h.form, "infoMenu");
                Assert.Contains("사용자를 선택하세요.", Harness.Messages);

                h.Tree.SelectedNode = Harness.Node(h.Tree, "이두리");
                Harness.Click(h.form, "infoMenu");
                string text = Harness.Get<TextBox>(h.form.profileViewForm, "profileTextBox").Text;
                Assert.Contains("ID     : bob@nate.com", text);
                Assert.Contains("생일   : 19810202 (+)", text);
                Assert.Contains("핸드폰 : 01033334444", text);
            }
        }

        [Fact]
        public void NotesAreSentReceivedRepliedAndKeptForOfflineFriends()
        {
            using (Harness h = new Harness(true))
            using (RawUser bob = new RawUser("bob@nate.com", "bob123", 'O'))
            {
                Assert.True(h.Login("alice", "alice123", 0));
                h.Tree.SelectedNode = Harness.Node(h.Tree, "이두리");
                Harness.Click(h.form, "memoMenu");
                MemoSendForm memo = OpenForm<MemoSendForm>();
                // Sending with an empty text box shows a box and sends nothing, which the later
                // first CTOC confirms.
                Harness.Click(memo, "sendMenu");
                Assert.Contains("내용이 없습니다.", Harness.Messages);
                // The CRLF typed here reaches the wire as a bare LF, and the sent body gets a
                // trailing space, as the EndsWith check shows.
                Harness.Get<TextBox>(memo, "sendTextBox").Text = "안녕 bob\r\n둘째 줄";
                Harness.Click(memo, "sendMenu");
                string note = bob.WaitFor("CTOC 0 alice@nate.com");
                Assert.Contains("\nIMSG\r\n", note);
                Assert.EndsWith("\r\n\r\n안녕 bob\n둘째 줄 ", note);

                string body = "안녕 alice";
                // The length header is the UTF-8 byte count, not the character count. For this
                // body, two 3-byte characters plus a space and five ASCII letters give 6+1+5 = 12
                // bytes, though it has 8 characters.
                bob.SendCTOC("alice@nate.com", "IMSG\r\ndate:20261214102030\r\nfrom:bob@nate.com\r\nlength:"
                    + System.Text.Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body);
                MemoReceiveForm received = OpenForm<MemoReceiveForm>();
                Assert.NotNull(received);
                string shown = Harness.Get<TextBox>(received, "memoTextBox").Text;
                Assert.Contains("발신 : 이두리 (bob@nate.com)", shown);
                // The compact timestamp from the header is shown reformatted with dashes and
                // colons.
                Assert.Contains("시간 : 2026-12-14 10:20:30", shown);
                Assert.EndsWith("안녕 alice", shown);
                // Reply opens a send form already addressed to the note's sender.
                Harness.Click(received, "replyMenu");
                MemoSendForm reply = OpenForm<MemoSendForm>();
                Assert.Equal("수신 : 이두리", Harness.Get<Label>(reply, "friendLabel").Text);
                reply.Close();

                h.Tree.SelectedNode = Harness.Node(h.Tree, "박세나");
                Harness.Click(h.form, "memoMenu");
                memo = OpenForm<MemoSendForm>();
                Harness.Get<TextBox>(memo, "sendTextBox").Text = "나중에 봐";
                Harness.Click(memo, "sendMenu");
                // The pause lets the note to the offline friend reach the server. That friend logs
                // in only afterwards and still gets the note as a CTOC.
                Harness.Wait(300);
                using (RawUser carol = new RawUser("carol@lycos.co.kr", "carol123", 'O'))
                    Assert.EndsWith("\r\n\r\n나중에 봐 ", carol.WaitFor("CTOC 0 alice@nate.com"));
            }
        }

        [Fact]
        public void LogoutThenLoginAgainAndASecondLoginElsewhereLogsOut()
        {
            using (Harness h = new Harness(true))
            {
                Assert.True(h.Login("alice", "alice123", 0));
                // A logout the user chose returns to the login panel without showing any box.
                Harness.Click(h.form, "logoutMenu");
                Harness.Wait(300);
                Assert.IsType<LoginPanel>(h.form.Controls[0]);
                Assert.Empty(Harness.Messages);

                // Login reuses the fields still filled on the panel.
                h.form.Login();
                Assert.True(Harness.Pump(() => User.LoginUser != null, 5000));
                // Logging the same account in on another connection makes the server end the first
                // session. The client shows one box and goes back to the login panel.
                using (RawUser elsewhere = new RawUser("alice@nate.com", "alice123", 'O'))
                {
                    Assert.True(Harness.Pump(() => h.form.Controls[0] is LoginPanel, 3000));
                    Assert.Equal(new[] { "다른 곳에서 로그인 하셨습니다." }, Harness.Messages);
                }

                // The server goes away: the client logs out and says so.
                h.form.Login();
                Assert.True(Harness.Pump(() => User.LoginUser != null, 5000));
                // The message is at index 1 because the second-login notice is already at index 0.
                h.server.Stop();
                Assert.True(Harness.Pump(() => h.form.Controls[0] is LoginPanel, 3000));
                Assert.Equal("네트워크 연결이 해제되었거나 에러가 발생하였습니다.", Harness.Messages[1]);
            }
        }

        [Fact]
        public void ExitClosesTheWindowAndEndsTheNetworkThreads()
        {
            using (Harness h = new Harness(true))
            {
                Assert.True(h.Login("alice", "alice123", 0));
                // Both threads are read by reflection before the exit, because the form is
                // disposed by it.
                Thread receive = Harness.Get<Thread>(h.form.network, "receiveThread");
                Thread process = Harness.Get<Thread>(h.form.network, "processThread");
                Harness.Click(h.form, "exitMenu");
                Assert.True(Harness.Pump(() => !receive.IsAlive && !process.IsAlive, 3000));
                Assert.True(h.form.IsDisposed);
                Assert.Empty(Harness.Messages);
            }
        }
    }
}
