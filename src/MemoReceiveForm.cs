/*
 * Shows one received memo: sender, a formatted timestamp and the content in a scrolling text box.
 * The reply menu hands the sender to the main form's MemoReply and closes, and the close menu only
 * closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using MateOn.Entity;

namespace MateOn
{
	/// <summary>
	/// Summary description for MemoReceiveForm.
	/// </summary>
	public class MemoReceiveForm : System.Windows.Forms.Form
	{
		#region Fields

		private MainForm main;
    private MainMenu mainMenu1;
		private InputPanel inputPanel1;
    private System.Windows.Forms.MenuItem replyMenu;
    private System.Windows.Forms.MenuItem closeMenu;
    private System.Windows.Forms.Label friendNickLabel;
		private System.Windows.Forms.TextBox memoTextBox;
    private MateOn.Entity.Memo memo;
		private System.ComponentModel.IContainer components = null;
		#endregion

		#region 생성자(Constructor)
		
		/// <summary>
		/// Controls must exist before Initialize fills them, so the order is designer setup, manual
		/// setup, then Initialize.
		/// </summary>
		public MemoReceiveForm(MainForm main, Memo memo)
		{
			this.main = main;
			this.memo = memo;

			InitializeComponent();
      InitializeComponentManually();

			Initialize();
		}
		#endregion
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
    private void InitializeComponent()
    {
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.replyMenu = new System.Windows.Forms.MenuItem();
      this.closeMenu = new System.Windows.Forms.MenuItem();
      this.friendNickLabel = new System.Windows.Forms.Label();
      this.memoTextBox = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.Add(this.replyMenu);
      this.mainMenu1.MenuItems.Add(this.closeMenu);
      // 
      // replyMenu
      // 
      this.replyMenu.Text = "답장";
      this.replyMenu.Click += new System.EventHandler(this.replyMenu_Click);
      // 
      // closeMenu
      // 
      this.closeMenu.Text = "닫기";
      this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
      // 
      // friendNickLabel
      // 
      this.friendNickLabel.Dock = System.Windows.Forms.DockStyle.Top;
      this.friendNickLabel.Location = new System.Drawing.Point(0, 0);
      this.friendNickLabel.Name = "friendNickLabel";
      this.friendNickLabel.Size = new System.Drawing.Size(240, 20);
      // 
      // memoTextBox
      // 
      this.memoTextBox.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.memoTextBox.Location = new System.Drawing.Point(0, 23);
      this.memoTextBox.Multiline = true;
      this.memoTextBox.Name = "memoTextBox";
      this.memoTextBox.Size = new System.Drawing.Size(240, 245);
      this.memoTextBox.TabIndex = 1;
      // 
      // MemoReceiveForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(240, 268);
      this.Controls.Add(this.memoTextBox);
      this.Controls.Add(this.friendNickLabel);
      this.Menu = this.mainMenu1;
      this.Name = "MemoReceiveForm";
      this.Text = "MemoReceiveForm";
      this.ResumeLayout(false);

    }

    private void InitializeComponentManually()
    {
      this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();

      // memo text box
      this.memoTextBox.ScrollBars = ScrollBars.Vertical;
      // Makes the text box fill the form below the label; with a height of 268 and a label of 20
      // it gets 248.
      this.memoTextBox.Size = new Size(Width, Height - friendNickLabel.Height);
    }
		#endregion

		#region 폼 초기화(Initialization)
		private void Initialize()
		{
			this.Text = memo.friend.GetShowName() + "님의 쪽지";
			this.friendNickLabel.Text = "발신 : " + memo.friend.GetShowName();

			string str = "발신 : " + memo.friend.name + " (" + memo.friend.id + ")\r\n";
			
			// The date must be at least 14 characters: positions 0-3, 4-5 and 6-7 are joined with
			// dashes, then 8-9, 10-11 and 12-13 with colons. A shorter string makes Substring
			// throw.
			string dateStr = memo.date.Substring(0, 4) + "-";
			dateStr		  += memo.date.Substring(4, 2) + "-";
			dateStr		  += memo.date.Substring(6, 2) + " ";
			dateStr		  += memo.date.Substring(8, 2) + ":";
			dateStr		  += memo.date.Substring(10, 2) + ":";
			dateStr	      += memo.date.Substring(12, 2) + "";

			str += "시간 : " + dateStr + "\r\n";
			str += "내용\r\n";
			str += memo.content;
			this.memoTextBox.Text = str;

			// Any exception from disabling the input panel is ignored so the memo still shows.
			try
			{
				this.inputPanel1.Enabled = false;
			}
			catch
			{
			}
		}
		
		#endregion

		private void closeMenu_Click(object sender, System.EventArgs e)
		{
			this.Close();	
		}

		private void replyMenu_Click(object sender, System.EventArgs e)
		{
			this.main.MemoReply(memo.friend);
			this.Close();
		}
	}
}
