/*
 * Sends a free SMS by scripting HTTP requests to a web service. freeCntButton_Click runs
 * GetCookie, which stores session cookies in cookieString and reads the free-message count into
 * remainCount. sendMenu_Click refuses to send until remainCount is known and nonzero. It then
 * validates the input, caps the text at 80 bytes and calls SendSMS. SendSMS reuses cookieString
 * and decrements remainCount. Edits to the content are trimmed to 80 bytes in Encoding.Default,
 * counted in byteLabel and optionally wrapped into the preview. UpdateProgress shows the progress
 * panel at 0 and hides it at 100.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Net;
using Microsoft.WindowsCE.Forms;

namespace MateOn {
	public class SMSSendForm : System.Windows.Forms.Form {
		private MainForm main;
		private Entity.Friend friend;
		/// <summary>
		/// GetCookie fills this field, and both SendSMS requests send it as the Cookie header, so
		/// GetCookie must have succeeded before a send.
		/// </summary>
		private string cookieString;
		/// <summary>
		/// Holds the raw body of the first SendSMS response, which sendMenu_Click appends to its
		/// failure message.
		/// </summary>
		private string error;

		/// <summary>
		/// A value of -1 means the count has not been checked yet. GetCookie sets it (to 0 when the
		/// count marker is missing), SendSMS decrements it, and remainLabel shows it.
		/// </summary>
		public int remainCount = -1;

		private System.Windows.Forms.MainMenu mainMenu1;
		private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
		private System.Windows.Forms.Button freeCntButton;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox contentTextBox;
		private System.Windows.Forms.MenuItem sendMenu;
		private System.Windows.Forms.MenuItem closeMenu;
		private System.Windows.Forms.TextBox previewTextBox;
		private System.Windows.Forms.CheckBox previewCheckBox;
		private System.Windows.Forms.Label remainLabel;
		private System.Windows.Forms.Label byteLabel;
		private System.Windows.Forms.TextBox fromTextBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox toTextBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel progressPanel;
		private System.Windows.Forms.Label progressLabel;
		private System.Windows.Forms.ProgressBar progressBar;

		public SMSSendForm(MainForm main) {
			this.main = main;
			InitializeComponent();
			InitializeComponentManually();
			// Setting Checked here raises CheckedChanged, so Preview runs on the current content.
			previewCheckBox.Checked = true;
		}

		/// <summary>
		/// A null friend clears the recipient. The sender always comes from the logged-in user. The
		/// label shows "unchecked" text while remainCount is -1.
		/// </summary>
		public void SetFriend(Entity.Friend friend) {
			this.friend = friend;
			if (friend == null)
				toTextBox.Text = "";
			else
				toTextBox.Text = friend.phone;
			fromTextBox.Text = Entity.User.LoginUser.phone;
			contentTextBox.Text = "";
			previewTextBox.Text = "";
			if (remainCount == -1)
				remainLabel.Text = "미확인";
			else
				remainLabel.Text = remainCount + " 건";
		}

		/// <summary>
		/// Encodes with Encoding.Default, not UTF-8, and percent-escapes every byte, ASCII
		/// included; for example "A1" becomes "%41%31".
		/// </summary>
		public string URLEncodeString(string msg) {
			Encoder utf8Encoder = Encoding.Default.GetEncoder();
			string ret = "";

			char[] input = msg.ToCharArray();

			int byteCnt = utf8Encoder.GetByteCount(input, 0, input.Length, false);
			Byte[] utf8Buffer = new Byte[byteCnt];
			utf8Encoder.GetBytes(input, 0, input.Length, utf8Buffer, 0, true);

			foreach (Byte b in utf8Buffer)
			{
				ret += "%";
				ret += b.ToString("X2");
			}
			return ret;
		}

		/// <summary>
		/// Returns 0, 1 or 2. It returns 0 if the first response has no window.open( or any step
		/// before the increment throws. It returns 1 once the follow-up path is extracted and
		/// remainCount is decremented. It returns 2 only if the second page shows a count equal to
		/// that decremented value: for example, remainCount 5 becomes 4, a page showing 4 gives 2,
		/// and a page showing 5 gives 1.
		/// </summary>
		private int SendSMS(string to, string from, string msg) {
			string url = "";
			HttpWebRequest req = null;
			HttpWebResponse res = null;
			System.IO.Stream stm = null;
			System.IO.MemoryStream ms = null;

			byte[] buf = new byte[4096];
			WebHeaderCollection hc;
			int n = 0;
			StringBuilder sb = null;

			int succCnt = 0;
			try {
				sb = new StringBuilder();
				sb.Append("http://sms.nate.com/servlets/NateonSparrow?");
				sb.Append("receivenum=" + to);
				sb.Append("&receivename=%20"); // no name
				sb.Append("&v_message=" + URLEncodeString(msg));
				sb.Append("&sendnum=" + from);
				sb.Append("&rsvdate=000000000000&display=MMS");
				// Sends the count as it stood before this send.
				sb.Append("&freeAmount=" + remainCount);
				sb.Append("&notFree=false");
				url = sb.ToString();
				
				sb = new StringBuilder();
				sb.Append("mgs=&isFirst=first");
				Byte[] body = Encoding.UTF8.GetBytes(sb.ToString());

				req = (HttpWebRequest)WebRequest.Create(url);
				req.Method = "POST";
				req.Accept = "*/*";
				req.Referer = "http://sms.nate.com/nateon2007/sms.jsp";
				req.ContentType = "application/x-www-form-urlencoded";
				req.ContentLength = body.Length;
				req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; InfoPath.2; .NET CLR 2.0.50727)";

				hc = req.Headers;
				hc.Add("Accept-Language: ko,en;q=0.5");
				hc.Add("Accept-Encoding: gzip, deflate");
				req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
				hc.Add("Cache-Control: no-cache");
				hc.Add("Cookie: " + cookieString);

				using (System.IO.Stream newStm = req.GetRequestStream()) {
					newStm.Write(body, 0, body.Length);
					newStm.Close();
				}

				res = (HttpWebResponse)req.GetResponse();
				stm = res.GetResponseStream();

				ms = new System.IO.MemoryStream();
				while ((n = stm.Read(buf, 0, buf.Length)) != 0) {
					ms.Write(buf, 0, n);
				}
				byte[] data = ms.ToArray();
				string str = Encoding.UTF8.GetString(data, 0, data.Length);
				// The body is kept before any parsing, so a failure message can show what the
				// server returned.
				error = str;
				
				string url2 = null;
				int idx = str.IndexOf("window.open(");
				if (idx == -1)
					return succCnt;
				// Reads the text between the first pair of single quotes after window.open(. If a
				// quote is missing, Substring throws, and the catch returns 0.
				int s1 = str.IndexOf("'", idx);
				int e1 = str.IndexOf("'", s1 + 1);

				url2 = str.Substring(s1 + 1, e1 - s1 - 1);

				ms.Close();
				res.Close();

				// 전송시도 성공
				succCnt++;
				// The count is decremented as soon as the request is accepted, before any
				// confirmation; the second request checks it against the server.
				remainCount--;
				
				// url2 is a path relative to the service host.
				url = "http://sms.nate.com" + url2;

				req = (HttpWebRequest)WebRequest.Create(url);
				req.Method = "GET";
				req.Accept = "*/*";

				req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; InfoPath.2; .NET CLR 2.0.50727)";

				hc = req.Headers;
				hc.Add("Accept-Language: ko,en;q=0.5");
				hc.Add("Accept-Encoding: gzip, deflate");
				req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
				hc.Add("Cookie: " + cookieString);

				res = (HttpWebResponse)req.GetResponse();
				stm = res.GetResponseStream();

				ms = new System.IO.MemoryStream();
				while ((n = stm.Read(buf, 0, buf.Length)) != 0) {
					ms.Write(buf, 0, n);
				}
				data = ms.ToArray();
				str = Encoding.UTF8.GetString(data, 0, data.Length);

				// 무료문자 세기
				int r = 0;
				// Parses the text between the '>' after this span and the next '<'. A missing span
				// or a failed int.Parse still returns 1, because succCnt was already incremented.
				idx = str.IndexOf("<span class=\"PopOrn\"");
				if (idx == -1)
					return succCnt;
				s1 = str.IndexOf(">", idx);
				e1 = str.IndexOf("<", s1 + 1);
				string cntstr = str.Substring(s1 + 1, e1 - s1 - 1);
				r = int.Parse(cntstr);
				// 전송시도 성공
				if (remainCount == r)
				    succCnt ++;
				else
				    return succCnt;	
				return succCnt;
			}
			catch (Exception e) {
				// Shows the exception text and returns however many steps had succeeded.
				MessageBox.Show(e.Message);
				return succCnt;
			}
			finally {
				if (res != null) res.Close();
				if (stm != null) stm.Close();
				if (ms != null) ms.Close();
				if (res != null) res.Close();
			}		
		}

		// returns false if failed
		private bool GetCookie() {
			// Makes two requests. The first, a GET carrying the login ticket and id, yields the
			// Set-Cookie headers. The second, a POST sent with those cookies, returns a page
			// holding the free count.
			string url = "";
			HttpWebRequest req = null;
			HttpWebResponse res = null;
			System.IO.Stream stm = null;
			System.IO.MemoryStream ms = null;

			byte[] buf = new byte[4096];
			WebHeaderCollection hc, respHc;
			int n = 0;
			StringBuilder sb = null;

			try {
				url = "http://sms.nate.com/nateon30/nateonsms.jsp?" +
					"TICKET=" + Entity.User.LoginUser.ticket + "&ID=" + Entity.User.LoginUser.id + "&mobile=";
				req = (HttpWebRequest)WebRequest.Create(url);
				req.Method = "GET";
				req.Accept = "*/*";
				
				req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; InfoPath.2; .NET CLR 2.0.50727)";
				
				hc = req.Headers;
				hc.Add("Accept-Language: ko,en;q=0.5");
				hc.Add("Accept-Encoding: gzip, deflate");	
				req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

				res = (HttpWebResponse)req.GetResponse();
				
				// Cookie get
				respHc = res.Headers;
				string[] cookies = respHc.GetValues("Set-Cookie");
				// With no Set-Cookie header, the method returns false and leaves cookieString and
				// remainCount unchanged.
				if (cookies == null)
					return false; // OpenAPI부터 실패
				
				// start cookie
				sb = new StringBuilder();
				// Keeps each cookie's name=value up to and including the first ';', and uses at
				// most two cookies joined by two spaces: "A=1; path=/" and "B=2; path=/" become
				// "A=1;  B=2;". A cookie without ';' contributes an empty string.
				sb.Append(cookies[0].Substring(0, cookies[0].IndexOf(';') + 1));
				if (cookies.Length > 1) {
					sb.Append("  ");
					sb.Append(cookies[1].Substring(0, cookies[1].IndexOf(';') +1));
				}
				cookieString = sb.ToString();
				// end cookie

				stm = res.GetResponseStream();

				ms = new System.IO.MemoryStream();
				while ((n = stm.Read(buf, 0, buf.Length)) != 0) {
					ms.Write(buf, 0, n);
				}
				byte[] data = ms.ToArray();
				string str = Encoding.UTF8.GetString(data, 0, data.Length);

				ms.Close();
				res.Close();
				
				url = "http://sms.nate.com/nateon2007/sms.jsp";

				sb = new StringBuilder();
				sb.Append("mobile=");
				sb.Append("&ticket=" + Entity.User.LoginUser.ticket);
				Byte[] body = Encoding.UTF8.GetBytes(sb.ToString());

				req = (HttpWebRequest)WebRequest.Create(url);
				req.Method = "POST";
				req.Accept = "*/*";
				req.UserAgent = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; InfoPath.2; .NET CLR 2.0.50727)";
				req.Referer = "http://sms.nate.com/nateon2007/index.jsp";
				req.ContentType = "application/x-www-form-urlencoded";
				req.ContentLength = body.Length;

				hc = req.Headers;
				hc.Add("Accept-Language: ko,en;q=0.5");
				hc.Add("Accept-Encoding: gzip, deflate");
				req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
				hc.Add("Cache-Control: no-cache");
				hc.Add("Cookie: " + cookieString);

				using (System.IO.Stream newStm = req.GetRequestStream()) {
					newStm.Write(body, 0, body.Length);
					newStm.Close();
				}

				res = (HttpWebResponse)req.GetResponse();
				stm = res.GetResponseStream();

				ms = new System.IO.MemoryStream();
				while ((n = stm.Read(buf, 0, buf.Length)) != 0) {
					ms.Write(buf, 0, n);
				}
				data = ms.ToArray();
				str = Encoding.UTF8.GetString(data, 0, data.Length);

				// A missing marker sets remainCount to 0. Otherwise it takes the value between the
				// double quotes after the marker, so var freeAmount = "12" gives 12. A parse
				// failure reaches the catch and returns false.
				int idx = str.IndexOf("var freeAmount");
				if (idx == -1) {
					remainCount = 0;
				}
				else {
					int s1 = str.IndexOf("\"", idx);
					int e1 = str.IndexOf("\"", s1 + 1);
					string cntstr = str.Substring(s1 + 1, e1 - s1 - 1);
					remainCount = int.Parse(cntstr);
				}

				ms.Close();
				res.Close();

				return true;
			}
			catch (Exception e) {
				MessageBox.Show(e.Message);
				return false;
			}
			finally {
				if (res != null) res.Close();
				if (stm != null) stm.Close();
				if (ms != null) ms.Close();
				if (res != null) res.Close();
			}
		}

		/// <summary>
		/// Wraps the trimmed text so that no line exceeds 16 bytes in Encoding.Default. Twenty
		/// one-byte characters split into lines of 16 and 4.
		/// </summary>
		private void Preview() {
			string text = contentTextBox.Text.Trim();
			if(text == "") {
				previewTextBox.Text = "";
				return;
			}
			StringBuilder sb = new StringBuilder();
			int byteCnt = 0;

			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				int l = Encoding.Default.GetByteCount(new char[]{c});
				// Line breaks are copied as they are and restart the count, so both halves of a
				// "\r\n" pair pass through.
				if (c == '\r' || c == '\n') {
					sb.Append(c);
					byteCnt = 0;
					continue;
				}
				if (l + byteCnt > 16) {
					sb.Append("\r\n");
					byteCnt = 0;
				}
				sb.Append(c);
				byteCnt += l;
			}

			previewTextBox.Text = sb.ToString();
		}

		/// <summary>
		/// If the trimmed text exceeds 80 bytes, the loop searches from the full length downward
		/// for the longest character prefix that fits. Assigning that prefix raises TextChanged
		/// again, and that second call updates the label and preview, which is why this call
		/// returns early. For example, 41 two-byte characters (82 bytes) are cut to 40.
		/// </summary>
		private void contentTextBox_TextChanged(object sender, EventArgs e) {
			string text = contentTextBox.Text.Trim();
			byte[] buf = Encoding.Default.GetBytes(text);
			if (buf.Length > 80) {
				char[] chars = text.ToCharArray();
				for (int i = chars.Length; i > 0; i--) {
					int byteCnt = Encoding.Default.GetByteCount(chars, 0, i);
					if (byteCnt <= 80) {
						contentTextBox.Text = new string(chars, 0, i);
						return;
					}
				}
			}

			// Counts bytes of the trimmed text, not characters.
			byteLabel.Text = "( " + buf.Length + " / 80 )";
			if (previewCheckBox.Checked) {
				Preview();
			}
		}

		private void sendMenu_Click(object sender, EventArgs e) {
			// The -1 check comes first so that an unchecked count gets its own message rather than
			// the "none left" one.
			if (remainCount == -1) {
				MessageBox.Show("먼저 무료문자를 확인하세요.");
				return;
			}

			if (remainCount == 0) {
				MessageBox.Show("무료문자가 없습니다.");
				return;
			}

			string to = toTextBox.Text.Trim();
			// Recipients shorter than 10 characters after trimming are rejected.
			if (to.Length < 10) {
				MessageBox.Show("수신번호가 잘못되었습니다.");
				return;
			}
			string from = fromTextBox.Text.Trim();
			string text = contentTextBox.Text.Trim();
			if (text == "") {
				MessageBox.Show("내용이 없습니다.");
				return;
			}

			// 80바이트가 넘으면 자름
			byte[] buf = Encoding.Default.GetBytes(text);
			// Caps the text at 80 bytes, for text that reaches here longer than that.
			if (buf.Length > 80) {
				text = Encoding.Default.GetString(buf, 0, 80);
			}

			// SendSMS blocks, so the bar is set to 99 beforehand; setting it to 100 afterwards
			// hides the panel.
			UpdateProgress("데이터 전송중", 0);
			UpdateProgress("데이터 전송중", 99);
			int sendResult = SendSMS(to, from, text);
			UpdateProgress("데이터 전송중", 100);
			
			String str = "";
			// Picks the message matching the 0, 1 or 2 that SendSMS returned.
			if (sendResult == 0)
				str = "SMS를 전송에 실패하였습니다.\r\n" + error;
			else if (sendResult == 1)
				str = "SMS를 전송을 하였으나, 확인은 하지 못하였습니다.";
			else if (sendResult == 2)
				str = "SMS를 전송하였습니다.";

			// Refreshed because SendSMS may have decremented remainCount.
			remainLabel.Text = remainCount + " 건";
			MessageBox.Show(str);
		}
		
		// close
		private void closeMenu_Click(object sender, System.EventArgs e) {
			Hide();
		}

		private void SMSSendForm_Activated(object sender, EventArgs e) {
			contentTextBox.Focus();
		}

		private void SMSSendForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			
		}

		private void freeCntButton_Click(object sender, EventArgs e) {
			UpdateProgress("데이터 전송중", 0);
			UpdateProgress("데이터 전송중", 99);
			// Until GetCookie sets remainCount, sendMenu_Click will not send. When the count is 0,
			// remainLabel is left unchanged.
			if (GetCookie()) {
				if (remainCount == 0)
					MessageBox.Show("무료 문자가 없습니다.");
				else
					remainLabel.Text = remainCount + " 건";
			} else {
				MessageBox.Show("정보를 얻는 데 실패했습니다.");
			}
			// A null label text keeps the current text; the value 100 hides the panel.
			UpdateProgress(null, 100);
		}

		private void TextBox_GotFocus(object sender, EventArgs e) {
			// Shows the soft input panel while one of the text boxes has focus and hides it on
			// LostFocus; exceptions from InputPanel are ignored.
			try {
				inputPanel1.Enabled = true;
			} catch { }
		}

		private void TextBox_LostFocus(object sender, EventArgs e) {
			try {
				inputPanel1.Enabled = false;
			} catch { }
		}

		private void previewCheckBox_CheckedChanged(object sender, EventArgs e) {
			if (previewCheckBox.Checked)
				Preview();
		}

		// progress bar
		public void UpdateProgress(string str, int value) {
			// A value of -1 leaves the bar as it is, and a null str keeps the label text. The
			// Refresh calls repaint immediately, because callers go on to block the UI thread.
			if (value == 0) {
				progressPanel.Visible = true;
			} else if (value == 100) {
				progressPanel.Visible = false;
			}
			if (str != null)
				progressLabel.Text = str;
			if (value != -1)
				progressBar.Value = value;
			progressBar.Refresh();
			progressLabel.Refresh();
		}

		private void panel1_MouseDown(object sender, MouseEventArgs e) {
			try {
				// Tapping the panel background hides the input panel.
				inputPanel1.Enabled = false;
			} catch {
			}
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.sendMenu = new System.Windows.Forms.MenuItem();
			this.closeMenu = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.progressPanel = new System.Windows.Forms.Panel();
			this.progressLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.fromTextBox = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.toTextBox = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.byteLabel = new System.Windows.Forms.Label();
			this.previewCheckBox = new System.Windows.Forms.CheckBox();
			this.remainLabel = new System.Windows.Forms.Label();
			this.previewTextBox = new System.Windows.Forms.TextBox();
			this.contentTextBox = new System.Windows.Forms.TextBox();
			this.panel1.SuspendLayout();
			this.progressPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.sendMenu);
			this.mainMenu1.MenuItems.Add(this.closeMenu);
			// 
			// sendMenu
			// 
			this.sendMenu.Text = "보내기";
			this.sendMenu.Click += new System.EventHandler(this.sendMenu_Click);
			// 
			// closeMenu
			// 
			this.closeMenu.Text = "닫기";
			this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.progressPanel);
			this.panel1.Controls.Add(this.fromTextBox);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.toTextBox);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.byteLabel);
			this.panel1.Controls.Add(this.previewCheckBox);
			this.panel1.Controls.Add(this.remainLabel);
			this.panel1.Controls.Add(this.previewTextBox);
			this.panel1.Controls.Add(this.contentTextBox);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(176, 180);
			// 
			// progressPanel
			// 
			this.progressPanel.Controls.Add(this.progressLabel);
			this.progressPanel.Controls.Add(this.progressBar);
			this.progressPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressPanel.Location = new System.Drawing.Point(0, 145);
			this.progressPanel.Name = "progressPanel";
			this.progressPanel.Size = new System.Drawing.Size(176, 35);
			this.progressPanel.Visible = false;
			// 
			// progressLabel
			// 
			this.progressLabel.BackColor = System.Drawing.Color.Transparent;
			this.progressLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.progressLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.progressLabel.Location = new System.Drawing.Point(0, 0);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(176, 16);
			this.progressLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// progressBar
			// 
			this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.progressBar.Location = new System.Drawing.Point(0, 19);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(176, 16);
			// 
			// fromTextBox
			// 
			this.fromTextBox.Location = new System.Drawing.Point(152, 16);
			this.fromTextBox.Name = "fromTextBox";
			this.fromTextBox.Size = new System.Drawing.Size(80, 22);
			this.fromTextBox.TabIndex = 2;
			this.fromTextBox.Text = "textBox3";
			this.fromTextBox.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
			this.fromTextBox.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(122, 18);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(38, 17);
			this.label2.Text = "발신";
			// 
			// toTextBox
			// 
			this.toTextBox.Location = new System.Drawing.Point(36, 16);
			this.toTextBox.Name = "toTextBox";
			this.toTextBox.Size = new System.Drawing.Size(80, 22);
			this.toTextBox.TabIndex = 1;
			this.toTextBox.Text = "01012345678";
			this.toTextBox.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
			this.toTextBox.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(32, 17);
			this.label1.Text = "수신";
			// 
			// byteLabel
			// 
			this.byteLabel.Location = new System.Drawing.Point(148, 110);
			this.byteLabel.Name = "byteLabel";
			this.byteLabel.Size = new System.Drawing.Size(74, 15);
			this.byteLabel.Text = "( 0 / 80 )";
			this.byteLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// previewCheckBox
			// 
			this.previewCheckBox.Location = new System.Drawing.Point(148, 131);
			this.previewCheckBox.Name = "previewCheckBox";
			this.previewCheckBox.Size = new System.Drawing.Size(86, 21);
			this.previewCheckBox.TabIndex = 3;
			this.previewCheckBox.Text = "미리보기";
			this.previewCheckBox.CheckedChanged += new System.EventHandler(this.previewCheckBox_CheckedChanged);
			// 
			// remainLabel
			// 
			this.remainLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.remainLabel.Location = new System.Drawing.Point(148, 225);
			this.remainLabel.Name = "remainLabel";
			this.remainLabel.Size = new System.Drawing.Size(79, 19);
			this.remainLabel.Text = "50건";
			this.remainLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// previewTextBox
			// 
			this.previewTextBox.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.previewTextBox.Location = new System.Drawing.Point(13, 131);
			this.previewTextBox.Multiline = true;
			this.previewTextBox.Name = "previewTextBox";
			this.previewTextBox.ReadOnly = true;
			this.previewTextBox.Size = new System.Drawing.Size(120, 115);
			this.previewTextBox.TabIndex = 6;
			this.previewTextBox.Text = "가나다라마바사아자차카파하1234567890ABCDEFGHIJKLMNOPQRSTUVWXTZ!@#$%^&*()12345678";
			// 
			// contentTextBox
			// 
			this.contentTextBox.Location = new System.Drawing.Point(13, 55);
			this.contentTextBox.MaxLength = 80;
			this.contentTextBox.Multiline = true;
			this.contentTextBox.Name = "contentTextBox";
			this.contentTextBox.Size = new System.Drawing.Size(219, 50);
			this.contentTextBox.TabIndex = 0;
			this.contentTextBox.Text = "가나다라마바사아자차카파하1234567890ABCDEFGHIJKLMNOPQRSTUVWXTZ!@#$%^&*()12345678";
			this.contentTextBox.LostFocus += new System.EventHandler(this.TextBox_LostFocus);
			this.contentTextBox.GotFocus += new System.EventHandler(this.TextBox_GotFocus);
			this.contentTextBox.TextChanged += new System.EventHandler(this.contentTextBox_TextChanged);
			// 
			// SMSSendForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.panel1);
			this.Menu = this.mainMenu1;
			this.Name = "SMSSendForm";
			this.Text = "MateOn";
			this.Activated += new System.EventHandler(this.SMSSendForm_Activated);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SMSSendForm_Closing);
			this.panel1.ResumeLayout(false);
			this.progressPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		/// <summary>
		/// Must run after InitializeComponent because it adds to panel1, which InitializeComponent
		/// creates; the constructor calls them in that order.
		/// </summary>
		private void InitializeComponentManually() {
			this.freeCntButton = new System.Windows.Forms.Button();
			this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
			// 
			// freeCntButton
			// 
			this.panel1.Controls.Add(this.freeCntButton);
			this.freeCntButton.Location = new System.Drawing.Point(152, 187);
			this.freeCntButton.Name = "freeCntButton";
			this.freeCntButton.Size = new System.Drawing.Size(75, 26);
			this.freeCntButton.TabIndex = 8;
			this.freeCntButton.Text = "무료문자";
			this.freeCntButton.Click += new System.EventHandler(this.freeCntButton_Click);
			// 
			this.panel1.MouseDown += new MouseEventHandler(panel1_MouseDown);
		}
		#endregion
	}
}
