/*
 * A Windows Forms screen that lists outgoing and incoming file transfers in a two-root tree and
 * shows the selected transfer's details and progress. Selecting a child node finds its transfer by
 * the node's index in FileTransferManager's send or receive list, marks only that transfer with
 * bReportForm, and fills the status box. Updates from other threads go through SetValue, which
 * queues ChangeProgress or ChangeStatus onto the UI thread. The menu actions (cancel, start
 * receiving, reject, close) act on that selected transfer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace MateOn
{
	/// <summary>
	/// Summary description for FileTransferForm.
	/// </summary>
	public class FileTransferForm : System.Windows.Forms.Form
	{
		#region Fields
		
		/// <summary>
		/// Owner form whose network object sends the cancel command.
		/// </summary>
		private MainForm main;

		/// <summary>
		/// Root nodes for sends and receives; their child order must match FileTransferManager's
		/// sendFileList and receiveFileList, because children are matched to transfers by position.
		/// </summary>
		public TreeNode sendNode, receiveNode;
	
		/// <summary>
		/// Transfer behind the selected child node; null when nothing or a root node is selected.
		/// </summary>
		private TransferFile selectedFile;
		#endregion

		#region 디자이너 생성 코드

		private MainMenu mainMenu1;
		private Panel panel1;
		private Panel panel2;
		private Panel panel3;
		private TextBox statusTextBox;
		private Panel progressPanel;
		private Label progressLabel;
		private ProgressBar progressBar;
		private TreeView fileTreeView;
		private MenuItem cancelMenu;
		private MenuItem menuMenu;
		private MenuItem receiveStartMenu;
		private MenuItem receiveRejectMenu;
		private MenuItem closeMenu;
 
 		private System.ComponentModel.IContainer components = null;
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
		#region 생성자(Constructor)
		public FileTransferForm(MainForm main)
		{
			this.main = main;

			// Required for Windows Form Designer support
			InitializeComponent();

			// The roots are added after InitializeComponent, because fileTreeView does not exist
			// before it runs.
			sendNode = new TreeNode();
			sendNode.Text = "보내는 파일";
			receiveNode = new TreeNode();
			receiveNode.Text= "받는 파일";
			fileTreeView.Nodes.Add(sendNode);
			fileTreeView.Nodes.Add(receiveNode);
			fileTreeView.ExpandAll();

			fileTreeView.Focus();
		}
		#endregion

    
		#region 진행이벤트(Progress Event)
		/// <summary>
		/// A value of 0 shows the progress panel and 100 hides it; a null str keeps the label text
		/// and -1 keeps the bar value, so callers can update just one of them.
		/// </summary>
		public void UpdateProgress(string str, int value)
		{
			if(value == 0 )
			{
				progressPanel.Visible = true;
			}
			else if( value == 100)
			{
				progressPanel.Visible = false;
			}

			if(str != null)
				this.progressLabel.Text = str;
			if(value != -1)
				this.progressBar.Value = value;

			// Refresh repaints the bar and label at once instead of waiting for the next paint.
			this.progressBar.Refresh();
			this.progressLabel.Refresh();
		}
		#endregion
		
		
    #region private void fileTreeView_AfterSelect(object sender, TreeViewEventArgs e)
    private void fileTreeView_AfterSelect(object sender, TreeViewEventArgs e)
    {
			TreeNode node = fileTreeView.SelectedNode;
			if(node == this.sendNode)
			{
				progressLabel.Text = "보내는 파일";
				selectedFile = null;
			}
			else if(node == this.receiveNode)
			{
				progressLabel.Text = "받는 파일";
				selectedFile = null;
			}
			
			// The status text and bar are cleared on every selection, so choosing a root node
			// leaves them empty.
			this.statusTextBox.Text = "";
			this.progressBar.Value = 0;

			// Each child is mapped to its transfer by index; for example the third child under
			// sendNode is sendFileList[2]. bReportForm ends up true only on the selected transfer
			// and false on every other listed one.
			foreach(TreeNode childNode in this.sendNode.Nodes)
			{
				SendFile sendFile = (SendFile)FileTransferManager.Instance.sendFileList[this.sendNode.Nodes.IndexOf(childNode)];
				if(childNode == node) 
				{
					this.selectedFile = sendFile;
					sendFile.bReportForm = true;
					ChangeStatus(sendFile);
				}
				else
				{	
					sendFile.bReportForm = false;

				}
			}

			foreach(TreeNode childNode in this.receiveNode.Nodes)
			{
				ReceiveFile receiveFile = (ReceiveFile)FileTransferManager.Instance.receiveFileList[this.receiveNode.Nodes.IndexOf(childNode)];
				if(childNode == node)
				{
					selectedFile = receiveFile;
					receiveFile.bReportForm = true;

					ChangeStatus(receiveFile);
				}
				else
				{	
					receiveFile.bReportForm = false;
				}
			}
    }
    #endregion

		#region 상태 정보 변경(Change FileStatus Infomation)
		/// <summary>
		/// Builds the user ID, file name, size and status text, then refreshes progress, so one
		/// call redraws the whole detail area.
		/// </summary>
		public void ChangeStatus(TransferFile file)
		{
			StringBuilder strMsg = new StringBuilder();
			
			strMsg.Append("사용자 ID : " + file.friend.id + "\r\n");
			strMsg.Append("파일명 : " + file.GetOnlyFilename() + "\r\n");
			strMsg.Append("파일크기 : " + file.GetFileSize() + "\r\n");
			strMsg.Append("상태 : ");

			// Anything that is not a SendFile is treated as a ReceiveFile; a status missing from
			// its table leaves the status line empty after the label.
			if(file is SendFile)
			{
				if( file.GetStatus() == FileStatus.SEND_FAIL)
					strMsg.Append("보내기 실패");
				else if( file.GetStatus() == FileStatus.SEND_FRIEND_CANCEL)
					strMsg.Append("상대방이 받는 중 취소");
				else if( file.GetStatus() == FileStatus.SEND_FRIEND_NOT_SELECT)
					strMsg.Append("상대방이 요청 수락 전");
				else if( file.GetStatus() == FileStatus.SEND_FRIEND_REJECT)
					strMsg.Append("상대방이 받기 거절");
				else if( file.GetStatus() == FileStatus.SEND_SENDING)
					strMsg.Append("보내는 중");
				else if( file.GetStatus() == FileStatus.SEND_SUCCESS)
					strMsg.Append("보내기 완료");
				else if( file.GetStatus() == FileStatus.SEND_USER_CANCEL)
					strMsg.Append("보내는 중 취소");
				else if( file.GetStatus() == FileStatus.SEND_USER_REJECT)
					strMsg.Append("상대방이 요청 수락 전 취소");
			}
			else
			{
				if( file.GetStatus() == FileStatus.RECEIVE_FAIL)
					strMsg.Append("받기 실패");
				else if( file.GetStatus() == FileStatus.RECEIVE_FRIEND_CANCEL)
					strMsg.Append("상대방이 보내는 중 취소");
				else if( file.GetStatus() == FileStatus.RECEIVE_FRIEND_REJECT)
					strMsg.Append("상대방이 보내기 전 취소");
				else if( file.GetStatus() == FileStatus.RECEIVE_RECEIVING)
					strMsg.Append("받는 중");
				else if( file.GetStatus() == FileStatus.RECEIVE_SUCCESS)
					strMsg.Append("받기 완료");
				else if( file.GetStatus() == FileStatus.RECEIVE_USER_CANCEL)
					strMsg.Append("받는 중 취소");
				else if( file.GetStatus() == FileStatus.RECEIVE_USER_NOT_SELECT)
					strMsg.Append("받기 요청 수락 전");
				else if( file.GetStatus() == FileStatus.RECEIVE_USER_REJECT)
					strMsg.Append("받기 거절");
			}

			strMsg.Append("\r\n");
		  this.statusTextBox.Text = strMsg.ToString();
		  
			ChangeProgress(file);
		}
		#endregion
		#region 진행상태 정보 변경(Change Progress Infomation)
		/// <summary>
		/// Skipped when the transfer has no network object, leaving the label and bar as they were.
		/// The percentage uses integer math: 512 of 2048 gives 51200 / 2048 = 25.
		/// </summary>
		public void ChangeProgress(TransferFile file)
		{
		
			if(file.network != null)
			{
				this.progressLabel.Text = file.network.progressSize + " / " + file.GetFileSize();
				this.progressBar.Value = (int)(file.network.progressSize * 100/ file.GetFileSize());
			}
		}
		#endregion

		#region public void SetValue(TransferFile transferFile, string cmd)
		/// <summary>
		/// Can be called from a non-UI thread; BeginInvoke queues the work on the form's thread and
		/// returns at once. "ING" updates only progress, and any other command redraws the full
		/// status.
		/// </summary>
		public void SetValue(TransferFile transferFile, string cmd)
		{
			if(cmd == "ING")
			{
		    this.BeginInvoke(new EventHandler(delegate(object sender, EventArgs ea) {this.ChangeProgress(transferFile);}));
			}
			else
			{
		    this.BeginInvoke(new EventHandler(delegate(object sender, EventArgs ea) {this.ChangeStatus(transferFile);}));
			}
		}
		#endregion

    #region private void closeMenu_Click(object sender, EventArgs e)
    /// <summary>
    /// Hides rather than closes, so the tree and its nodes stay for the next time the form is
    /// shown.
    /// </summary>
    private void closeMenu_Click(object sender, EventArgs e)
    {
			if(selectedFile != null)
				selectedFile.bReportForm = false;
			this.Hide();
    }
    #endregion

		#region private void receiveStartMenu_Click(object sender, System.EventArgs e)
		private void receiveStartMenu_Click(object sender, System.EventArgs e)
		{
			if(selectedFile != null)
			{
				// Only a receive still waiting for the user's decision can be started.
				if(selectedFile.GetStatus() == FileStatus.RECEIVE_USER_NOT_SELECT)
				{
					MainForm.main.network.SendReceiveFileCommand((ReceiveFile)selectedFile);	
				}
			}			
		}
		#endregion
		

    #region private void receiveRejectMenu_Click(object sender, System.EventArgs e)
    private void receiveRejectMenu_Click(object sender, System.EventArgs e)
    {
			if(selectedFile != null)
			{
				if(selectedFile.GetStatus() == FileStatus.RECEIVE_USER_NOT_SELECT)
				{
					// The rejection goes out through the friend's chat form connection, not the
					// main form's network.
					selectedFile.friend.chatForm.network.Send(((ReceiveFile)selectedFile).GetNACKCommand());
				}
			}	
    }
    #endregion

    #region private void FileTransferForm_Closing(object sender, CancelEventArgs e)
    private void FileTransferForm_Closing(object sender, CancelEventArgs e)
    {
			if(selectedFile != null)
				selectedFile.bReportForm = false;
    }
    #endregion
    
    #region private void cancelMenu_Click(object sender, System.EventArgs e)
    /// <summary>
    /// Only an active send or receive can be cancelled; any other status shows a message instead.
    /// </summary>
    private void cancelMenu_Click(object sender, System.EventArgs e)
    {
			if(selectedFile != null)
			{
				if(selectedFile.GetStatus() == FileStatus.RECEIVE_RECEIVING ||
					 selectedFile.GetStatus() == FileStatus.SEND_SENDING)
				{
					DialogResult result = MessageBox.Show(selectedFile.GetFilename() + " 파일 전송을 취소하시겠습니까?",
						"파일 전송", MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
						MessageBoxDefaultButton.Button1);
					if(result == DialogResult.Yes)
					{
						// The peer is told about the cancel before the transfer's connection is
						// disposed, and the status is then set to the user-cancel value for its
						// direction.
						main.network.SendFileTransferCancel(selectedFile);
						selectedFile.network.Dispose();
						if(selectedFile is ReceiveFile)
							selectedFile.SetStatus(FileStatus.RECEIVE_USER_CANCEL);
						else if(selectedFile is SendFile)
							selectedFile.SetStatus(FileStatus.SEND_USER_CANCEL);

						this.ChangeStatus(selectedFile);
					}
				}
				else
				{
					MessageBox.Show("전송중인 파일이 아닙니다.");
				}
						
			}
    }
    #endregion

    private void InitializeComponent()
    {
      this.mainMenu1 = new System.Windows.Forms.MainMenu();
      this.cancelMenu = new System.Windows.Forms.MenuItem();
      this.menuMenu = new System.Windows.Forms.MenuItem();
      this.receiveStartMenu = new System.Windows.Forms.MenuItem();
      this.receiveRejectMenu = new System.Windows.Forms.MenuItem();
      this.closeMenu = new System.Windows.Forms.MenuItem();
      this.panel1 = new System.Windows.Forms.Panel();
      this.panel3 = new System.Windows.Forms.Panel();
      this.statusTextBox = new System.Windows.Forms.TextBox();
      this.progressPanel = new System.Windows.Forms.Panel();
      this.progressLabel = new System.Windows.Forms.Label();
      this.progressBar = new System.Windows.Forms.ProgressBar();
      this.panel2 = new System.Windows.Forms.Panel();
      this.fileTreeView = new System.Windows.Forms.TreeView();
      this.panel1.SuspendLayout();
      this.panel3.SuspendLayout();
      this.progressPanel.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      // 
      // mainMenu1
      // 
      this.mainMenu1.MenuItems.Add(this.cancelMenu);
      this.mainMenu1.MenuItems.Add(this.menuMenu);
      // 
      // cancelMenu
      // 
      this.cancelMenu.Text = "전송취소";
      this.cancelMenu.Click += new System.EventHandler(this.cancelMenu_Click);
      // 
      // menuMenu
      // 
      this.menuMenu.MenuItems.Add(this.closeMenu);
      this.menuMenu.MenuItems.Add(this.receiveStartMenu);
      this.menuMenu.MenuItems.Add(this.receiveRejectMenu);
      this.menuMenu.Text = "메뉴";
      // 
      // receiveStartMenu
      // 
      this.receiveStartMenu.Text = "받기 시작";
      this.receiveStartMenu.Click += new System.EventHandler(this.receiveStartMenu_Click);
      // 
      // receiveRejectMenu
      // 
      this.receiveRejectMenu.Text = "받기 거절";
      this.receiveRejectMenu.Click += new System.EventHandler(this.receiveRejectMenu_Click);
      // 
      // closeMenu
      // 
      this.closeMenu.Text = "닫기";
      this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
      // 
      // panel1
      // 
      this.panel1.Controls.Add(this.panel3);
      this.panel1.Controls.Add(this.panel2);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(240, 268);
      // 
      // panel3
      // 
      this.panel3.Controls.Add(this.statusTextBox);
      this.panel3.Controls.Add(this.progressPanel);
      this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.panel3.Location = new System.Drawing.Point(0, 125);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(240, 143);
      // 
      // statusTextBox
      // 
      this.statusTextBox.Dock = System.Windows.Forms.DockStyle.Top;
      this.statusTextBox.Location = new System.Drawing.Point(0, 0);
      this.statusTextBox.Multiline = true;
      this.statusTextBox.Name = "statusTextBox";
      this.statusTextBox.ReadOnly = true;
      this.statusTextBox.Size = new System.Drawing.Size(240, 103);
      this.statusTextBox.TabIndex = 2;
      // 
      // progressPanel
      // 
      this.progressPanel.Controls.Add(this.progressLabel);
      this.progressPanel.Controls.Add(this.progressBar);
      this.progressPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.progressPanel.Location = new System.Drawing.Point(0, 108);
      this.progressPanel.Name = "progressPanel";
      this.progressPanel.Size = new System.Drawing.Size(240, 35);
      // 
      // progressLabel
      // 
      this.progressLabel.BackColor = System.Drawing.Color.Transparent;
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
      // panel2
      // 
      this.panel2.Controls.Add(this.fileTreeView);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel2.Location = new System.Drawing.Point(0, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(240, 119);
      // 
      // fileTreeView
      // 
      this.fileTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.fileTreeView.Location = new System.Drawing.Point(0, 0);
      this.fileTreeView.Name = "fileTreeView";
      this.fileTreeView.Size = new System.Drawing.Size(240, 119);
      this.fileTreeView.TabIndex = 0;
      this.fileTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.fileTreeView_AfterSelect);
      // 
      // FileTransferForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(240, 268);
      this.Controls.Add(this.panel1);
      this.Menu = this.mainMenu1;
      this.Name = "FileTransferForm";
      this.Text = "MateOn";
      this.Closing += new System.ComponentModel.CancelEventHandler(this.FileTransferForm_Closing);
      this.panel1.ResumeLayout(false);
      this.panel3.ResumeLayout(false);
      this.progressPanel.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);

    }

	}
}
