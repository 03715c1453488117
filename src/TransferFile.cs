using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using MateOn.Entity;

namespace MateOn
{
    public enum FileStatus
    {
        SEND_FRIEND_NOT_SELECT,
        SEND_FRIEND_REJECT,
        SEND_USER_REJECT,
        SEND_SENDING,
        SEND_SUCCESS,
        SEND_FAIL,
        SEND_FRIEND_CANCEL,
        SEND_USER_CANCEL,
        RECEIVE_USER_NOT_SELECT,
        RECEIVE_USER_REJECT,
        RECEIVE_FRIEND_REJECT,
        RECEIVE_RECEIVING,
        RECEIVE_SUCCESS,
        RECEIVE_FAIL,
        RECEIVE_FRIEND_CANCEL,
        RECEIVE_USER_CANCEL
    }

    /// <summary>
    /// One file offered to or by a friend. The session cookie names it in the chat's WHSP lines,
    /// the direct-peer values come from REQC NEW/RES and the relay values from REFR or REQC FR.
    /// </summary>
    public abstract class TransferFile
    {
        public Friend friend;
        public FileTransferNetwork network;
        // While set, every change is also shown in the file transfer window.
        public bool bReportForm;

        protected string filename;
        protected long fileSize;
        protected string ssCookie;
        protected FileStatus status;
        protected string ipInfo;
        protected string dpCookie;
        protected string frIPInfo;
        protected string frCookie;
        protected TreeNode node;

        protected TransferFile(string filename, Friend friend)
        {
            this.filename = filename;
            this.friend = friend;
            node = new TreeNode(GetOnlyFilename());
        }

        public string GetFilename() { return filename; }
        public string GetOnlyFilename() { return Path.GetFileName(filename); }
        public long GetFileSize() { return fileSize; }
        public void SetFileSize(long size) { fileSize = size; }
        public string GetSSCookie() { return ssCookie; }
        public void SetSSCookie(string cookie) { ssCookie = cookie; }
        public FileStatus GetStatus() { return status; }
        public void SetStatus(FileStatus status) { this.status = status; }
        public TreeNode GetNode() { return node; }

        public void SetIPInfo(string ipInfo) { this.ipInfo = ipInfo.Trim(); }
        public void SetDPCookie(string cookie) { dpCookie = cookie.Trim(); }
        public string GetDPCookie() { return dpCookie; }
        public void SetFRIPInfo(string ipInfo) { frIPInfo = ipInfo.Trim(); }
        public string GetFRIPInfo() { return frIPInfo; }
        public void SetFRCookie(string cookie) { frCookie = cookie.Trim(); }
        public string GetFRCookie() { return frCookie; }

        /// <summary>
        /// Opens the transfer connection to the relay (ip:port from SetFRIPInfo) and names the relay
        /// cookie to it.
        /// </summary>
        protected void StartFR(FileTransferNetwork network)
        {
            this.network = network;
            network.Start();
            network.Send("FRIN 0 " + User.LoginUser.id + " " + frCookie + "\r\n");
        }

        protected string GetFRIP() { return frIPInfo.Substring(0, frIPInfo.IndexOf(':')); }
        protected int GetFRPort() { return int.Parse(frIPInfo.Substring(frIPInfo.IndexOf(':') + 1)); }

        /// <summary>
        /// "ip:port" of this device as the friend would reach it directly; the port is the
        /// REQC number.
        /// </summary>
        protected string GetLocalIPInfo()
        {
            string ip = "0.0.0.0";
            try
            {
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip = address.ToString();
                        break;
                    }
                }
            }
            catch { }
            return ip + ":" + MainForm.main.REQC_NUMBER;
        }

        /// <summary>
        /// Wraps a request line in a CTOC envelope to the friend, its length the UTF-8 byte count of
        /// the line with its CRLF (as SendREQCFR does).
        /// </summary>
        protected string GetCTOCCommand(int trid, string request)
        {
            request += "\r\n";
            return "CTOC " + trid + " " + friend.id + " N " + Encoding.UTF8.GetByteCount(request) + "\r\n" + request;
        }

        /// <summary>
        /// Tells the friend's chat window (command SEND or RECEIVE) and, while bReportForm is set,
        /// the file transfer window. Progress (ING) goes to the transfer window only.
        /// </summary>
        protected void Report(string chatCommand, string cmd)
        {
            if (cmd != "ING" && friend.chatForm != null)
                friend.chatForm.NetworkEvent(chatCommand, cmd, this);
            if (bReportForm)
                MainForm.main.fileTransferForm.SetValue(this, cmd);
        }

        protected void DisposeNetwork()
        {
            if (network != null)
                network.Dispose();
        }
    }
}
