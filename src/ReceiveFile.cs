using System;
using MateOn.Entity;

namespace MateOn
{
    public class ReceiveFile : TransferFile
    {
        /// <summary>
        /// The file being accepted: the REQC RES and REFR lines act on it.
        /// </summary>
        public static ReceiveFile CURRENT_FILE;

        public ReceiveFile(string filename, Friend friend)
            : base(MainForm.main.GetLocalString(filename), friend)
        {
            status = FileStatus.RECEIVE_USER_NOT_SELECT;
            FileTransferManager.Instance.AddReceiveFile(this);
        }

        /// <summary>
        /// The chat line that refuses the file; its third '|' field is the cookie.
        /// </summary>
        public string GetNACKCommand()
        {
            status = FileStatus.RECEIVE_USER_REJECT;
            return "WHSP 0 " + friend.id + " FILE NACK%09" + MainForm.main.GetProtocolString(GetOnlyFilename())
                + "|" + fileSize + "|" + ssCookie + "\r\n";
        }

        /// <summary>
        /// Accepts the file: REQC NEW gives the sender this device's address and the file's cookie
        /// as the direct-peer cookie.
        /// </summary>
        public string GetNEWCommand(int trid)
        {
            CURRENT_FILE = this;
            status = FileStatus.RECEIVE_RECEIVING;
            return GetCTOCCommand(trid, "REQC NEW " + GetLocalIPInfo() + " " + ssCookie);
        }

        public void StartReceiveFR()
        {
            StartFR(new ReceiveFileNetwork(this, GetFRIP(), GetFRPort()));
        }

        public void NetworkEvent(string cmd, object obj1, object obj2)
        {
            if (cmd == "REQUEST")
                status = FileStatus.RECEIVE_USER_NOT_SELECT;
            else if (cmd == "START")
                status = FileStatus.RECEIVE_RECEIVING;
            else if (cmd == "END")
            {
                status = FileStatus.RECEIVE_SUCCESS;
                MainForm.main.soundHandle.SoundPlayTransComp();
            }
            else if (cmd == "FAIL")
                status = FileStatus.RECEIVE_FAIL;
            else if (cmd == "CANCEL")
            {
                status = (status == FileStatus.RECEIVE_USER_NOT_SELECT) ? FileStatus.RECEIVE_FRIEND_REJECT : FileStatus.RECEIVE_FRIEND_CANCEL;
                DisposeNetwork();
            }
            Report("RECEIVE", cmd);
        }
    }
}
