using System;
using System.IO;
using MateOn.Entity;

namespace MateOn
{
    public class SendFile : TransferFile
    {
        /// <summary>
        /// The file being sent: the REQC NEW and REQC FR lines act on it.
        /// </summary>
        public static SendFile CURRENT_FILE;

        private bool bEndReported;

        public SendFile(string filename, Friend friend)
            : base(filename, friend)
        {
            fileSize = new FileInfo(filename).Length;
            ssCookie = DateTime.Now.Ticks.ToString();
            status = FileStatus.SEND_FRIEND_NOT_SELECT;
            CURRENT_FILE = this;
            FileTransferManager.Instance.AddSendFile(this);
        }

        /// <summary>
        /// The chat line that offers the file: REQUEST, then name|size|cookie.
        /// </summary>
        public string GetRequestCommand(int trid)
        {
            return "WHSP " + trid + " " + friend.id + " FILE REQUEST%091%09"
                + MainForm.main.GetProtocolString(GetOnlyFilename()) + "|" + fileSize + "|" + ssCookie + "\r\n";
        }

        /// <summary>
        /// The answer to REQC NEW: this device's address and the friend's direct-peer cookie.
        /// </summary>
        public string GetRESCommand(int trid)
        {
            return GetCTOCCommand(trid, "REQC RES " + GetLocalIPInfo() + " " + dpCookie);
        }

        public void StartSendFR()
        {
            StartFR(new SendFileNetwork(this, GetFRIP(), GetFRPort()));
        }

        public void NetworkEvent(string cmd, object obj1, object obj2)
        {
            if (cmd == "NACK")
                status = FileStatus.SEND_FRIEND_REJECT;
            else if (cmd == "START")
                status = FileStatus.SEND_SENDING;
            else if (cmd == "END")
            {
                // Both the last block written and the friend's FILE END report the end; only the
                // first is shown.
                status = FileStatus.SEND_SUCCESS;
                if (bEndReported)
                    return;
                bEndReported = true;
                MainForm.main.soundHandle.SoundPlayTransComp();
            }
            else if (cmd == "FAIL")
                status = FileStatus.SEND_FAIL;
            else if (cmd == "CANCEL")
            {
                status = FileStatus.SEND_FRIEND_CANCEL;
                DisposeNetwork();
            }
            Report("SEND", cmd);
        }
    }
}
