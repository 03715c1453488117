/*
 * Tests of the SMS form, the homepage command and the connection probe. Their web requests go
 * through the proxy that Harness points at the server's web port. OpenSms logs in, selects a
 * friend and opens the SMS form, and returns the Harness for the caller's using block to dispose.
 * The server records the messages it sends and the web requests it receives, and the tests compare
 * those records with what the form submitted.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using MateOn.Entity;
using Xunit;

namespace MateOn.Tests
{
    public class WebTests
    {
        static T Control<T>(Harness h, string name) { return Harness.Get<T>(h.form.smsSendForm, name); }

        static Harness OpenSms(string id1, string pw, string friendName)
        {
            Harness h = new Harness(true);
            Assert.True(h.Login(id1, pw, 0));
            // The SMS form takes its recipient number from the friend selected in the tree.
            h.Tree.SelectedNode = Harness.Node(h.Tree, friendName);
            Harness.Click(h.form, "smsMenu");
            Assert.True(h.form.smsSendForm.Visible);
            return h;
        }

        [Fact]
        public void TextMessageIsCountedPreviewedAndSent()
        {
            using (Harness h = OpenSms("alice", "alice123", "이두리"))
            {
                Assert.Equal("01033334444", Control<TextBox>(h, "toTextBox").Text);
                Assert.Equal("미확인", Control<Label>(h, "remainLabel").Text);
                // Sending before the free count is known only shows a box, which becomes the first
                // entry in Messages.
                Harness.Click(h.form.smsSendForm, "sendMenu");
                Control<Button>(h, "freeCntButton").PerformClick();
                Assert.Equal("5 건", Control<Label>(h, "remainLabel").Text);

                Control<TextBox>(h, "contentTextBox").Text = "안녕 bob, 세 시에 봐요";
                // The count is in UTF-8 bytes: seven Hangul characters at 3 bytes plus eight ASCII
                // characters gives 21+8 = 29, against a limit of 80.
                Assert.Equal("( 29 / 80 )", Control<Label>(h, "byteLabel").Text);
                Assert.Equal("안녕 bob, 세 \r\n시에 봐요", Control<TextBox>(h, "previewTextBox").Text);
                Harness.Click(h.form.smsSendForm, "sendMenu");

                // Each send is recorded as one pipe-separated entry: recipient, sender number,
                // account id and text.
                Assert.Equal(new[] { "01033334444|01011112222|alice@nate.com|안녕 bob, 세 시에 봐요" }, h.server.SentMessages);
                Assert.Equal(new[] { "먼저 무료문자를 확인하세요.", "SMS를 전송하였습니다." }, Harness.Messages);
                // A successful send lowers the free count by one.
                Assert.Equal("4 건", Control<Label>(h, "remainLabel").Text);
            }
        }

        [Fact]
        public void TextMessageRefusalsLeaveTheCountAlone()
        {
            using (Harness h = OpenSms("alice", "alice123", "이두리"))
            {
                Control<TextBox>(h, "contentTextBox").Text = new string('a', 100);
                // The text box keeps only 80 of the 100 characters given.
                Assert.Equal(80, Control<TextBox>(h, "contentTextBox").Text.Length);
                Control<Button>(h, "freeCntButton").PerformClick();
                // A nine-digit recipient number is refused, and a body of only a space counts as
                // empty; neither reaches the server.
                Control<TextBox>(h, "toTextBox").Text = "010123456";
                Harness.Click(h.form.smsSendForm, "sendMenu");
                Control<TextBox>(h, "toTextBox").Text = "01033334444";
                Control<TextBox>(h, "contentTextBox").Text = " ";
                Harness.Click(h.form.smsSendForm, "sendMenu");
                Assert.Equal(new[] { "수신번호가 잘못되었습니다.", "내용이 없습니다." }, Harness.Messages);
                Assert.Empty(h.server.SentMessages);

                // With this ticket the free-count query fails and shows the third box.
                User.LoginUser.ticket = "0";
                Control<Button>(h, "freeCntButton").PerformClick();
                Assert.Equal("정보를 얻는 데 실패했습니다.", Harness.Messages[2]);
            }
        }

        [Fact]
        public void TextMessageIsEncodedAsUtf8Bytes()
        {
            using (Harness h = new Harness(false))
            {
                h.Start("", "", 0);
                string encoded = h.form.smsSendForm.URLEncodeString("안녕 %1");
                // Each UTF-8 byte is percent-encoded, the ASCII digit and the space included, so
                // the first Hangul character becomes %EC%95%88.
                Assert.Equal("%EC%95%88%EB%85%95%20%25%31", encoded);
            }
        }

        [Fact]
        public void HomepageStartsTheBrowserWithTheFriendsAddress()
        {
            // The stub browser folder is prepended to PATH, so the client's browser launch runs
            // the stub, which writes the visited address to visited.txt. The file is deleted
            // first, so its appearing marks this run.
            string browser = Path.GetFullPath(Path.Combine(Harness.Dir, "..", "..", "..", "..", "stubs", "Browser"));
            string visited = Path.Combine(browser, "visited.txt");
            File.Delete(visited);
            Environment.SetEnvironmentVariable("PATH", browser + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            using (Harness h = new Harness(true))
            {
                Assert.True(h.Login("bob", "bob123", 0));
                h.Tree.SelectedNode = Harness.Node(h.Tree, "박세나");
                Harness.Click(h.form, "cyMenu");
                // A friend without homepage information gets a box, and nothing is launched.
                Assert.Equal(new[] { "싸이월드 정보가 없습니다." }, Harness.Messages);
                h.Tree.SelectedNode = Harness.Node(h.Tree, "김하나");
                Harness.Click(h.form, "cyMenu");
                Assert.True(Harness.Pump(() => File.Exists(visited), 5000));
                Assert.Equal("http://swing.cyworld.com/home/hmintro.asp?hpid=12345", File.ReadAllText(visited).Trim());
            }
        }

        [Fact]
        public void NetworkProbeGoesThroughTheProxyAndLoginGoesOn()
        {
            using (Harness h = new Harness(true))
            {
                h.Start("alice", "alice123", 0);
                // Ticking the probe box makes Login fetch the configured address through the proxy
                // first; login still goes on to succeed.
                Harness.Get<CheckBox>(h.form.loginPanel, "useConnectCheckBox").Checked = true;
                h.form.Login();
                Assert.True(Harness.Pump(() => User.LoginUser != null, 5000));
                Assert.Contains("GET http://updates.example/MateOn.dummy HTTP/1.1", h.server.WebRequests);
            }
        }
    }
}
