/*
 * Lets the user edit the logged-in user's nick. Each time the form is activated, it turns on the
 * soft input panel and fills the text box from Entity.User.LoginUser.nick. Picking a sample from
 * the combo box builds a nick from the last two characters of the user's name. The apply menu
 * writes the text back, calls main.NickChange and then main.network.ChangeUserNick, and hides the
 * form. Cancel and Closing only hide it, and Closing also turns the input panel off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace MateOn {
	public class ChangeNickForm : System.Windows.Forms.Form {
		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.TextBox nickTextBox;
		private System.Windows.Forms.MenuItem changeMenu;
		private System.Windows.Forms.MenuItem cancelMenu;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox sampleComboBox;
		private MainForm main;

		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.changeMenu = new System.Windows.Forms.MenuItem();
			this.cancelMenu = new System.Windows.Forms.MenuItem();
			this.nickTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.sampleComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.changeMenu);
			this.mainMenu1.MenuItems.Add(this.cancelMenu);
			// 
			// changeMenu
			// 
			this.changeMenu.Text = "적용";
			this.changeMenu.Click += new System.EventHandler(this.changeMenu_Click);
			// 
			// cancelMenu
			// 
			this.cancelMenu.Text = "취소";
			this.cancelMenu.Click += new System.EventHandler(this.cancelMenu_Click);
			// 
			// nickTextBox
			// 
			this.nickTextBox.Location = new System.Drawing.Point(33, 63);
			this.nickTextBox.Name = "nickTextBox";
			this.nickTextBox.Size = new System.Drawing.Size(186, 21);
			this.nickTextBox.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(15, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.Text = "대화명";
			// 
			// sampleComboBox
			// 
			this.sampleComboBox.Location = new System.Drawing.Point(34, 112);
			this.sampleComboBox.Name = "sampleComboBox";
			this.sampleComboBox.Size = new System.Drawing.Size(185, 22);
			this.sampleComboBox.TabIndex = 1;
			this.sampleComboBox.SelectedIndexChanged += new System.EventHandler(this.sampleComboBox_SelectedIndexChanged);
			// 
			// ChangeNickForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.sampleComboBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.nickTextBox);
			this.Menu = this.mainMenu1;
			this.Name = "ChangeNickForm";
			this.Text = "대화명 변경";
			this.Activated += new System.EventHandler(this.ChangeNickForm_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ChangeNickForm_Closing);
			this.Load += new System.EventHandler(this.ChangeNickForm_Load);
			this.ResumeLayout(false);
		}

		private void InitializeComponentManually() {
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
		}
		#endregion
		
		private System.ComponentModel.IContainer components = null;

		public ChangeNickForm(MainForm main) {
			this.main = main;
			InitializeComponent();
			// Creates inputPanel1, which the Activated and Closing handlers use.
			InitializeComponentManually();

			// The order of these items matters: index 1 and index 2 are the cases handled in
			// sampleComboBox_SelectedIndexChanged, and index 0 leaves the text box unchanged.
			sampleComboBox.Items.Add("");
			sampleComboBox.Items.Add("[이름]");
			sampleComboBox.Items.Add("[이름] PDA로 접속중");
		}

		private void ChangeNickForm_Load(object sender, EventArgs e) {
		}

		private void changeMenu_Click(object sender, EventArgs e) {
			// The nick is stored before the two calls below, and neither call receives it as an
			// argument.
			Entity.User.LoginUser.nick = nickTextBox.Text;
			main.NickChange();
			main.network.ChangeUserNick();
			Hide();
		}

		private void cancelMenu_Click(object sender, EventArgs e) {
			Hide();
		}

		private void ChangeNickForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			inputPanel1.Enabled = false;
			Hide();
		}

		private void ChangeNickForm_Activated(object sender, EventArgs e) {
			inputPanel1.Enabled = true;
			nickTextBox.Text = Entity.User.LoginUser.nick;
		}

		private void sampleComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			int idx = sampleComboBox.SelectedIndex;
			if (idx == 1) {
				// Takes the last two characters of the name, so "ABCD" gives "[CD]". Math.Max
				// keeps a shorter name whole, so "A" becomes Substring(0) and gives "[A]".
				nickTextBox.Text = "[" + Entity.User.LoginUser.name.Substring(Math.Max(0, Entity.User.LoginUser.name.Length - 2)) + "]";
			} else if (idx == 2) {
				nickTextBox.Text = "[" + Entity.User.LoginUser.name.Substring(Math.Max(0, Entity.User.LoginUser.name.Length - 2)) + "] PDA로 접속중";
			}
		}
	}
}
