/*
 * Shows one friend's profile as text in a multiline text box that fills the window, with a second
 * menu item that hides the form. The caller constructs the form with the main form, fills it
 * through SetFriend and shows it. Because it is hidden rather than closed, the same instance can
 * be filled and shown again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MateOn;
using MateOn.Entity;

namespace MateOn
{
    public class ProfileViewForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TextBox profileTextBox;
        private MenuItem menuItem1;
        private MenuItem closeMenu;

        MainForm main = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.profileTextBox = new System.Windows.Forms.TextBox();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.closeMenu = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.closeMenu);
            // 
            // profileTextBox
            // 
            this.profileTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.profileTextBox.Location = new System.Drawing.Point(0, 0);
            this.profileTextBox.Multiline = true;
            this.profileTextBox.Name = "profileTextBox";
            this.profileTextBox.Size = new System.Drawing.Size(240, 268);
            this.profileTextBox.TabIndex = 0;
            // 
            // menuItem1
            // 
            this.menuItem1.Text = " ";
            // 
            // closeMenu
            // 
            this.closeMenu.Text = "닫기";
            this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
            // 
            // ProfileViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.profileTextBox);
            this.Menu = this.mainMenu1;
            this.Name = "ProfileViewForm";
            this.Text = "MateOn";
            this.Activated += new System.EventHandler(this.ProfileViewForm_Activated);
            this.Closing += new CancelEventHandler(this.ProfileViewForm_Closing);
            this.ResumeLayout(false);

        }
        #endregion

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;


        public ProfileViewForm(MainForm main)
        {
            this.main = main;
            InitializeComponent();
        }

        

        /// <summary>
        /// Builds one text block with a blank line after each field. The birthday is followed by
        /// "(-)" when bLunar is true and "(+)" otherwise, and the last line, the address from
        /// GetCYURL, has no line break after it.
        /// </summary>
        public void SetFriend(Friend friend)
        {
            string str = "";
            str += "이름   : " + friend.name + "\r\n\r\n";
            str += "ID     : " + friend.id + "\r\n\r\n";
            str += "대화명 : " + friend.nick + "\r\n\r\n";
            str += "생일   : " + friend.birthday + " (" + (friend.bLunar ? "-" : "+") + ")\r\n\r\n";
            str += "핸드폰 : " + friend.phone + "\r\n\r\n";
            str += "e메일  : " + friend.email + "\r\n\r\n";
            str += "싸이   : " + friend.GetCYURL();
            profileTextBox.Text = str;

        }

        private void ProfileViewForm_Closing(object sender, CancelEventArgs e)
        {
        }

        private void ProfileViewForm_Activated(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Hide keeps the form undisposed, so SetFriend and Show can be called on it again.
        /// </summary>
        private void closeMenu_Click(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
