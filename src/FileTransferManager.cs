/*
 * Keeps the lists of outgoing and incoming file transfers and shows each added file as a node
 * under the send or receive branch of the main form's transfer tree. The constructor publishes
 * itself through the static Instance field, so the most recently built manager is the one
 * reachable from there. Incoming files are added through BeginInvoke, so both the list change and
 * the tree update run on the UI thread; outgoing files are added on the caller's thread. Lookup by
 * SS cookie searches sending files before receiving ones.
 */
using System;
using System.Collections.Generic;

namespace MateOn
{
    public class FileTransferManager
    {
        private MainForm main;

        public List<TransferFile> sendFileList, receiveFileList;

        public static FileTransferManager Instance;
        public FileTransferManager(MainForm main)
        {
            this.main = main;
            sendFileList = new List<TransferFile>();
            receiveFileList = new List<TransferFile>();

            Instance = this;
        }

        public void AddSendFile(SendFile file)
        {
            sendFileList.Add(file);
            main.fileTransferForm.sendNode.Nodes.Add(file.GetNode());
            main.fileTransferForm.sendNode.Expand();
        }

        /// <summary>
        /// Removal touches only the list; the tree node added by AddSendFile stays in place.
        /// </summary>
        public void RemoveSendFile(SendFile file)
        {
            sendFileList.Remove(file);
        }

        public void AddReceiveFile(ReceiveFile file)
        {
            main.BeginInvoke(new EventHandler(delegate(object sender, EventArgs ea)
            {
                receiveFileList.Add(file);
                main.fileTransferForm.receiveNode.Nodes.Add(file.GetNode());
                main.fileTransferForm.receiveNode.Expand();
            }));
        }

        public void RemoveReceiveFile(ReceiveFile file)
        {
            // As with sends, the receive node in the tree is left untouched here.
            receiveFileList.Remove(file);
        }

        public TransferFile GetFileBySSCookie(string sscookie)
        {
            foreach (TransferFile file in sendFileList)
            {
                if (file.GetSSCookie() == sscookie)
                    return file;
            }

            foreach(TransferFile file in receiveFileList)
            {
                if(file.GetSSCookie()==sscookie)
                    return file;
            }
            return null;
        }
    }
}
