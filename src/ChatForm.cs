/*
 * Runs a chat window for one friend, or for a group of people, on Windows CE. It holds a
 * ChatNetworkHandle, takes protocol events through NetworkEvent and writes each one as a line in
 * the transcript box. Every line goes through Append, which posts AddChatLine to the UI thread
 * with BeginInvoke, so code on other threads can add lines. Typed text is either a slash command
 * handled locally or is converted by main.GetProtocolString and sent; the sent text is echoed once
 * a MESG event arrives without a payload. Closing the form disposes the connection and unlinks the
 * form from its friend and from the main form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

using WMPLib;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using MateOn.Entity;

namespace MateOn {
    public class ChatForm : Form, NetworkListener {
        /// <summary>
        /// The chat form that was activated most recently; it is cleared when the friend list is
        /// brought forward. MESG handling plays the receive sound only for forms other than this
        /// one.
        /// </summary>
        public static ChatForm activeForm;
        /// <summary>
        /// Win32 edit-control message ids: EM_LINEFROMCHAR with wParam -1 returns the line holding
        /// the caret, and EM_LINEINDEX returns the character index where a given line starts.
        /// </summary>
        private const int EM_LINEFROMCHAR = 0xC9;
        private const int EM_LINEINDEX = 0xBB;

        private MainForm main;
        private Friend friend;
        private string chatName;
        /// <summary>
        /// Last text sent from this form, kept so that a MESG event with no payload can echo it as
        /// "&gt; text".
        /// </summary>
        private string sendMessage;
        public ChatNetworkHandle network;
        /// <summary>
        /// Most recent file offer from a RECEIVE event; the /y and /n commands act on it only while
        /// its status is RECEIVE_USER_NOT_SELECT.
        /// </summary>
        public ReceiveFile currentReceiveFile;

        /// <summary>
        /// Holds Friend and FriendChat entries, one per participant id. Adds and removes take a
        /// lock on the list, while counts are read without it.
        /// </summary>
        public List<object> chattingList;

        private MainMenu mainMenu1;
        private Button sendButton;
        private InputPanel inputPanel1;
        private OpenFileDialog openFileDialog;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private Panel panel4;
        private TextBox sendTextBox;
        private TextBox chatTextBox;
        private PictureBox friendStatusPictureBox;
        private Label friendNickLabel;
        private MenuItem friendMenu;
        private MenuItem menuItem2;
        private MenuItem closeMenu;
        private MenuItem saveMenu;
        private MenuItem fileSendMenu;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponentManually must follow InitializeComponent because it adds to panel4
        /// and changes chatTextBox. Initialize needs main and friend set first, because it reads
        /// the display mode and the friend's status.
        /// </summary>
        public ChatForm(MainForm main, Friend friend) {
            InitializeComponent();
            InitializeComponentManually();
            this.main = main;
            this.friend = friend;
            Initialize();

            chattingList = new List<object>();
            // Lines can arrive before the form is shown; BeginInvoke needs the window handle.
            CreateHandle();
        }

        /// <summary>
        /// Replaces any earlier connection, then sends ENTR with ress 200 ms after connecting, and
        /// only then shows the form.
        /// </summary>
        public void StartNetwork(string ip, string port, string ress, bool bRequest) {
            if (network != null)
                network.Dispose();
            network = new ChatNetworkHandle(friend, ip, port);
            System.Threading.Thread.Sleep(200);
            network.SendENTR(ress);
            Show();
        }

        /// <summary>
        /// A participant whose id is not found by Friend.GetFriendByID, built from the id, nick and
        /// name fields of a JOIN or USER event.
        /// </summary>
        public class FriendChat {
            public string id;
            public string nick;
            public string name;
        }

        /// <summary>
        /// Runs on the UI thread; the line text arrives as sender. After appending, it asks the
        /// edit control for the caret line and the start of the next one. It then puts the caret at
        /// the last character and scrolls there, so the newest line stays in view.
        /// </summary>
        private void AddChatLine(object sender, EventArgs e) {
            chatTextBox.Text += (string) sender + "\r\n";
            Microsoft.WindowsCE.Forms.Message m = Microsoft.WindowsCE.Forms.Message.Create(chatTextBox.Handle, EM_LINEFROMCHAR, (IntPtr) (-1), IntPtr.Zero);
            MessageWindow.SendMessage(ref m );
            int i = (int) m.Result;
            m = Microsoft.WindowsCE.Forms.Message.Create(chatTextBox.Handle, EM_LINEINDEX, (IntPtr) (i + 1), IntPtr.Zero );
            MessageWindow.SendMessage(ref m );
            chatTextBox.Select(chatTextBox.Text.Length - 1, 0);
            chatTextBox.ScrollToCaret();
        }
        /// <summary>
        /// Empty strings are dropped. Every other string is queued to the UI thread, so it is shown
        /// after the current handler returns and not at once.
        /// </summary>
        private void Append(string str) {
            if (str == "")
                return;
            BeginInvoke(new EventHandler(AddChatLine), new object[] { str, EventArgs.Empty });
        }
        private void Initialize() {
            chatName = friend.GetShowName(main.howToFriendNameShow);
            friendStatusPictureBox.Image = main.imageUtil.GetStatusImage(friend.status);
            friendNickLabel.Text = chatName;
            Text = chatName + "님과의 대화";
        }
        /// <summary>
        /// Status 'X' means logged out: a notice is printed and input is disabled. Any other status
        /// enables input again. The title, label and status icon are then rebuilt.
        /// </summary>
        public void ChangeStatus() {
            if (friend.status == 'X') {
                Append("대화상대가 로그아웃하였습니다.");
                sendTextBox.Enabled = false;
            } else {
                sendTextBox.Enabled = true;
            }
            Initialize();
        }

        /// <summary>
        /// obj1 is the command name; the meaning of obj2 and obj3 depends on it. JOIN and USER
        /// carry a string[] of id, nick and name. MESG carries the text and the sender id. QUIT
        /// carries an id. SEND and RECEIVE carry a sub-command and a file object.
        /// </summary>
        public void NetworkEvent(object obj1, object obj2, object obj3) {
            string command = (string)obj1;
            if (command == "JOIN" || command == "USER") {
                string[] strs = (string[])obj2;
                // This local friend hides the field of the same name until the JOIN/USER branch
                // ends.
                Friend friend = Friend.GetFriendByID(strs[0]);

                // An id already in the list ends the handler at once, so a repeated JOIN or USER
                // prints nothing and adds no duplicate.
                foreach (object o in chattingList) {
                    if (o is Friend && strs[0] == ((Friend)o).id) {
                        return;
                    } else if (o is FriendChat && strs[0] == ((FriendChat)o).id) {
                        return;
                    }
                }

                if (friend != null) {
                    Append("** " + friend.GetShowName(MainForm.main.howToFriendNameShow) + "님이 들어오셨습니다.");
                    lock (chattingList)
                        chattingList.Add(friend);
                } else {
                    FriendChat fc = new FriendChat();
                    fc.id = strs[0];
                    fc.nick = MainForm.main.GetLocalString(strs[1]);
                    fc.name = strs[2];
                    Append("** " + fc.name + " " + fc.nick + "님이 들어오셨습니다.");
                    lock (chattingList)
                        chattingList.Add(fc);
                }

                // The head count is printed only once there are at least two participants; a
                // one-to-one chat prints none.
                if (chattingList.Count > 1) {
                    Append("** 현재 대화인원 : " + chattingList.Count);
                }
            } else if (command == "MESG") {
                // A null payload stands for the echo of this form's own message, which was saved
                // in sendMessage.
                if (obj2 == null && sendMessage != null)
                    Append("> " + sendMessage);
                else {
                    string msg = (string)obj2;
                    // Only the text after the last "%09" is kept, so "abc%09hi" becomes "hi"; text
                    // without the marker is used whole.
                    int pos = msg.LastIndexOf("%09");
                    if (pos != -1)
                        msg = msg.Substring(msg.LastIndexOf("%09") + 3);
                    // With two or more participants each line is tagged with the sender's name,
                    // looked up by the id in obj3. When no entry matches, the tag stays empty, as
                    // "< [] text".
                    if (chattingList.Count > 1) {
						string name = "";
                        foreach (object o in chattingList) {
							if (o is Friend)
							{
                            if ((string)obj3 == ((Friend)o).id) {
                                name = ((Friend)o).name;
                                break;
							}
                            }else if (o is FriendChat) {
                                if ((string)obj3 == ((FriendChat)o).id) {
                                    name = ((FriendChat)o).name;
                                    break;
								}
							}
						}

						Append("< [" + name + "] " + main.GetLocalString(msg));
                    } else {
						Append("< " + main.GetLocalString(msg));
                    }
                    // Queued to the UI thread because it touches the form and the friend's menu
                    // item. The check mark set here is cleared again by ChatForm_Activated.
                    BeginInvoke(new EventHandler(delegate(object sender, EventArgs e) {
                        if (this != activeForm)
                            main.soundHandle.SoundPlayRecvChat();
                        friend.menu.Checked = true;
                    }));
                }
            } else if (command == "QUIT") {
                // Removing an entry inside foreach is allowed here only because the loop breaks
                // right after it; going on would make the enumerator throw. Entries that are not
                // Friend are cast to FriendChat.
                lock (chattingList)
                foreach (object o in chattingList) {
                    if(o is Friend){
                        Friend friend = (Friend)o;
                        if (friend.id == (string)obj2) {
                            Append("** " + friend.GetShowName(MainForm.main.howToFriendNameShow) + "님이 나가셨습니다.");
                            chattingList.Remove(friend);
                            break;
                        }
                    }else{
                        FriendChat friend = (FriendChat)o;
                        if (friend.id == (string)obj2) {
                            Append("** " + friend.name + " " + friend.nick + "님이 나가셨습니다.");
                            chattingList.Remove(friend);
                            break;
                        }
                    }
                }
                if (chattingList.Count > 1) {
                    Append("** 현재 대화인원 : " + chattingList.Count);
                }
            } else if (command == "SEND") {
                string c = (string)obj2;
                if (c == "WHSP") {

                } else if (c == "NACK") {
                    Append("** 상대방이 " + ((TransferFile)obj3).GetOnlyFilename() + " 파일 받기를 거절하였습니다.");
                } else if (c == "START") {
                    Append("** " + ((TransferFile)obj3).GetOnlyFilename() + " 파일 보내기를 시작하였습니다.");
                } else if (c == "END") {
                    Append("** " + ((TransferFile)obj3).GetOnlyFilename() + " 파일 보내기를 완료하였습니다.");
                } else if (c == "CANCEL") {
                    Append("** 상대방이 " + ((TransferFile)obj3).GetOnlyFilename() + " 파일 받기를 취소하였습니다.");
                }
            } else if (command == "RECEIVE") {
                string c = (string)obj2;
                ReceiveFile rf = (ReceiveFile)obj3;
                if (c == "REQUEST") {
                    Append("** 상대방이 " + rf.GetFilename() + "(" + rf.GetFileSize() + "byte) 파일 받기를 요청했습니다.");
                } else if (c == "START") {
                    Append("** " + rf.GetFilename() + " 받기를 시작하였습니다.");
                } else if (c == "END") {
                    Append("** " + rf.GetFilename() + " 받기를 완료하였습니다.");
                } else if (c == "CANCEL") {
                    Append("** 상대방이 " + rf.GetFilename() + " 파일 보내기를 취소하였습니다.");
                }
                // Every RECEIVE sub-command, START and END included, replaces the pending file
                // that /y and /n act on.
                currentReceiveFile = rf;

            } else if (command == "ERROR") {
                // The message box blocks this handler; the close is posted afterwards so it runs
                // on the UI thread.
                MessageBox.Show((string)obj2);
                BeginInvoke(new EventHandler(delegate(object sender, EventArgs e) {
                    Close();
                }));
            }
        }

        /// <summary>
        /// Returns true when the text was a local command; the input box is then cleared and
        /// nothing is sent. Each command has a Latin form and a Hangul form, the Hangul one being
        /// the letter the same key types in the Korean two-set layout, for example /w and /ㅈ.
        /// </summary>
        private bool ProcessChatCommand() {
            string txt = sendTextBox.Text;
            if (txt == "/?" || txt == "//") {
                Append("** 명령어");
                Append("/w or /ㅈ : 대화방 참가인원");
                Append("/c or /ㅊ : 대화내용 지움");
                Append("/s or /ㄴ : 대화내용 저장");
                Append("/y or /ㅛ : 파일 받기 수락");
                Append("/n or /ㅜ : 파일 받기 거절");
                sendTextBox.Text = "";
                return true;
            } else if (txt == "/w" || txt == "/ㅈ") {
                lock (chattingList)
                foreach (object o in chattingList) {
                    if (o is Friend) {
                        Append("** " + ((Friend)o).name + " " + ((Friend)o).nick + " " + ((Friend)o).id);
                    } else if (o is FriendChat) {
                        Append("** " + ((FriendChat)o).name + " " + ((FriendChat)o).nick + " " + ((FriendChat)o).id);
                    }
                }
                Append("** 총 " + chattingList.Count + " 명");
                sendTextBox.Text = "";
                return true;
            } else if (txt == "/c" || txt == "/ㅊ") {
                chatTextBox.Text = "";
                sendTextBox.Text = "";
                return true;
            } else if (txt == "/s" || txt == "/ㄴ") {
                saveMenu_Click(null, null);
                sendTextBox.Text = "";
                return true;
            } else if (txt == "/y" || txt == "/ㅛ") {
                // Acceptance goes through main.network, while rejection below goes through this
                // form's own network.
                if (currentReceiveFile != null && currentReceiveFile.GetStatus() == FileStatus.RECEIVE_USER_NOT_SELECT)
                    main.network.SendReceiveFileCommand(currentReceiveFile);
                sendTextBox.Text = "";
                return true;
            } else if (txt == "/n" || txt == "/ㅜ") {
                if (currentReceiveFile != null && currentReceiveFile.GetStatus() == FileStatus.RECEIVE_USER_NOT_SELECT) {
                    currentReceiveFile.SetStatus(FileStatus.RECEIVE_USER_REJECT);
                    network.Send(currentReceiveFile.GetNACKCommand());
                    Append("** " + currentReceiveFile.GetFilename() + "받기를 거절하였습니다.");
                    currentReceiveFile = null;
                }
                sendTextBox.Text = "";
                return true;
            }
            return false;
        }

        private void sendButton_Click(object sender, EventArgs e) {
            if (ProcessChatCommand())
                return;

            // Saved first so that the later MESG echo, which has no payload, can print it.
            sendMessage = sendTextBox.Text;
            string msg = main.GetProtocolString(sendMessage);
            friend.chatForm.network.SendChat(msg);
            
            sendTextBox.Text = "";
            sendTextBox.Focus();
        }

        private void sendTextBox_TextChanged(object sender, EventArgs e) {
            if (sendTextBox.Text == "")
                return;
            // A trailing newline means Enter was pressed. The newline ("\r\n", or "\n" where that is
            // the platform's) is cut off, so "hi\r\n" becomes "hi". Setting Text fires this handler
            // again, but the text no longer ends in '\n'.
            if (sendTextBox.Text[sendTextBox.Text.Length - 1] == '\n') {
                sendTextBox.Text = sendTextBox.Text.TrimEnd('\r', '\n');
                sendButton_Click(null, null);
            }
        }
        /// <summary>
        /// Run from Closing. It drops the connection and the friend's link to this form, and
        /// removes the friend from main.chatFriendList, so a new chat builds a new form.
        /// </summary>
        private void Release() {
            if (network != null)
                network.Dispose();
            friend.chatForm = null;
            friend.FinishChatForm();
            main.chatFriendList.Remove(friend);
        }
        private void closeMenu_Click(object sender, EventArgs e) {
            Close();
        }
        private void ChatForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            Release();
        }
        private void friendMenu_Click(object sender, EventArgs e) {
            main.Show();
            main.Focus();
            // Cleared so that messages arriving while the friend list is in front play the receive
            // sound.
            activeForm = null;
        }
        /// <summary>
        /// Marks this form as active so incoming messages play no sound, shows the input panel and
        /// clears the unread check on the friend's menu item.
        /// </summary>
        private void ChatForm_Activated(object sender, EventArgs e) {
            activeForm = this;
            inputPanel1.Enabled = true;
            if (friend.menu.Checked)
                friend.menu.Checked = false;
        }
        private void ChatForm_Load(object sender, EventArgs e) {

        }
        /// <summary>
        /// When the soft input panel opens, panel1 is undocked and cut to the visible desktop
        /// height, and the transcript gets what panel4 and panel3 leave. With a height of 160,
        /// panel4 at 30 and panel3 at 31, the transcript is 99 high and panel2 is 130. Exceptions
        /// are swallowed, so a failed resize leaves the old layout.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, System.EventArgs e) {
            try {
                Rectangle r = inputPanel1.VisibleDesktop;
                if (inputPanel1.Enabled) {
                    panel1.Dock = DockStyle.None;
                    panel1.Size = new System.Drawing.Size(Width, r.Height);
                    chatTextBox.Size = new Size(Width, panel1.Height - panel4.Height - panel3.Height);
                    panel2.Size = new System.Drawing.Size(Width, panel1.Height - panel4.Height);
                    
                } else {
                    panel1.Dock = DockStyle.Fill;
                    panel1.Size = new System.Drawing.Size(Width, Height);
                    panel2.Size = new System.Drawing.Size(Width, panel1.Height - panel4.Height);
                    chatTextBox.Size = new Size(Width, panel1.Height - panel4.Height - panel3.Height);
                }
                chatTextBox.Location = new Point(0, panel3.Height);
            } catch {
            }
        }

        private void saveMenu_Click(object sender, EventArgs e) {
            // Transcripts go to a chat folder beside the running module, named after the friend
            // and main.network.GetDate().
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            path = path + "\\chat";
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = path + "\\" + friend.name + "_" + main.network.GetDate();
            FileStream fs = null;
            StreamWriter sw = null;
            try {
                // CreateNew throws when the file already exists, so a second save with the same
                // name shows the failure message and overwrites nothing.
                fs = new FileStream(path, FileMode.CreateNew);
                sw = new StreamWriter(fs);
                sw.Write(chatTextBox.Text);
                sw.Flush();
                sw.Close();
                MessageBox.Show(path + "에 저장하였습니다.");
            } catch {
                MessageBox.Show("저장하지 못하였습니다.");
            } finally {
                if (fs != null)
                    fs.Close();
                if (sw != null)
                    sw.Close();
            }
        }
        /// <summary>
        /// Pads to two digits: 5 gives "05", 12 gives "12".
        /// </summary>
        private string GetDate(int i) {
            if (i < 10)
                return "0" + i;
            else
                return "" + i;
        }
        private void fileSendMenu_Click(object sender, EventArgs e) {
            // Cleared so the dialog does not open with the previous choice.
            openFileDialog.FileName = "";
            DialogResult res = openFileDialog.ShowDialog();
            if (res == DialogResult.Cancel)
                return;
            string path = openFileDialog.FileName;
            network.SendFILE(path);
            Append("** 파일 보내기를 요청했습니다.");
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a bottom panel holds the input box, a top panel holds the status
        /// header and the transcript, and the menu has a friend-list entry and a submenu with
        /// close, save and send file.
        /// </summary>
        private void InitializeComponent() {
            mainMenu1 = new MainMenu();
            friendMenu = new MenuItem();
            menuItem2 = new MenuItem();
            closeMenu = new MenuItem();
            saveMenu = new MenuItem();
            fileSendMenu = new MenuItem();
            panel1 = new Panel();
            panel4 = new Panel();
            sendTextBox = new TextBox();
            panel2 = new Panel();
            chatTextBox = new TextBox();
            panel3 = new Panel();
            friendStatusPictureBox = new PictureBox();
            friendNickLabel = new Label();
            panel1.SuspendLayout();
            panel4.SuspendLayout();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();

            mainMenu1.MenuItems.Add(friendMenu);
            mainMenu1.MenuItems.Add(menuItem2);

            friendMenu.Text = "친구 목록";
            friendMenu.Click += new EventHandler(friendMenu_Click);

            menuItem2.MenuItems.Add(closeMenu);
            menuItem2.MenuItems.Add(saveMenu);
            menuItem2.MenuItems.Add(fileSendMenu);
            menuItem2.Text = "메뉴";

            closeMenu.Text = "닫기";
            closeMenu.Click += new EventHandler(closeMenu_Click);

            saveMenu.Text = "저장하기";
            saveMenu.Click += new EventHandler(saveMenu_Click);

            fileSendMenu.Text = "파일보내기";
            fileSendMenu.Click += new EventHandler(fileSendMenu_Click);

            panel1.Controls.Add(panel4);
            panel1.Controls.Add(panel2);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(320, 186);

            panel4.Controls.Add(sendTextBox);
            panel4.Dock = DockStyle.Bottom;
            panel4.Location = new Point(0, 156);
            panel4.Name = "panel4";
            panel4.Size = new Size(320, 30);

            sendTextBox.Dock = DockStyle.Left;
            sendTextBox.Location = new Point(0, 0);
            sendTextBox.Multiline = true;
            sendTextBox.Name = "sendTextBox";
            sendTextBox.Size = new Size(266, 30);
            sendTextBox.TabIndex = 0;
            sendTextBox.TextChanged += new EventHandler(sendTextBox_TextChanged);

            panel2.Controls.Add(chatTextBox);
            panel2.Controls.Add(panel3);
            panel2.Dock = DockStyle.Top;
            panel2.Location = new Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(320, 328);

            chatTextBox.Dock = DockStyle.Bottom;
            chatTextBox.Location = new Point(0, 26);
            chatTextBox.Multiline = true;
            chatTextBox.Name = "chatTextBox";
            chatTextBox.Size = new Size(320, 302);
            chatTextBox.TabIndex = 1;

            panel3.Controls.Add(friendStatusPictureBox);
            panel3.Controls.Add(friendNickLabel);
            panel3.Dock = DockStyle.Top;
            panel3.Location = new Point(0, 0);
            panel3.Name = "panel3";
            panel3.Size = new Size(320, 31);

            friendStatusPictureBox.Dock = DockStyle.Left;
            friendStatusPictureBox.Location = new Point(0, 0);
            friendStatusPictureBox.Name = "friendStatusPictureBox";
            friendStatusPictureBox.Size = new Size(41, 31);

            friendNickLabel.Anchor = AnchorStyles.Left;
            friendNickLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            friendNickLabel.Location = new Point(33, 4);
            friendNickLabel.Name = "friendNickLabel";
            friendNickLabel.Size = new Size(278, 31);
            friendNickLabel.Text = "Friend Nick";

            AutoScaleDimensions = new SizeF(131F, 131F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            ClientSize = new Size(320, 186);
            Controls.Add(panel1);
            Menu = mainMenu1;
            Name = "ChatForm";
            Text = "ChatForm";
            Activated += new EventHandler(ChatForm_Activated);
            Closing += new System.ComponentModel.CancelEventHandler(ChatForm_Closing);
            Load += new EventHandler(ChatForm_Load);
            panel1.ResumeLayout(false);
            panel4.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel3.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Adds the controls the layout step does not create: the send button docked right in the
        /// input panel, the soft input panel and the file dialog. It must run after
        /// InitializeComponent, whose controls it changes.
        /// </summary>
        private void InitializeComponentManually() {
            sendButton = new Button();
            inputPanel1 = new InputPanel();
            openFileDialog = new OpenFileDialog();

            sendButton.Dock = DockStyle.Right;
            sendButton.Location = new Point(201, 0);
            sendButton.Name = "sendButton";
            sendButton.Size = new Size(39, 22);
            sendButton.TabIndex = 1;
            sendButton.Text = ">>";
            sendButton.Click += new EventHandler(sendButton_Click);
            panel4.Controls.Add(sendButton);

            inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);
            chatTextBox.ScrollBars = ScrollBars.Vertical;

            // Filter entries come in "label|pattern" pairs separated by '|'; FilterIndex 1 selects
            // the first pair, the .jpg one.
            StringBuilder filter = new StringBuilder();
            filter.Append("JGP (*.jpg)|*.jpg");
            filter.Append("|텍스트 (*.txt)|*.txt");
            filter.Append("|메모 (*.pwi)|*.pwi");
            filter.Append("|MP3 (*.mp3)|*.mp3");
            filter.Append("|AVI (*.avi)|*.avi");
            filter.Append("|WAV (*.wav)|*.wav");
            filter.Append("|ZIP (*.zip)|*.zip");
            filter.Append("|DOC (*.doc)|*.doc");
            filter.Append("|XLS (*.xls)|*.xls");
            filter.Append("|PDF (*.pdf)|*.pdf");
            filter.Append("|CAB (*.cab)|*.cab");
            filter.Append("|EXE (*.exe)|*.exe");
            filter.Append("|DLL (*.dll)|*.dll");
            filter.Append("|모든 파일(*.*)|*.*");
            openFileDialog.FileName = "openFileDialog1";
            openFileDialog.Filter = filter.ToString();
            openFileDialog.FilterIndex = 1;
            openFileDialog.InitialDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            // Puts the nick label one pixel right of the status icon, whatever width the icon has
            // after scaling.
            friendNickLabel.Location = new Point(friendStatusPictureBox.Width + 1, friendNickLabel.Location.Y);
        }
    }
}
