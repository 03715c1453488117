/*
 * Lets the user edit three display settings that are kept as fields on the main form. Each time
 * the form is shown, it loads those fields into its controls. Apply copies them back, saves the
 * property file and, if a user is logged in, rebuilds the friend tree. Cancel or closing only
 * hides the form, so one instance is reused and edits that were not applied are dropped the next
 * time it is shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MateOn {
	/// <summary>
	/// Settings: how friend names show, how the friend tree is grouped, and sound on or off.
	/// Applying saves them to the property file and redraws the tree when logged in.
	/// </summary>
	public class OptionForm : System.Windows.Forms.Form {
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem applyMenu;
		private System.Windows.Forms.MenuItem cancelMenu;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox nameShowComboBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox groupingComboBox;
		private System.Windows.Forms.CheckBox soundCheckBox;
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
			this.applyMenu = new System.Windows.Forms.MenuItem();
			this.cancelMenu = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.nameShowComboBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.groupingComboBox = new System.Windows.Forms.ComboBox();
			this.soundCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.applyMenu);
			this.mainMenu1.MenuItems.Add(this.cancelMenu);
			// 
			// applyMenu
			// 
			this.applyMenu.Text = "적용";
			this.applyMenu.Click += new System.EventHandler(this.applyMenu_Click);
			// 
			// cancelMenu
			// 
			this.cancelMenu.Text = "취소";
			this.cancelMenu.Click += new System.EventHandler(this.cancelMenu_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(15, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 18);
			this.label1.Text = "친구 이름 표시";
			// 
			// nameShowComboBox
			// 
			this.nameShowComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.nameShowComboBox.Location = new System.Drawing.Point(33, 38);
			this.nameShowComboBox.Name = "nameShowComboBox";
			this.nameShowComboBox.Size = new System.Drawing.Size(186, 22);
			this.nameShowComboBox.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(15, 75);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(200, 18);
			this.label2.Text = "친구 목록 보기";
			// 
			// groupingComboBox
			// 
			this.groupingComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.groupingComboBox.Location = new System.Drawing.Point(33, 98);
			this.groupingComboBox.Name = "groupingComboBox";
			this.groupingComboBox.Size = new System.Drawing.Size(186, 22);
			this.groupingComboBox.TabIndex = 1;
			// 
			// soundCheckBox
			// 
			this.soundCheckBox.Location = new System.Drawing.Point(15, 140);
			this.soundCheckBox.Name = "soundCheckBox";
			this.soundCheckBox.Size = new System.Drawing.Size(200, 22);
			this.soundCheckBox.TabIndex = 2;
			this.soundCheckBox.Text = "소리 켜기";
			// 
			// OptionForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.soundCheckBox);
			this.Controls.Add(this.groupingComboBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.nameShowComboBox);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.Name = "OptionForm";
			this.Text = "MateOn 설정";
			this.VisibleChanged += new System.EventHandler(this.OptionForm_VisibleChanged);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OptionForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion

		private System.ComponentModel.IContainer components = null;

		public OptionForm(MainForm main) {
			this.main = main;
			InitializeComponent();

			// Same order as Friend.GetShowName and MakeFriendTree.
			nameShowComboBox.Items.Add("이름");
			nameShowComboBox.Items.Add("대화명");
			nameShowComboBox.Items.Add("이름 아이디");
			nameShowComboBox.Items.Add("이름 대화명");
			groupingComboBox.Items.Add("그룹별");
			groupingComboBox.Items.Add("그룹별 (온라인만)");
			groupingComboBox.Items.Add("상태별");
		}

		private void applyMenu_Click(object sender, EventArgs e) {
			// The combo indexes are stored as they are, so the item order in the constructor fixes
			// what each stored number means; for example, the third grouping item is stored as 2.
			main.howToFriendNameShow = nameShowComboBox.SelectedIndex;
			main.howToGrouping = groupingComboBox.SelectedIndex;
			main.soundPlay = soundCheckBox.Checked;
			main.property.SaveProperty();
			if (Entity.User.LoginUser != null)
				main.MakeFriendTree();
			Hide();
		}

		private void cancelMenu_Click(object sender, EventArgs e) {
			Hide();
		}

		private void OptionForm_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// Closing is cancelled and the form is hidden, so it is never disposed and can be
			// shown again.
			e.Cancel = true;
			Hide();
		}

		private void OptionForm_VisibleChanged(object sender, EventArgs e) {
			if (!Visible)
				return;
			nameShowComboBox.SelectedIndex = main.howToFriendNameShow;
			groupingComboBox.SelectedIndex = main.howToGrouping;
			soundCheckBox.Checked = main.soundPlay;
		}
	}
}
