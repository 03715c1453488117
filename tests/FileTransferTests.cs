using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MateOn.Entity;
using ServerStandIn;
using Xunit;

namespace MateOn.Tests
{
    /// <summary>
    /// Alice is the client; bob, the other side of each transfer, is written as plain lines on his
    /// session, chat and relay connections.
    /// </summary>
    public class FileTransferTests : IDisposable
    {
        Harness h = new Harness(true);
        RawUser bob;
        RawChat chat;
        Friend friend;

        public FileTransferTests()
        {
            bob = new RawUser("bob@nate.com", "bob123", 'O');
            Assert.True(h.Login("alice", "alice123", 0));
            friend = Friend.GetFriendByID("bob@nate.com");
            h.Tree.SelectedNode = friend.node;
            Harness.Click(h.form, "chatMenu");
            chat = RawChat.Enter(bob.WaitFor("CTOC 0 alice@nate.com"), "bob@nate.com", "bob", "이두리");
        }

        public void Dispose()
        {
            chat.Dispose();
            bob.Dispose();
            h.Dispose();
        }

        bool Shows(string line)
        {
            // Waits up to 5000 ms, longer than the chat tests, because relay steps come before
            // most of these lines.
            return Harness.Pump(() => Harness.Get<TextBox>(friend.chatForm, "chatTextBox").Text.Contains(line + "\r\n"), 5000);
        }

        void Type(string text)
        {
            Harness.Get<TextBox>(friend.chatForm, "sendTextBox").Text = text + Environment.NewLine;
        }

        /// <summary>The body of the next CTOC bob gets from alice holding this request.</summary>
        string[] Request(string request)
        {
            string ctoc = bob.WaitFor("CTOC 0 alice@nate.com");
            Assert.NotNull(ctoc);
            // The body starts after the first '\n' of the CTOC. Field 4 of the header line must
            // equal the body's UTF-8 byte count, and the body must end in "\r\n".
            string body = ctoc.Substring(ctoc.IndexOf('\n') + 1);
            Assert.StartsWith(request, body);
            Assert.EndsWith("\r\n", body);
            Assert.Equal(Encoding.UTF8.GetByteCount(body), int.Parse(ctoc.Split(' ')[4].Split('\n')[0]));
            // The body is split on spaces after trimming, so for "REQC NEW ... 77\r\n" index 3 is
            // "77".
            return body.Trim().Split(' ');
        }

        Conn Relay(string cookie)
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            s.Connect("127.0.0.1", h.server.RelayPort);
            // A handshake that stalls fails the test instead of holding it.
            s.ReceiveTimeout = 5000;
            Conn relay = new Conn(s);
            relay.Send("FRIN 0 bob@nate.com " + cookie + "\r\n");
            Assert.Equal("FRIN 0", relay.ReadLine());
            return relay;
        }

        /// <summary>
        /// Bob offers a file; alice accepts with /y; returns bob's relay connection after START, or
        /// after alice's ACCEPT when start is false.
        /// </summary>
        Conn OfferToAlice(byte[] data, bool start = true)
        {
            // The offer's %09-separated fields are 1 and the encoded name, followed by the byte
            // count and cookie 77 after '|'.
            chat.Send("WHSP 5 alice@nate.com FILE REQUEST%091%09큰%20파일.bin|" + data.Length + "|77");
            Assert.True(Shows("** 상대방이 큰 파일.bin(" + data.Length + "byte) 파일 받기를 요청했습니다."));
            Type("/y");
            Assert.Equal("77", Request("REQC NEW ")[3]);
            // A second /y must not send another REQC, which is why null is expected.
            Type("/y");
            Assert.Null(bob.WaitFor("CTOC"));
            bob.SendCTOC("alice@nate.com", "REQC RES 127.0.0.1:5000 77\r\n");
            // After bob's REQC RES, alice asks for the relay; field 4 of her request is the cookie
            // bob then uses on it.
            string[] fr = Request("REQC FR 127.0.0.1:" + h.server.RelayPort + " 77 ");
            Conn relay = Relay(fr[4]);
            Assert.Equal("ATHC 0 100", relay.ReadLine());
            Assert.Equal("ATHC 0 100 0", relay.ReadLine());
            Assert.Equal("FILE 0 ACCEPT 77 0", relay.ReadLine());
            if (!start)
                return relay;
            // The line reaches alice in two reads.
            relay.Send("FILE 0 INFO FILE");
            Harness.Wait(300);
            relay.Send("NAME " + data.Length + " CHAT 0\r\n");
            Assert.Equal("FILE 1 START 0 0", relay.ReadLine());
            return relay;
        }

