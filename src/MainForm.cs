/*
 * Runs the main messenger window: it switches between a login panel and a friend tree, drives
 * login, and turns network events into UI updates. Login copies the credentials, connects when
 * useDefaultConnect is set, and on success builds the tree from Group.GroupList and shows the
 * friend view. Logout and Kill tear the connection down and return to the login view. NetworkEvent
 * receives a string key with two payload objects and uses BeginInvoke to apply most of them on the
 * form's thread. The static main field, the tree nodes stored on each Friend and Group, and the
 * howToGrouping layout are shared state: MakeFriendTree sets them up and the event handlers later
 * update them in place.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using MateOn.Entity;
using MateOn.Util;

namespace MateOn
{
    public partial class MainForm : Form, NetworkListener
    {
        /// <summary>
        /// Set to the one form instance in the constructor; event-handler lambdas below reach
        /// shared helpers such as GetLocalString and howToFriendNameShow through it.
        /// </summary>
        public static MainForm main = null;
        public NetworkHandle network;
        public LoginPanel loginPanel;
        public ImageHandle imageUtil;
        public OptionForm optionForm;
        public SoundHandle soundHandle;
        public List<Friend> chatFriendList;
        public PropertyHandle property;
        public ChangeNickForm changeNickForm;
        public ProfileViewForm profileViewForm;
        public FileTransferManager fileTransferManager;
        public SMSSendForm smsSendForm;
        public FileTransferForm fileTransferForm;
        public static bool OFFLINE_RESEARCH = false;
        public string defaultURL;
        public string loginIP;
        public bool useDefaultConnect;

        public string id1;
        public string id2;
        public string pw;

        /// <summary>
        /// Passed to Friend.GetShowName whenever a tree node label is built or refreshed.
        /// </summary>
        public int howToFriendNameShow; //대화명(0),이름(1),이니셜(2)
        /// <summary>
        /// Chooses the tree layout in MakeFriendTree and how NTFY events update it: 0 shows every
        /// friend under its group, 1 shows only friends whose status is not 'X', 2 replaces groups
        /// with three fixed status roots.
        /// </summary>
        public int howToGrouping; //그룹(0),등급(1),상태(2)
        public bool soundPlay;
        public string Version = "v0.14";

        public int FontSize = 10;

        /// <summary>
        /// Set during Logout and Kill so NetworkError ignores errors raised while the connection is
        /// being dropped; LoginSuccess clears it again.
        /// </summary>
        public bool bKill = false;
        public int REQC_NUMBER;

        public MainForm()
        {
            // Assigned before any helper object is created, so constructors that receive this form
            // can already reach MainForm.main.
            main = this;
            //속성 객체 리드
            property = new PropertyHandle(this);
            // Properties are loaded before the other helpers and controls are built.
            property.LoadProperty();

            //객체 생성
            network = new NetworkHandle(this);
            loginPanel = new LoginPanel(this);
            imageUtil = new ImageHandle(this);
            soundHandle = new SoundHandle(this);
            fileTransferManager = new FileTransferManager(this);
            changeNickForm = new ChangeNickForm(this);
            profileViewForm = new ProfileViewForm(this);
            smsSendForm = new SMSSendForm(this);
            fileTransferForm = new FileTransferForm(this);
            optionForm = new OptionForm(this);
            // InitializeComponentManually runs after the designer code because it resizes the
            // designer's controls from this.Width and this.Height.
            InitializeComponent();
            InitializeComponentManually();
            chatFriendList = new List<Friend>();
            // The form opens on the login view.
            ViewChange(0);

            REQC_NUMBER = 1234;
        }

        public void Login()
        {
            //로그인
            main.id1 = loginPanel.GetID1();
            // The two ID parts and the password are stored on the form; LoginSuccess then saves
            // the properties.
            main.id2 = loginPanel.GetID2();
            main.pw = loginPanel.GetPW();


            // When useDefaultConnect is false the connection is not opened here before
            // network.Login is called.
            if (useDefaultConnect)
                network.ConnectNetwork();

            loginPanel.UpdateProgress("로그인", 0);
            this.Refresh();
            
            // Progress steps 10 to 80 arrive through NetworkEvent during this call; Login itself
            // sets 0 before it, 90 on success and 100 afterwards, whether or not the login
            // succeeded.
            bool isLogin = network.Login(loginPanel.GetID(), loginPanel.GetPW(), loginPanel.GetOfflineLogin());
            if (isLogin)
            {
                 loginPanel.UpdateProgress("친구 목록 생성중", 90);
                 LoginSuccess();
            }
            loginPanel.UpdateProgress(null, 100);
        }

        private void StatusChangeMenu(object sender, EventArgs e)
        {
            // Only sends the status request. The menu checks and status picture change later, when
            // an ONST event reaches NetworkEvent and calls StatusChange.
            if (sender == statusOmenu)
                network.SendONST('O');
            else if (sender == statusBmenu)
                network.SendONST('B');
            else if (sender == statusAmenu)
                network.SendONST('A');
            else if (sender == statusMmenu)
                network.SendONST('M');
            else if (sender == statusPmenu)
                network.SendONST('P');
            else if (sender == statusXmenu)
                network.SendONST('X');
        }

        private void ChatRequest(Friend friend)
        {
            network.ChatRequest(friend);
        }

        private void LoginSuccess()
        {
            // Runs after a successful network.Login: refreshes the status, nick and tree, then
            // shows the friend view.
            soundHandle.SoundPlayLogin();
            StatusChange();
            NickChange();
            MakeFriendTree();
            ViewChange(1);
            // Clearing bKill lets NetworkError react again to connection errors in the new
            // session.
            bKill = false;

            property.SaveProperty();
        }

        public void MakeFriendTree()
        {
            // Rebuilds the whole tree and stores each created node on its Friend (and, outside
            // status grouping, its Group) so later events can edit those nodes directly.
            friendListView.ImageList = imageUtil.FriendTreeImageList;
            friendListView.Nodes.Clear();
            friendListView.BeginUpdate();

            int status;
            if (howToGrouping == 2)
            {
                // Status grouping uses three fixed roots in this order: online, phone, offline.
                // The NTFY handler reaches them by index 0, 1 and 2.
                TreeNode[] status_node_list = new TreeNode[3];
                status_node_list[0] = new TreeNode();
                status_node_list[1] = new TreeNode();
                status_node_list[2] = new TreeNode();
                int[] status_cnt_list = new int[3];

                for (int i = 0; i < Group.GroupList.Count; ++i)
                {
                    foreach (Friend friend in Group.GroupList[i].friendList)
                    {
                        // Any status other than 'X' stays 0 (online). A friend with 'X' goes to
                        // index 1 when friend.phone is non-empty, otherwise to index 2.
                        status = 0;
                        if (friend.status == 'O')
                            status = 0;
                        else if (friend.status == 'X' && friend.phone != "")
                            status = 1;
                        else if (friend.status == 'X' && friend.phone == "")
                            status = 2;

                        status_cnt_list[status]++;

                        TreeNode node = new TreeNode(friend.GetShowName(howToFriendNameShow));
                        node.SelectedImageIndex = node.ImageIndex = imageUtil.GetStatusImageIndex(friend.status);
                        friend.node = node;

                        status_node_list[status].Nodes.Add(node);
                    }
                }
                status_node_list[0].Text = "온라인 (" + status_cnt_list[0] + ")";
                status_node_list[1].Text = "휴대폰 (" + status_cnt_list[1] + ")";
                status_node_list[2].Text = "오프라인 (" + status_cnt_list[2] + ")";

                foreach (TreeNode node in status_node_list)
                {
                    // Image 5 marks a root with children and 4 an empty one, the same indexes the
                    // expand and collapse handlers set.
                    if (node.Nodes.Count != 0)
                        node.ImageIndex = node.SelectedImageIndex = 5;
                    else
                        node.ImageIndex = node.SelectedImageIndex = 4;
                    friendListView.Nodes.Add(node);
                }
            }
            else
            {
                for (int i = 0; i < Group.GroupList.Count; ++i)
                {
                    Group group = Group.GroupList[i];
                    // Root node i is created for GroupList[i], so friendListView.Nodes[i] below is
                    // this group's node.
                    TreeNode node = new TreeNode();
                    friendListView.Nodes.Add(node);
                    group.node = node;

                    int onCnt = 0;
                    foreach (Friend friend in group.friendList)
                    {
                        if (friend.status != 'X')
                            ++onCnt;

                        // A node is made and stored on every friend even when it is not added to
                        // the tree, so grouping 1 can add it later when the friend comes online.
                        TreeNode friend_node = new TreeNode(friend.GetShowName(howToFriendNameShow));
                        friend_node.SelectedImageIndex = friend_node.ImageIndex = imageUtil.GetStatusImageIndex(friend.status);
                        friend.node = friend_node;

                        if (howToGrouping == 0 || (howToGrouping == 1 && friend.status != 'X'))
                            friendListView.Nodes[i].Nodes.Add(friend_node);

                    }
                    if (howToGrouping == 0)
                    {
                        // Example: a group of 3 friends, 2 of them not 'X', is labelled "name
                        // (2/3)" in grouping 0 and "name (2)" in grouping 1.
                        friendListView.Nodes[i].Text = group.name + " (" + onCnt + "/" + group.friendList.Count + ")";

                        if (group.friendList.Count != 0)
                            node.ImageIndex = node.SelectedImageIndex = 5;
                        else
                            node.ImageIndex = node.SelectedImageIndex = 4;

                    }
                    else
                    {
                        friendListView.Nodes[i].Text = group.name + " (" + onCnt + ")";

                        // In grouping 1 the icon follows the online count, because only online
                        // friends are shown under the group.
                        if (onCnt != 0)
                            node.ImageIndex = node.SelectedImageIndex = 5;
                        else
                            node.ImageIndex = node.SelectedImageIndex = 4;
                    }
                }
            }
            friendListView.EndUpdate();
            friendListView.ExpandAll();
            // In status grouping there are always three roots, so Nodes[0] exists there.
            friendListView.SelectedNode = friendListView.Nodes[0];
        }

        private void ViewChange(int idx)
        {
            //0 : loginpanel
            //1 : friendPanel

            this.Controls.Clear();
            // Both the controls and the main menu are cleared, then refilled with the set for the
            // chosen view.
            mainMenu1.MenuItems.Clear();

            if (idx == 0)
            {
                //loginpanel 보기
                loginPanel = new LoginPanel(this);
                this.Controls.Add(loginPanel);
                mainMenu1.MenuItems.Add(loginMenuItem);
                mainMenu1.MenuItems.Add(closeMenuItem);

                loginPanel.id1TextBox.Focus();
            }
            else
            {
                this.Controls.Add(friendPanel);
                mainMenu1.MenuItems.Add(menuItem1);
                mainMenu1.MenuItems.Add(menuItem2);

                friendListView.Focus();
            }
            // Menu is assigned again so the form uses the refilled menu items.
            this.Menu = mainMenu1;
            this.Refresh();
        }

        private void StatusChange()
        {
            statusPictureBox.Image = imageUtil.GetStatusImage(User.LoginUser.status);
            // Every check is cleared first so that at most one status item is checked; a status
            // char not listed below leaves none checked.
            statusOmenu.Checked = false;
            statusAmenu.Checked = false;
            statusBmenu.Checked = false;
            statusMmenu.Checked = false;
            statusPmenu.Checked = false;
            statusXmenu.Checked = false;

            if (User.LoginUser.status == 'O')
                statusOmenu.Checked = true;
            if (User.LoginUser.status == 'A')
                statusAmenu.Checked = true;
            if (User.LoginUser.status == 'B')
                statusBmenu.Checked = true;
            if (User.LoginUser.status == 'M')
                statusMmenu.Checked = true;
            if (User.LoginUser.status == 'P')
                statusPmenu.Checked = true;
            if (User.LoginUser.status == 'X')
                statusXmenu.Checked = true;
        }

        public void NickChange()
        {
            nickLabel.Text = User.LoginUser.nick;
        }

        public void Logout()
        {
            // Setting bKill before disposing the connection makes NetworkError skip errors
            // produced while it is torn down.
            bKill = true;
            // With no logged-in user the call does nothing, so a second Logout is harmless.
            if (User.LoginUser != null)
            {
                User.LoginUser = null;
                network.Dispose();
                // Fresh network and file-transfer objects replace the disposed ones for the next
                // login.
                network = new NetworkHandle(this);
                fileTransferManager = new FileTransferManager(this);

                smsSendForm.remainCount = -1;
                fileTransferForm.sendNode.Nodes.Clear();
                fileTransferForm.receiveNode.Nodes.Clear();

                // Chat windows are looked up through every Friend in Friend.FriendList, and only
                // when chatFriendList shows at least one open chat.
                if (chatFriendList.Count > 0)
                {
                    foreach (Friend friend in Friend.FriendList)
                    {
                        if (friend.chatForm != null)
                            friend.chatForm.Close();
                    }
                }
                chatFriendList.Clear();
                GC.Collect();
                
                ViewChange(0);
            }
        }

        public void Kill()
        {
            // Marks the session as ended before Logout so the connection drop it causes is not
            // reported as a network error.
            bKill = true;
            this.Logout();
            MessageBox.Show("다른 곳에서 로그인 하셨습니다.");
        }

        public void NetworkError()
        {
            // When bKill is set the drop is expected (logout or kill), so neither the logout nor
            // the message is repeated.
            if (!bKill)
            {
                Logout();
                MessageBox.Show("네트워크 연결이 해제되었거나 에러가 발생하였습니다.");
            }
        }

        private void Exit()
        {
            // Disposes the connection, the form and the sound handle, then the connection of each
            // form in chatFriendList, and ends the application.
            network.Dispose();
            base.Dispose();
            this.Close();

            soundHandle.Dispose();
            foreach(Friend friend in chatFriendList){
                friend.chatForm.network.Dispose();
            }
            Application.Exit();
            
        }

        //네트워크 이벤트 리스너 메시지 처리
        public void NetworkEvent(object obj1, object obj2, object obj3)
        {
            // obj1 is always the event key. A null obj2 means a login progress step; other keys
            // carry their data in obj2 and obj3.
            string key = (string)obj1;
            if (obj2 == null)
            {
                // These progress values run from 10 to 80; Login adds 90 and 100 around them.
                if (key == "LOGIN_SERVER") this.loginPanel.UpdateProgress("로그인 서버 접속", 10);
                else if (key == "PVER") this.loginPanel.UpdateProgress("버전 정보", 20);
                else if (key == "AUTH") this.loginPanel.UpdateProgress("인증", 30);
                else if (key == "REQS") this.loginPanel.UpdateProgress("서버 접속", 35);
                else if (key == "LSIN") this.loginPanel.UpdateProgress("로그인 성공", 40);
                else if (key == "CONF") this.loginPanel.UpdateProgress("서버 목록 수신", 50);
                else if (key == "LIST") this.loginPanel.UpdateProgress("친구 목록 수신", 60);
                else if (key == "INFY") this.loginPanel.UpdateProgress("온라인 친구 수신", 70);
                else if (key == "GLST") this.loginPanel.UpdateProgress("그룹 목록 수신", 80);
            }
            else
            {
                if (key == "ONST")
                {
                    char status = (char)obj2;
                    // The status is stored at once, while StatusChange touches controls and is
                    // queued to the form's thread with BeginInvoke.
                    User.LoginUser.status = status;                    
                    this.BeginInvoke(new EventHandler((sender,e) =>
                    {
                        StatusChange();
                    }));
                }
                else if (key == "NTFY")
                {
                    this.BeginInvoke(new EventHandler((sender, e) =>
                    {
                        // obj2 is the Friend whose status already changed and obj3 tells whether
                        // the change was a login, which plays a sound.
                        bool isLogin = (bool)obj3;
                        if (isLogin)
                            soundHandle.SoundPlayBuddyLogin();
                            
                        Friend friend = (Friend)obj2;
                        friend.node.ImageIndex = friend.node.SelectedImageIndex = imageUtil.GetStatusImageIndex(friend.status);
                        
                        if (howToGrouping == 2)
                        {
                            // The node is removed from all three status roots, since its previous
                            // root is not tracked, then added to the root for its new status.
                            foreach (TreeNode node in friendListView.Nodes)
                            {
                                node.Nodes.Remove(friend.node);
                            }
                            
                            // As in MakeFriendTree, every status but 'X' is online.
                            if (friend.status != 'X')
                                friendListView.Nodes[0].Nodes.Add(friend.node);
                            else if (friend.status == 'X' && friend.phone != "")
                                friendListView.Nodes[1].Nodes.Add(friend.node);
                            else
                                friendListView.Nodes[2].Nodes.Add(friend.node);
                            // Headers are recounted from child counts rather than adjusted by one,
                            // so they stay right however the node moved.
                            friendListView.Nodes[0].Text = "온라인 (" + friendListView.Nodes[0].Nodes.Count + ")";
                            friendListView.Nodes[1].Text = "휴대폰 (" + friendListView.Nodes[1].Nodes.Count + ")";
                            friendListView.Nodes[2].Text = "오프라인 (" + friendListView.Nodes[2].Nodes.Count + ")";
                        }
                        else
                        {
                            // The online count is recomputed over the friend's own group
                            // (friend.owner) and written to that group's node text.
                            int onCnt = 0;
                            foreach (Friend f in friend.owner.friendList)
                            {
                                if (f.status != 'X')
                                    ++onCnt;
                            }
                            if (howToGrouping == 0)
                                friend.owner.node.Text = friend.owner.name + " (" + onCnt + "/" + friend.owner.friendList.Count + ")";
                            else
                            {
                                friend.owner.node.Text = friend.owner.name + " (" + onCnt + ")";

                                // In grouping 1 the node is added when the friend comes online and
                                // removed when the status becomes 'X', matching what
                                // MakeFriendTree shows.
                                if (friend.owner.node.Nodes.IndexOf(friend.node) == -1 && friend.status != 'X')
                                    friend.owner.node.Nodes.Add(friend.node);
                                if (friend.owner.node.Nodes.IndexOf(friend.node) != -1 && friend.status == 'X')
                                    friend.owner.node.Nodes.Remove(friend.node);
                            }
                        }
                        if (friend.chatForm != null)
                            friend.chatForm.ChangeStatus();
                    }
                ));

                }
                else if (key.StartsWith("NNIK"))
                {
                    this.BeginInvoke(new EventHandler((sender, e) =>
                    {
                        // obj2 is a friend ID and obj3 the new nick in protocol form; an ID with
                        // no matching friend is ignored.
                        Friend friend = Friend.GetFriendByID((string)obj2);

                        if (friend != null)
                        {
                            // The nick is decoded with GetLocalString before it is stored and
                            // shown.
                            friend.nick = MainForm.main.GetLocalString((string)obj3);
                            friend.node.Text = friend.GetShowName(MainForm.main.howToFriendNameShow);
                            if (friend.chatForm != null)
                                friend.chatForm.ChangeStatus();
                        }
                    }));
                }
                else if (key.StartsWith("IMSG"))
                {
                    this.BeginInvoke(new EventHandler((sender, e) =>
                    {
                        Memo memo = (Memo)obj2;
                        // Each incoming memo opens its own MemoReceiveForm.
                        MemoReceiveForm memoForm = new MemoReceiveForm(MainForm.main, memo);
                        memoForm.Show();
                    }));
                }
            }

            // ERROR is tested outside the branches above. A bool in obj3 with obj2 "NETWORK"
            // triggers NetworkError on the form thread; any ERROR without a bool obj3 shows obj2
            // as the message here, without BeginInvoke.
            if (key == "ERROR")
            {
                if (obj3 is bool)
                {
                    if ("NETWORK" == (string)obj2)
                    {
                        this.BeginInvoke(new EventHandler((sender, e) =>
                        {
                            NetworkError();
                        }));
                    }
                }
                else
                {
                    MessageBox.Show((string)obj2, "Error");
                }
            }
        }

        private void loginMenuItem_Click(object sender, EventArgs e)
        {
            Login();
        }

        private void closeMenuItem_Click(object sender, EventArgs e)
        {
            Exit();
        }

        private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            
        }

        private void exitMenu_Click(object sender, EventArgs e)
        {
            Exit();
        }

        private void logoutMenu_Click(object sender, EventArgs e)
        {
            Logout();
        }

        private void friendListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
        }

        private void mateonOptionMenu_Click(object sender, EventArgs e)
        {
            optionForm.Show();
        }

        private void friendListView_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
        }

        private void chatMenu_Click(object sender, EventArgs e)
        {
            // Status 'X' (shown in the menu as appearing offline) blocks starting chats.
            if (User.LoginUser.status == 'X')
            {
                MessageBox.Show("현재 오프라인 표시로 로그인중입니다.");
                return;
            }
            
            TreeNode selectedNode = friendListView.SelectedNode;

            if (selectedNode != null)
            {
                // The selection is matched against each group node and then each friend node. A
                // group node ends the search, and so does an offline friend with no chat window;
                // both fall through to the message below.
                foreach (Group group in Group.GroupList)
                {
                    if (selectedNode == group.node)
                    {
                        break;
                    }
                    foreach (Friend friend in group.friendList)
                    {
                        if (selectedNode == friend.node)
                        {
                            // An open chat window is brought to the front instead of sending a new
                            // request.
                            if (friend.chatForm != null)
                            {
                                friend.chatForm.Activate();
                                return;
                            }
                            if (friend.status != 'X')
                            {
                                this.ChatRequest(friend);
                                return;
                            }
                        }
                    }
                }
            }
        
            MessageBox.Show("온라인 사용자에게 신청하세요");

        }

        private void changeNickMenu_Click(object sender, EventArgs e)
        {
            changeNickForm.Show();
            
        }

        public string GetProtocolString(string str)
        {
            // "%" is escaped first so the "%" in sequences added later is not escaped again; for
            // example "a b%" becomes "a%20b%25".
            str = str.Replace("%", "%25");
            str = str.Replace(" ", "%20");
            str = str.Replace("\n", "%0A");
            str = str.Replace("\r", "%0D");
            // A tab is sent as %20, so after GetLocalString it comes back as a space.
            str = str.Replace("\t", "%20");
            return str;
        }

        public string GetLocalString(string str)
        {
            // "%25" is decoded last so an escaped percent is not read as part of another sequence:
            // "%2520" becomes "%20", not a space.
            str = str.Replace("%20", " ");
            str = str.Replace("%0A", "\n");
            str = str.Replace("%0D", "\r");
            str = str.Replace("%25", "%");
            return str;
        }

        private void selectChatMenu_Click(object sender, EventArgs e)
        {
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {

        }

        private void MainForm_Activated(object sender, EventArgs e)
        {


            try
            {
                // Runs on every activation of the form; an exception from the input panel is
                // caught and ignored.
                keyboardPanel.Enabled = false;
            }
            catch
            { }
        }

        private void infoMenu_Click(object sender, EventArgs e)
        {

            // SelectedNodeFriend returns null for a group node, a status root or an empty
            // selection.
            Friend friend = SelectedNodeFriend();

            if (friend == null)
            {
                MessageBox.Show("사용자를 선택하세요.");
                return;
            }
            profileViewForm.SetFriend(friend);
            profileViewForm.Show();
        }

        private Friend SelectedNodeFriend()
        {
            TreeNode selectedNode = friendListView.SelectedNode;

            // Same search as chatMenu_Click: a group node stops the loop and gives null, a friend
            // node returns its Friend.
            foreach (Group group in Group.GroupList)
            {
                if (selectedNode == group.node)
                {
                    break;
                }
                foreach (Friend friend in group.friendList)
                {
                    if (selectedNode == friend.node)
                    {
                        return friend;
                    }
                }
            }
            return null;
        }
        private void cyMenu_Click(object sender, EventArgs e)
        {
            Friend friend = SelectedNodeFriend();
            if (friend == null)
            {
                MessageBox.Show("사용자를 선택하세요.");
                return;
            }
            // An empty cyNum means the friend has no page, so no browser is started.
            if(friend.cyNum == "")
            {
                MessageBox.Show("싸이월드 정보가 없습니다.");
                return;
            }

            Process browser = new Process();
            browser.StartInfo.FileName = "iexplore.exe";
            // The browser gets the friend's page address from GetCYURL as its command-line
            // argument.
            browser.StartInfo.Arguments = friend.GetCYURL();
            browser.Start();

        }
        private void memoMenu_Click(object sender, EventArgs e)
        {
            Friend friend = SelectedNodeFriend();

            if (friend == null)
            {
                MessageBox.Show("사용자를 선택하세요.");
                return;
            }

            // A new send form is made on each click, so several memos can be open at once.
            MemoSendForm memoForm = new MemoSendForm(this);
            memoForm.SetFriend(friend);
            memoForm.Show();
        }

        /// <summary>
        /// Opens a send form for a known friend, with no tree selection involved.
        /// </summary>
        public void MemoReply(Friend friend)
        {            
            MemoSendForm memoForm = new MemoSendForm(this);
            memoForm.SetFriend(friend);
            memoForm.Show();
        }

        private void smsMenu_Click(object sender, EventArgs e)
        {
            // Unlike the memo and profile actions, the friend is passed on even when
            // SelectedNodeFriend returns null.
            Friend friend = SelectedNodeFriend();


            smsSendForm.SetFriend(friend);
            smsSendForm.Show();

        }

        private void fileTransMenu_Click(object sender, EventArgs e)
        {
            fileTransferForm.Show();
            fileTransferForm.Focus();
        }

        /// <summary>
        /// The icon is set on the node that was collapsed or expanded, whichever node is selected.
        /// </summary>
        private void friendListView_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null)
                e.Node.ImageIndex = e.Node.SelectedImageIndex = 4;
        }

        private void friendListView_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // Index 5 is the same icon MakeFriendTree gives a root that has children.
            if (e.Node != null)
                e.Node.ImageIndex = e.Node.SelectedImageIndex = 5;
        }
    }
}
