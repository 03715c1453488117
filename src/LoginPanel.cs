/*
 * Login screen for the main form. It lays out ID, password, mail-domain, offline and
 * network-connection controls for a 240 or 480 pixel wide screen, and it has a progress strip. The
 * constructor must receive the main form first, because layout reads that form's width and
 * version. It then fills the inputs from values the main form holds, which PropertyHandle loads
 * from the settings file. The getters expose the typed values, UpdateProgress drives the strip,
 * and the login button calls main.Login. Focus and tap handlers show or hide the soft keyboard.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MateOn;
using Microsoft.WindowsCE.Forms;

namespace MateOn
{
    public class LoginPanel : Panel
    {
        private System.Windows.Forms.ComboBox mailComboBox;
        /// <summary>
        /// Public, unlike the other inputs; holds the part of the login ID before the '@' that
        /// GetID inserts.
        /// </summary>
        public System.Windows.Forms.TextBox id1TextBox;
        private System.Windows.Forms.CheckBox offlineCheckBox;
        private System.Windows.Forms.TextBox pwTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label programLabel;
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Holds the domain after the '@'. Choosing a domain in mailComboBox overwrites it, and
        /// choosing the first entry clears it so a domain can be typed.
        /// </summary>
        private System.Windows.Forms.TextBox id2TextBox;

        /// <summary>
        /// Strip docked to the bottom, with a label above a bar; it stays hidden until
        /// UpdateProgress is called with 0.
        /// </summary>
        private System.Windows.Forms.Panel progressPanel;
        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.ProgressBar progressBar;

        private System.Windows.Forms.CheckBox useConnectCheckBox;

        /// <summary>
        /// Soft input panel; setting Enabled shows or hides the on-screen keyboard, which the focus
        /// and tap handlers below toggle.
        /// </summary>
        private InputPanel keyboardPanel;
        /// <summary>
        /// Created in InitializeComponentManually rather than InitializeComponent, so it exists
        /// before either layout method sets its position.
        /// </summary>
        private Button loginButton;

        /// <summary>
        /// Creates the controls both layouts share and suspends layout. The matching ResumeLayout
        /// calls sit at the end of InitializeComponentQVGA and InitializeComponentVGA, so one of
        /// those must run after this.
        /// </summary>
        private void InitializeComponent()
        {
            this.mailComboBox = new System.Windows.Forms.ComboBox();
            this.progressPanel = new System.Windows.Forms.Panel();
            this.progressLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.id2TextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.programLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.offlineCheckBox = new System.Windows.Forms.CheckBox();
            this.pwTextBox = new System.Windows.Forms.TextBox();
            this.id1TextBox = new System.Windows.Forms.TextBox();
            this.useConnectCheckBox = new System.Windows.Forms.CheckBox();
            this.progressPanel.SuspendLayout();
            this.SuspendLayout();
        }

        /// <summary>
        /// Layout for a 240 pixel wide screen, in fixed columns: labels at x 4, inputs at x 66, and
        /// the domain box, mail list and button at x 153. Every control is added straight to the
        /// panel. The checked offline box and the sample ID and password texts set here are
        /// replaced by the constructor.
        /// </summary>
        private void InitializeComponentQVGA()
        {

            // 
            // mailComboBox
            // 
            this.mailComboBox.Location = new System.Drawing.Point(153, 52);
            this.mailComboBox.Name = "mailComboBox";
            this.mailComboBox.Size = new System.Drawing.Size(80, 22);
            this.mailComboBox.TabIndex = 3;
            // 
            // progressPanel
            // 
            this.progressPanel.Controls.Add(this.progressLabel);
            this.progressPanel.Controls.Add(this.progressBar);
            this.progressPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressPanel.Location = new System.Drawing.Point(0, 233);
            this.progressPanel.Name = "progressPanel";
            this.progressPanel.Size = new System.Drawing.Size(240, 35);
            this.progressPanel.Visible = false;
            // 
            // progressLabel
            // 
            this.progressLabel.BackColor = Color.Transparent;
            this.progressLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.progressLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.progressLabel.Location = new System.Drawing.Point(0, 0);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(240, 16);
            this.progressLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 19);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(240, 16);
            //
            // loginButton
            //
            this.loginButton.Location = new System.Drawing.Point(153, 82);
            this.loginButton.Name = "loginButton";
            this.loginButton.Size = new System.Drawing.Size(80, 26);
            this.loginButton.TabIndex = 5;
            this.loginButton.Text = "로그인";

            // 
            // id2TextBox
            // 
            this.id2TextBox.Location = new System.Drawing.Point(153, 22);
            this.id2TextBox.Name = "id2TextBox";
            this.id2TextBox.Size = new System.Drawing.Size(80, 21);
            this.id2TextBox.TabIndex = 1;
            this.id2TextBox.Text = "nate.com";
            
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(62, 18);
            this.label2.Text = "비밀번호";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 18);
            this.label1.Text = "아이디";
            // 
            // programLabel
            // 
            this.programLabel.Location = new System.Drawing.Point(4, 16);
            this.programLabel.Name = "programLabel";
            this.programLabel.Size = new System.Drawing.Size(70, 18);
            this.programLabel.Text = "MateOn";
            // 
            // versionLabel
            // 
            this.versionLabel.Location = new System.Drawing.Point(0, 0);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(100, 20);
            // 
            // offlineCheckBox
            // 
            this.offlineCheckBox.Checked = true;
            this.offlineCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.offlineCheckBox.Location = new System.Drawing.Point(66, 84);
            this.offlineCheckBox.Name = "offlineCheckBox";
            this.offlineCheckBox.Size = new System.Drawing.Size(80, 26);
            this.offlineCheckBox.TabIndex = 4;
            this.offlineCheckBox.Text = "남몰래";
            // 
            // pwTextBox
            // 
            this.pwTextBox.Location = new System.Drawing.Point(66, 53);
            this.pwTextBox.Name = "pwTextBox";
            this.pwTextBox.PasswordChar = '*';
            this.pwTextBox.Size = new System.Drawing.Size(80, 21);
            this.pwTextBox.TabIndex = 2;
            this.pwTextBox.Text = "password";
            // 
            // id1TextBox
            // 
            this.id1TextBox.Location = new System.Drawing.Point(66, 22);
            this.id1TextBox.Name = "id1TextBox";
            this.id1TextBox.Size = new System.Drawing.Size(80, 21);
            this.id1TextBox.TabIndex = 0;
            this.id1TextBox.Text = "sampleuser";
            // useConnectCheckBox shares TabIndex 0 with id1TextBox here;
            // InitializeComponentManually reassigns the whole tab order afterwards.
            this.useConnectCheckBox.Location = new System.Drawing.Point(66, 114);
            this.useConnectCheckBox.Name = "useConnectCheckBox";
            this.useConnectCheckBox.Size = new System.Drawing.Size(100, 20);
            this.useConnectCheckBox.TabIndex = 0;
            this.useConnectCheckBox.Text = "네트워크 연결";

            this.AutoScroll = true;
            this.Controls.Add(this.programLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.progressPanel);
            this.Controls.Add(this.loginButton);
            this.Controls.Add(this.id2TextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.offlineCheckBox);
            this.Controls.Add(this.pwTextBox);
            this.Controls.Add(this.id1TextBox);
            this.Controls.Add(this.mailComboBox);
            this.Controls.Add(this.useConnectCheckBox);
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Name = "loginPanel";
            this.Size = new System.Drawing.Size(240, 268);
            this.progressPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Layout for a 480 pixel wide screen, at about twice the QVGA sizes. The title row
        /// differs: programLabel and versionLabel sit inside panel3 and panel5 instead of directly
        /// on this panel, and both text inputs start empty.
        /// </summary>
        private void InitializeComponentVGA()
        {
            // 
            // id2TextBox
            // 
            this.id2TextBox.Location = new System.Drawing.Point(305, 102);
            this.id2TextBox.Name = "id2TextBox";
            this.id2TextBox.Size = new System.Drawing.Size(149, 41);
            this.id2TextBox.TabIndex = 10;
            this.id2TextBox.Text = "nate.com";
            
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 102);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 41);
            this.label1.Text = "아이디";
            // 
            // offlineCheckBox
            // 
            this.offlineCheckBox.Location = new System.Drawing.Point(126, 233);
            this.offlineCheckBox.Name = "offlineCheckBox";
            this.offlineCheckBox.Size = new System.Drawing.Size(168, 50);
            this.offlineCheckBox.TabIndex = 15;
            this.offlineCheckBox.Text = "남몰래";
            // 
            // progressPanel
            // 
            this.progressPanel.Controls.Add(this.progressLabel);
            this.progressPanel.Controls.Add(this.progressBar);
            this.progressPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressPanel.Location = new System.Drawing.Point(0, 475);
            this.progressPanel.Name = "progressPanel";
            this.progressPanel.Size = new System.Drawing.Size(480, 61);
            this.progressPanel.Visible = false;
            // 
            // progressLabel
            // 
            this.progressLabel.BackColor = Color.Transparent;
            this.progressLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.progressLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.progressLabel.Location = new System.Drawing.Point(0, 0);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new System.Drawing.Size(480, 31);
            this.progressLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 34);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(480, 27);
            //
            // loginButton
            //
            this.loginButton.Location = new System.Drawing.Point(305, 233);
            this.loginButton.Name = "loginButton";
            this.loginButton.Size = new System.Drawing.Size(149, 50);
            this.loginButton.TabIndex = 16;
            this.loginButton.Text = "로그인";

            // 
            // pwTextBox
            // 
            this.pwTextBox.Location = new System.Drawing.Point(136, 167);
            this.pwTextBox.Name = "pwTextBox";
            this.pwTextBox.PasswordChar = '*';
            this.pwTextBox.Size = new System.Drawing.Size(142, 41);
            this.pwTextBox.TabIndex = 11;
            this.pwTextBox.Text = "";
            // 
            // id1TextBox
            // 
            this.id1TextBox.Location = new System.Drawing.Point(136, 102);
            this.id1TextBox.Name = "id1TextBox";
            this.id1TextBox.Size = new System.Drawing.Size(142, 41);
            this.id1TextBox.TabIndex = 6;
            this.id1TextBox.Text = "";
            // 
            // mailComboBox
            // 
            this.mailComboBox.Location = new System.Drawing.Point(305, 167);
            this.mailComboBox.Name = "mailComboBox";
            this.mailComboBox.Size = new System.Drawing.Size(149, 41);
            this.mailComboBox.TabIndex = 14;

            this.useConnectCheckBox.Location = new System.Drawing.Point(126, 296);
            this.useConnectCheckBox.Name = "useConnectCheckBox";
            this.useConnectCheckBox.Size = new System.Drawing.Size(189, 49);
            this.useConnectCheckBox.TabIndex = 7;
            this.useConnectCheckBox.Text = "네트워크 연결";

            // panel3 spans the title row. panel5 is docked to its right edge (147 of 324 px) and
            // holds versionLabel docked to its bottom, while programLabel is docked left and 172
            // px wide.
            this.panel3.Controls.Add(this.panel5);
            this.panel3.Controls.Add(programLabel);
            this.panel3.Location = new System.Drawing.Point(95, 32);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(324, 31);
            this.panel5.Controls.Add(versionLabel);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel5.Location = new System.Drawing.Point(177, 0);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(147, 31);

            this.versionLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.versionLabel.Location = new System.Drawing.Point(0, 6);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(147, 25);
            // Reads the version from the instance field main, so the constructor must assign main
            // before layout runs.
            this.versionLabel.Text = main.Version;

            this.programLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.programLabel.Location = new System.Drawing.Point(0, 0);
            this.programLabel.Name = "programLabel";
            this.programLabel.Size = new System.Drawing.Size(172, 31);
            this.programLabel.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.programLabel.ForeColor = Color.Blue;
            this.programLabel.Text = "MateOn";
            this.programLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            
            this.label2.Location = new System.Drawing.Point(3, 167);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(127, 41);
            this.label2.Text = "비밀번호";

            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.id2TextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.offlineCheckBox);
            this.Controls.Add(this.progressPanel);
            this.Controls.Add(this.loginButton);
            this.Controls.Add(this.pwTextBox);
            this.Controls.Add(this.id1TextBox);
            this.Controls.Add(this.mailComboBox);
            this.Controls.Add(this.useConnectCheckBox);
            this.Location = new System.Drawing.Point(0, 52);
            this.progressPanel.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.ResumeLayout(false);

            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Name = "loginPanel";
            this.Size = new System.Drawing.Size(240, 268);
        }

        /// <summary>
        /// Creates the button and keyboard panel and picks a layout from the main form's width. It
        /// then wires the event handlers, fills the mail list and sets one tab order that both
        /// layouts share.
        /// </summary>
        private void InitializeComponentManually()
        {
            this.loginButton = new Button();
            this.keyboardPanel = new InputPanel();
            if (MainForm.main.Width == 240)
            {
                // Every input control is shifted down by this many pixels to leave room for the
                // title row placed at y 10 below; for example, id1TextBox moves from y 22 to y 42.
                int margin = 20;
                InitializeComponentQVGA();
                this.programLabel.Font = new Font("Tahoma", 11F, FontStyle.Bold);
                this.programLabel.ForeColor = Color.Blue;
                this.programLabel.Text = "MateOn";
                this.programLabel.TextAlign = ContentAlignment.TopCenter;
                this.versionLabel.Location = new Point(4, 10);
                this.versionLabel.Font = new Font("Tahoma", 9F, FontStyle.Bold);
                this.versionLabel.Text = main.Version;
                this.versionLabel.TextAlign = ContentAlignment.TopCenter;
                // The version label is 40 px wide and as tall as the title label (18 px); its
                // width enters the centring sum on the next line.
                this.versionLabel.Size = new System.Drawing.Size(40, this.programLabel.Size.Height);
                // Centres title plus version as one block. With main.Width 240, title width 70 and
                // version width 40, x = (240 - 70 - 40) / 2 = 65, and the version label then
                // starts at 65 + 70 = 135.
                this.programLabel.Location = new System.Drawing.Point((main.Width - programLabel.Size.Width - versionLabel.Size.Width) / 2, 10);
                this.versionLabel.Location = new Point(this.programLabel.Location.X + this.programLabel.Size.Width, 13);
                this.label1.Location = new Point(this.label1.Location.X, this.label1.Location.Y + margin);
                this.id1TextBox.Location = new Point(this.id1TextBox.Location.X, this.id1TextBox.Location.Y + margin);
                this.id2TextBox.Location = new Point(this.id2TextBox.Location.X, this.id2TextBox.Location.Y + margin);
                this.label2.Location = new Point(this.label2.Location.X, this.label2.Location.Y + margin);
                this.pwTextBox.Location = new Point(this.pwTextBox.Location.X, this.pwTextBox.Location.Y + margin);
                this.mailComboBox.Location = new Point(this.mailComboBox.Location.X, this.mailComboBox.Location.Y + margin);
                this.offlineCheckBox.Location = new Point(this.offlineCheckBox.Location.X, this.offlineCheckBox.Location.Y + margin);
                this.loginButton.Location = new Point(this.loginButton.Location.X, this.loginButton.Location.Y + margin);
                this.useConnectCheckBox.Location = new Point(this.useConnectCheckBox.Location.X, this.useConnectCheckBox.Location.Y + margin);
            }
            else if (MainForm.main.Width == 480)
            {
                InitializeComponentVGA();
            }
            else
            {
                // Any width other than 240 or 480 resizes the main form to 480 x 640 and then uses
                // the VGA layout.
                MainForm.main.Width = 480;
                MainForm.main.Height = 640;
                InitializeComponentVGA();
            }

            // Handlers are attached after layout. SelectedIndexChanged is attached before
            // SelectedIndex is set below, so that selection also fills id2TextBox.
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.loginPanel_MouseDown);
            this.mailComboBox.SelectedIndexChanged += new System.EventHandler(this.mailComboBox_SelectedIndexChanged);
            this.mailComboBox.GotFocus += new System.EventHandler(this.mailComboBox_GotFocus);

            this.id2TextBox.GotFocus += new System.EventHandler(this.id2TextBox_GotFocus);
            this.offlineCheckBox.GotFocus += new System.EventHandler(this.offlineCheckBox_GotFocus);
            this.pwTextBox.GotFocus += new System.EventHandler(this.pwTextBox_GotFocus);
            this.id1TextBox.GotFocus += new System.EventHandler(this.idTextBox_GotFocus);

            this.useConnectCheckBox.CheckedChanged += new System.EventHandler(this.useConnectCheckBox_CheckedChanged);

            this.loginButton.Click += new System.EventHandler(this.loginButton_Click);
            this.loginButton.GotFocus += new System.EventHandler(this.loginButton_GotFocus);
            // 
            // mailComboBox
            // 
            this.mailComboBox.Items.Add("직접입력");
            this.mailComboBox.Items.Add("nate.com");
            this.mailComboBox.Items.Add("lycos.co.kr");
            this.mailComboBox.Items.Add("netsgo.com");
            this.mailComboBox.Items.Add("empal.com");
            this.mailComboBox.Items.Add("hanmail.net");
            this.mailComboBox.Items.Add("naver.com");
            this.mailComboBox.Items.Add("yahoo.co.kr");
            this.mailComboBox.Items.Add("paran.com");
            this.mailComboBox.Items.Add("hotmail.com");
            this.mailComboBox.Items.Add("dreamwiz.com");
            // Selects "nate.com". The constructor later overwrites id2TextBox with the saved
            // domain, so the list selection and the text box can differ.
            this.mailComboBox.SelectedIndex = 1;
            // Both layouts set their own TabIndex values, the VGA ones in a different order. These
            // lines give both layouts the order ID, domain, password, mail list, offline, login,
            // connection.
            this.id1TextBox.TabIndex = 0;
            this.id2TextBox.TabIndex = 1;
            this.pwTextBox.TabIndex = 2;
            this.mailComboBox.TabIndex = 3;
            this.offlineCheckBox.TabIndex = 4;
            this.loginButton.TabIndex = 5;
            this.useConnectCheckBox.TabIndex = 6;
        }

        /// <summary>
        /// Owner form. Layout reads its Width and Version, and it is later used for Login and the
        /// connection setting.
        /// </summary>
        MainForm main = null;
        /// <summary>
        /// Title-row containers used only by the VGA layout; they are created as field initializers
        /// because InitializeComponent does not create them.
        /// </summary>
        private Panel panel3 = new Panel();
        private Panel panel5 = new Panel();
        /// <summary>
        /// main is stored before InitializeComponent and InitializeComponentManually run, because
        /// layout reads main.Width and main.Version.
        /// </summary>
        public LoginPanel(MainForm main)
        {
            this.main = main;
            InitializeComponent();
            InitializeComponentManually();
            
            // The box starts unchecked regardless of what the QVGA layout set.
            offlineCheckBox.Checked = false;

            // Fills the inputs from the main form's id1, id2, pw and useDefaultConnect, the fields
            // that PropertyHandle fills from the settings file; the layout's sample texts are
            // replaced here.
            id1TextBox.Text = main.id1;
            id2TextBox.Text = main.id2;
            pwTextBox.Text = main.pw;
            // Setting Checked can raise useConnectCheckBox_CheckedChanged, which only writes this
            // same value back to main.
            useConnectCheckBox.Checked = main.useDefaultConnect;
        }

        /// <summary>
        /// value doubles as a command: 0 shows the strip, 100 hides it, -1 leaves the bar where it
        /// is, and a null str keeps the current label. For example, ("Connecting", 0) shows the
        /// strip at 0, (null, 40) moves only the bar, and ("Done", 100) fills the bar and hides the
        /// strip. Any other value must lie within the bar's range, which is 0 to 100 by default.
        /// </summary>
        public void UpdateProgress(string str, int value)
        {
            if (value == 0)
            {
                progressPanel.Visible = true;
            }
            else if (value == 100)
            {
                progressPanel.Visible = false;
            }
            if (str != null)
                progressLabel.Text = str;
            if (value != -1)
                progressBar.Value = value;
            // Refresh repaints both controls at once instead of waiting for the next paint
            // message.
            progressBar.Refresh();
            progressLabel.Refresh();
        }

        public string GetID()
        {
            return id1TextBox.Text + "@" + id2TextBox.Text;
        }

        public string GetID1()
        {
            return id1TextBox.Text;
        }

        public string GetID2()
        {
            return id2TextBox.Text;
        }

        public string GetPW()
        {
            return pwTextBox.Text;
        }

        public bool GetOfflineLogin()
        {
            return offlineCheckBox.Checked;
        }

        /// <summary>
        /// Writes Enabled only when it changes; HideKeyboard below does the reverse.
        /// </summary>
        private void ShowKeyboard()
        {
            if (!keyboardPanel.Enabled)
                keyboardPanel.Enabled = true;
        }

        private void HideKeyboard()
        {
            if (keyboardPanel.Enabled)
                keyboardPanel.Enabled = false;
        }


        /// <summary>
        /// The text inputs (ID, domain, password) bring up the keyboard when they get focus.
        /// </summary>
        private void idTextBox_GotFocus(object sender, EventArgs e)
        {
            ShowKeyboard();
        }

        private void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
            HideKeyboard();
        }

        private void id2TextBox_GotFocus(object sender, EventArgs e)
        {
            ShowKeyboard();
        }

        private void pwTextBox_GotFocus(object sender, EventArgs e)
        {
            ShowKeyboard();
        }

        /// <summary>
        /// Controls that take no typing, and a tap on the panel itself, hide the keyboard.
        /// </summary>
        private void offlineCheckBox_GotFocus(object sender, EventArgs e)
        {
            HideKeyboard();
        }

        private void loginPanel_MouseDown(object sender, MouseEventArgs e)
        {
            HideKeyboard();
        }

        /// <summary>
        /// Left empty: giving focus to the mail list leaves the keyboard in whatever state it was.
        /// </summary>
        private void mailComboBox_GotFocus(object sender, EventArgs e)
        {
        }

        private void loginButton_GotFocus(object sender, EventArgs e)
        {
            HideKeyboard();
        }

        /// <summary>
        /// Hides the keyboard first, then leaves the login itself to main.Login.
        /// </summary>
        private void loginButton_Click(object sender, EventArgs e)
        {
            HideKeyboard();
            main.Login();
        }

        private void mailComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 clears the domain box so a domain can be typed; any other index copies that
            // entry's text.
            if (mailComboBox.SelectedIndex == 0)
            {
                id2TextBox.Text = "";
            }
            else
            {
                id2TextBox.Text = mailComboBox.SelectedItem.ToString();
            }
        }

        private void useConnectCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Writes straight through to the main form, where PropertyHandle.SaveProperty stores
            // it as "true" or "false".
            main.useDefaultConnect = useConnectCheckBox.Checked;
        }
    }
}