        /// <summary>Alice offers a new file; returns its cookie from the request bob's chat gets.</summary>
        string Offer(string name, int trid)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            // The file holds its own name as its text; the number passed as trid is the
            // transaction number expected in alice's WHSP, and '|' field 2 is the cookie.
            File.WriteAllText(path, name);
            friend.chatForm.network.SendFILE(path);
            return chat.WaitFor("WHSP " + trid + " alice@nate.com FILE REQUEST").Split('|')[2];
        }

        /// <summary>Bob takes alice's offer through the relay; returns his relay connection after ATHC.</summary>
        Conn TakeOffer(string cookie)
        {
            bob.SendCTOC("alice@nate.com", "REQC NEW 127.0.0.1:5000 " + cookie + "\r\n");
            Assert.Equal(cookie, Request("REQC RES ")[3]);
            bob.Send("REFR 9 alice@nate.com");
            string[] refr = bob.WaitFor("REFR").Split(' ');
            Conn relay = Relay(refr[4]);
            bob.SendCTOC("alice@nate.com", "REQC FR 127.0.0.1:" + refr[3] + " " + cookie + " " + refr[4] + "\r\n");
            Assert.Equal("ATHC 0 100", relay.ReadLine());
            return relay;
        }

        static void SendBlock(Conn relay, int seq, byte[] data, int offset, int count)
        {
            // The header line is followed by exactly count raw bytes with no line end, and seq is
            // the block's number on the relay.
            relay.Send(Encoding.UTF8.GetBytes("FILE " + seq + " DATA " + count + "\r\n"));
            byte[] block = new byte[count];
            Array.Copy(data, offset, block, 0, count);
            relay.Send(block);
        }

        [Fact]
        public void AFileOfSeveralBlocksArrivesWholeInDown()
        {
            // Random(7) gives the same data on each run. The 5000 bytes go as a 4096-byte block 0
            // and a 904-byte block 1, so alice's END carries seq 2.
            byte[] data = new byte[5000];
            new Random(7).NextBytes(data);
            string down = Path.Combine(Harness.Dir, "down", "큰 파일.bin");
            // A file left over from an earlier run is removed, so the comparison sees only this
            // transfer.
            File.Delete(down);

            Conn relay = OfferToAlice(data);
            Assert.True(Shows("** 큰 파일.bin 받기를 시작하였습니다."));
            SendBlock(relay, 0, data, 0, 4096);
            SendBlock(relay, 1, data, 4096, data.Length - 4096);
            Assert.Equal("FILE 2 END N 0", relay.ReadLine());
            Assert.True(Shows("** 큰 파일.bin 받기를 완료하였습니다."));
            Assert.Equal(data, File.ReadAllBytes(down));
            Assert.Equal(FileStatus.RECEIVE_SUCCESS, friend.chatForm.currentReceiveFile.GetStatus());
        }

        [Fact]
        public void AFileIsOfferedAndSentThroughTheRelay()
        {
            string path = Path.Combine(Path.GetTempPath(), "보낼 파일.txt");
            File.WriteAllText(path, "hello bob");
            h.form.fileTransferForm.Show();
            friend.chatForm.network.SendFILE(path);
            // Field 4 split on '|' gives the encoded name, the size 9 ("hello bob" is 9 bytes) and
            // the cookie.
            string[] offer = chat.WaitFor("WHSP 2 alice@nate.com FILE REQUEST").Split(' ')[4].Split('|');
            Assert.EndsWith("%09보낼%20파일.txt", offer[0]);
            Assert.Equal("9", offer[1]);
            Assert.Single(h.form.fileTransferForm.sendNode.Nodes);

            Conn relay = TakeOffer(offer[2]);
            // ACCEPT is cut inside the word and sent 300 ms apart, so alice has to join the two
            // reads.
            relay.Send("FILE 0 ACC");
            Harness.Wait(300);
            relay.Send("EPT " + offer[2] + " 0\r\n");
            Assert.Equal("FILE 0 INFO FILENAME 9 CHAT 0", relay.ReadLine());
            relay.Send("FILE 1 START 0 0\r\n");
            Assert.True(Shows("** 보낼 파일.txt 파일 보내기를 시작하였습니다."));
            Assert.Equal("FILE 0 DATA 9", relay.ReadLine());
            Assert.Equal("hello bob", Encoding.UTF8.GetString(relay.ReadBytes(9)));
            relay.Send("FILE 2 END N 0\r\n");
            Assert.True(Shows("** 보낼 파일.txt 파일 보내기를 완료하였습니다."));
            h.form.fileTransferForm.Close();
            // The sent file is let go of.
            Assert.True(Harness.Pump(delegate
            {
                try { File.WriteAllText(path, "again"); return true; }
                catch (IOException) { return false; }
            }, 2000));
        }

        [Fact]
        public void ARelayThatClosesEndsTheTransfersThreadsOnBothSides()
        {
            // With start false the transfer stops after ACCEPT, so alice's receive thread is still
            // waiting when the relay closes.
            Conn relay = OfferToAlice(new byte[3], false);
            Thread receive = Harness.Get<Thread>(friend.chatForm.currentReceiveFile.network, "receiveThread");
            relay.Close();
            Assert.True(Harness.Pump(() => !receive.IsAlive, 3000));

            relay = TakeOffer(Offer("e.txt", 2));
            // On the sending side the thread field also bears the name receiveThread.
            Thread send = Harness.Get<Thread>(SendFile.CURRENT_FILE.network, "receiveThread");
            relay.Close();
            Assert.True(Harness.Pump(() => !send.IsAlive, 3000));
        }

        [Fact]
        public void RefusingAFileTellsTheSenderEitherWay()
        {
            chat.Send("WHSP 5 alice@nate.com FILE REQUEST%091%09a.txt|3|88");
            Assert.True(Shows("** 상대방이 a.txt(3byte) 파일 받기를 요청했습니다."));
            Type("/n");
            // /n answers with a NACK whose '|' field 2 is the offer's cookie 88.
            Assert.Equal("88", chat.WaitFor("WHSP 0 alice@nate.com FILE NACK").Split('|')[2]);
            Assert.True(Shows("** a.txt받기를 거절하였습니다."));

            // Bob refuses alice's own b.txt offer by echoing back the cookie she sent.
            chat.Send("WHSP 5 alice@nate.com FILE NACK%09b.txt|5|" + Offer("b.txt", 2));
            Assert.True(Shows("** 상대방이 b.txt 파일 받기를 거절하였습니다."));
        }

        [Fact]
        public void CancellingATransferInProgressShowsOnBothSides()
        {
            byte[] data = new byte[8192];
            Conn relay = OfferToAlice(data);
            SendBlock(relay, 0, data, 0, 4096);
            ReceiveFile file = friend.chatForm.currentReceiveFile;
            // Only the first of two blocks is sent, and the cancel waits for 4096 bytes of
            // progress so it happens mid-transfer.
            Assert.True(Harness.Pump(() => file.network.progressSize == 4096, 5000));

            Harness.Click(h.form, "fileTransMenu");
            TreeView files = Harness.Get<TreeView>(h.form.fileTransferForm, "fileTreeView");
            files.SelectedNode = file.GetNode();
            Harness.Click(h.form.fileTransferForm, "cancelMenu");
            Assert.Equal(new[] { "큰 파일.bin 파일 전송을 취소하시겠습니까?" }, Harness.Messages);
            // The cancel goes to bob's chat as FILE CANCEL with 1 and cookie 77.
            Assert.EndsWith("FILE CANCEL%091%0977", chat.WaitFor("WHSP 0 alice@nate.com"));
            Assert.Contains("상태 : 받는 중 취소", Harness.Get<TextBox>(h.form.fileTransferForm, "statusTextBox").Text);

            // Bob then cancels alice's c.txt offer by its cookie, and alice shows that he did.
            chat.Send("WHSP 0 alice@nate.com FILE CANCEL%091%09" + Offer("c.txt", 2));
            Assert.True(Shows("** 상대방이 c.txt 파일 받기를 취소하였습니다."));
            h.form.fileTransferForm.Close();
        }
    }
}
