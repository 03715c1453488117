/*
 * Tests of start-up, settings, friend-tree building, protocol escaping and the property file,
 * mostly with Harness(false) so only the form runs. Some tests feed data straight into Friend and
 * Group or call form methods instead of logging in. The assembly attribute turns off xUnit's
 * parallel runs across every test class in the assembly, since tests share static state such as
 * Harness.Messages, User.LoginUser, the friend and group lists, and property.txt.
 */
using System.IO;
using System.Windows.Forms;
using MateOn.Entity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MateOn.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainFormOpensOnTheLoginPanelWithTheSavedLogin()
        {
            using (Harness h = new Harness(false))
            {
                MainForm form = h.Start("alice", "alice123", 0);
                LoginPanel panel = Assert.IsType<LoginPanel>(form.Controls[0]);
                Assert.Equal("alice@nate.com", panel.GetID());
                Assert.Equal("127.0.0.1", form.loginIP);
            }
        }

        [Fact]
        public void SettingsApplySavesAndRedrawsTheTreeAndHoldAfterARestart()
        {
            using (Harness h = new Harness(true))
            {
                Assert.True(h.Login("alice", "alice123", 0));
                // Under grouping 0 the group root is found by its header text, with zero of one
                // friend online.
                Assert.NotNull(Harness.Node(h.Tree, "친구 (0/1)"));

                Harness.Click(h.form, "mateonOptionMenu");
                Assert.True(h.form.optionForm.Visible);
                Harness.Get<ComboBox>(h.form.optionForm, "nameShowComboBox").SelectedIndex = 2;
                Harness.Get<ComboBox>(h.form.optionForm, "groupingComboBox").SelectedIndex = 2;
                Harness.Get<CheckBox>(h.form.optionForm, "soundCheckBox").Checked = true;
                Harness.Click(h.form.optionForm, "applyMenu");

                // Apply hides the option form, redraws the tree under the new grouping and writes
                // property.txt.
                Assert.False(h.form.optionForm.Visible);
                Assert.Equal(new[] { "온라인 (0)", "휴대폰 (1)", "오프라인 (1)" }, new[] { h.Tree.Nodes[0].Text, h.Tree.Nodes[1].Text, h.Tree.Nodes[2].Text });
                // Name-show mode 2 shows the friend's name followed by the id.
                Assert.Equal("이두리 bob@nate.com", h.Tree.Nodes[1].Nodes[0].Text);
                string saved = File.ReadAllText(Path.Combine(Harness.Dir, "property.txt"));
                Assert.Contains("HowToGrouping : 2", saved);
                Assert.Contains("HowToFriendNameShow : 2", saved);
                Assert.Contains("SoundPlay : On", saved);

                h.form.Logout();
                h.form.Dispose();
                // A new MainForm reads property.txt in its constructor, so the saved choices come
                // back without calling Start.
                h.form = new MainForm();
                Assert.Equal(2, h.form.howToGrouping);
                Assert.Equal(2, h.form.howToFriendNameShow);
                Assert.True(h.form.soundPlay);
            }
        }

        /// <summary>
        /// Builds the friend and group lists from protocol lines without a server. They are cleared
        /// first because the lists are static and outlive earlier tests. One of the three LIST
        /// lines yields no entry, as the count of 2 checks, and %20 in a name decodes to a space.
        /// Marking one friend online gives the counts that the assertions expect.
        /// </summary>
        static void MakeFriends()
        {
            Friend.FriendList.Clear();
            Group.GroupList.Clear();
            new Friend("LIST 5 0 3 0000 b@nate.com 2 B %00 010 %00 %00 %00 1 0".Split(' '));
            new Friend("LIST 5 1 3 0000 c@nate.com 3 C C%20nick %00 %00 %00 %00 1 0".Split(' '));
            new Friend("LIST 5 2 3 0010 d@nate.com 4 D %00 %00 %00 %00 %00 1 0".Split(' '));
            new Group("GLST 6 0 5 Y 0 기타 0".Split(' '));
            new Group("GLST 6 1 5 Y 1 회사%20동료 0".Split(' '));
            Group.AddFriend("0", "2");
            Group.AddFriend("1", "3");
            Group.AddFriend("1", "4");
            Group.Sort();
            Friend.GetFriendByID("b@nate.com").status = 'O';
        }

        [Fact]
        public void FriendTreeInItsThreeGroupings()
        {
            using (Harness h = new Harness(false))
            {
                // With empty login fields nothing logs in, and the tree is built only from
                // MakeFriends.
                h.Start("", "", 0);
                MakeFriends();
                Assert.Equal(2, Friend.FriendList.Count);
                Assert.Equal("C nick", Friend.GetFriendByID("c@nate.com").nick);

                h.form.howToGrouping = 0;
                h.form.MakeFriendTree();
                Assert.Equal("회사 동료 (0/1)", h.Tree.Nodes[0].Text);
                Assert.Equal("기타 (1/1)", h.Tree.Nodes[1].Text);
                Assert.Single(h.Tree.Nodes[0].Nodes);

                // Collapsing a group while a friend is selected changes the group's icon only.
                h.Tree.SelectedNode = h.Tree.Nodes[1].Nodes[0];
                h.Tree.Nodes[0].Collapse();
                Assert.Equal(4, h.Tree.Nodes[0].ImageIndex);
                Assert.Equal(0, h.Tree.Nodes[1].Nodes[0].ImageIndex);
                h.Tree.Nodes[0].Expand();
                Assert.Equal(5, h.Tree.Nodes[0].ImageIndex);
                Assert.Equal(0, h.Tree.Nodes[1].Nodes[0].ImageIndex);

                h.form.howToGrouping = 1;
                h.form.MakeFriendTree();
                // In grouping 1 a group whose only friend is offline shows a single count and has
                // no child nodes.
                Assert.Equal("회사 동료 (0)", h.Tree.Nodes[0].Text);
                Assert.Empty(h.Tree.Nodes[0].Nodes);
                Assert.Equal("B", h.Tree.Nodes[1].Nodes[0].Text);

                h.form.howToGrouping = 2;
                h.form.MakeFriendTree();
                Assert.Equal("온라인 (1)", h.Tree.Nodes[0].Text);
                Assert.Equal("휴대폰 (0)", h.Tree.Nodes[1].Text);
                Assert.Equal("오프라인 (1)", h.Tree.Nodes[2].Text);
            }
        }

        [Fact]
        public void ProtocolEscapingRoundTrips()
        {
            using (Harness h = new Harness(false))
            {
                MainForm form = h.Start("", "", 0);
                string text = "a b%20c\r\n%";
                // Space becomes %20, a percent sign becomes %25, and CR and LF become %0D and %0A,
                // so a literal %20 in the text turns into %2520 and decodes back unchanged.
                Assert.Equal("a%20b%2520c%0D%0A%25", form.GetProtocolString(text));
                Assert.Equal(text, form.GetLocalString(form.GetProtocolString(text)));
                // A tab doesn't survive the round trip; it comes back as a space.
                Assert.Equal("a b", form.GetLocalString(form.GetProtocolString("a\tb")));
            }
        }

        [Fact]
        public void PropertiesAreSavedAndReadBackWithTheLoginAddress()
        {
            using (Harness h = new Harness(false))
            {
                MainForm form = h.Start("", "", 0);
                form.loginIP = "127.0.0.2";
                form.id1 = "bob";
                form.defaultURL = "http://127.0.0.1/probe";
                Assert.True(form.property.SaveProperty());
                form.loginIP = "";
                form.property.LoadProperty();
                Assert.Equal("127.0.0.2", form.loginIP);
                Assert.Equal("bob", form.id1);
                Assert.Equal("http://127.0.0.1/probe", form.defaultURL);

                // With no property file, loading falls back to NetworkBase.LOGIN_IP and grouping
                // 1.
                File.Delete(Path.Combine(Harness.Dir, "property.txt"));
                form.property.LoadProperty();
                Assert.Equal(NetworkBase.LOGIN_IP, form.loginIP);
                Assert.Equal(1, form.howToGrouping);

                // A file without the grouping and name lines starts with their defaults.
                File.WriteAllText(Path.Combine(Harness.Dir, "property.txt"), "ID1 : bob\r\nLoginIP : 127.0.0.1\r\n");
                form.Dispose();
                // The constructor loads the file that lacks those lines, so the name-show default
                // of 3 is checked as well.
                h.form = new MainForm();
                Assert.Equal(1, h.form.howToGrouping);
                Assert.Equal(3, h.form.howToFriendNameShow);
            }
        }
    }
}
