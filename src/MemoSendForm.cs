/*
 * Lets the user write a memo to one friend. SetFriend must be called before the form is shown, to
 * set the recipient and clear the old text. Sending builds a Memo, passes it to
 * main.network.SendMemo and closes the form. The text box is resized when the soft input panel
 * opens or closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using MateOn.Entity;

namespace MateOn {
    public class MemoSendForm : Form {
		private MainForm main;
        private MateOn.Entity.Friend friend;

		/// <summary>
		/// Holds the last memo sent from this form and stays set after the form closes.
		/// </summary>
		public MateOn.Entity.Memo memo;

        private MainMenu mainMenu1;
        private InputPanel inputPanel1;
        private MenuItem sendMenu;
        private MenuItem cancelMenu;
        private Panel panel1;
        private TextBox sendTextBox;
        private Label friendLabel;
        private System.ComponentModel.IContainer components = null;

        public MemoSendForm(MainForm main) {
			this.main = main;
            InitializeComponent();
            InitializeComponentManually();
        }
		/// <summary>
		/// Resets the text and title, so one form can be used again for another recipient.
		/// </summary>
		public void SetFriend(Friend friend) {
            this.friend = friend;
            friendLabel.Text = "수신 : " + friend.GetShowName();
            sendTextBox.Text = "";
            Text = "쪽지 쓰기";
        }

        private void MemoSendForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            inputPanel1.Enabled = false;
        }

        private void MemoSendForm_Activated(object sender, EventArgs e) {
            inputPanel1.Enabled = true;
        }

        private void cancelMenu_Click(object sender, EventArgs e) {
            Close();
        }

        private void sendMenu_Click(object sender, EventArgs e) {
            // Text that is empty or only whitespace is refused with a message, and the form stays
            // open.
            if (sendTextBox.Text.Trim() == "") {
                MessageBox.Show("내용이 없습니다.");
            } else {
                memo = new Memo();
                memo.friend = friend;
                memo.content = sendTextBox.Text;
                main.network.SendMemo(memo);
                Close();	
            }
        }

        /// <summary>
        /// While the input panel is open, panel1 takes the visible desktop height and the text box
        /// fills it below the label. Exceptions are swallowed.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, System.EventArgs e) {
            try {
                Rectangle r = inputPanel1.VisibleDesktop;
                if (inputPanel1.Enabled) {
                    panel1.Dock = DockStyle.None;
                    panel1.Size = new System.Drawing.Size(Width, r.Height);
                    sendTextBox.Size = new Size(Width, panel1.Height - friendLabel.Height);
                } else {
                    panel1.Dock = DockStyle.Fill;
                    panel1.Size = new System.Drawing.Size(Width, Height);
                    sendTextBox.Size = new Size(Width, panel1.Height - friendLabel.Height);
                }
            } catch {
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            mainMenu1 = new MainMenu();
            sendMenu = new MenuItem();
            cancelMenu = new MenuItem();
            panel1 = new Panel();
            sendTextBox = new TextBox();
            friendLabel = new Label();
            panel1.SuspendLayout();
            SuspendLayout();

            mainMenu1.MenuItems.Add(sendMenu);
            mainMenu1.MenuItems.Add(cancelMenu);

            sendMenu.Text = "보내기";
            sendMenu.Click += new EventHandler(sendMenu_Click);

            cancelMenu.Text = "취소";
            cancelMenu.Click += new EventHandler(cancelMenu_Click);

            panel1.Controls.Add(sendTextBox);
            panel1.Controls.Add(friendLabel);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(320, 186);

            sendTextBox.Dock = DockStyle.Bottom;
            sendTextBox.Location = new Point(0, -148);
            sendTextBox.Multiline = true;
            sendTextBox.Name = "sendTextBox";
            sendTextBox.Size = new Size(320, 334);
            sendTextBox.TabIndex = 2;

            friendLabel.Dock = DockStyle.Top;
            friendLabel.Location = new Point(0, 0);
            friendLabel.Name = "friendLabel";
            friendLabel.Size = new Size(320, 27);

            AutoScaleDimensions = new SizeF(131F, 131F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            ClientSize = new Size(320, 186);
            Controls.Add(panel1);
            Menu = mainMenu1;
            Name = "MemoSendForm";
            Text = "MemoSendForm";
            Activated += new EventHandler(MemoSendForm_Activated);
            Closing += new System.ComponentModel.CancelEventHandler(MemoSendForm_Closing);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        private void InitializeComponentManually() {
            inputPanel1 = new InputPanel();
            inputPanel1.EnabledChanged += new EventHandler(inputPanel1_EnabledChanged);
            sendTextBox.ScrollBars = ScrollBars.Vertical;
            // Fills the panel below the label: 186 minus 27 gives a height of 159 at design size.
            sendTextBox.Size = new Size(panel1.Width, panel1.Height - friendLabel.Height);
        }
    }
}
