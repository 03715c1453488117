/*
 * Carries a line-based text protocol over a socket. The send helpers encode strings as UTF-8 and
 * can add CRLF or a trailing space. The receive helpers read whatever is buffered, one line, or an
 * exact byte count. In the background, ReceiveThreadRun splits incoming text into lines and queues
 * them, then hands off to ProcessThreadRun through two auto-reset events, which passes each line
 * to the overridable ProcessReceiveData. Send and receive failures are reported to
 * listener.NetworkEvent with ERROR and ERROR_NETWORK instead of being thrown, so callers see null
 * or nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.Net.Sockets;

namespace MateOn
{
    public class NetworkBase
    {
        // The default of the LoginIP setting in property.txt.
        public const string LOGIN_IP = "203.0.113.91";
        protected const int LOGIN_PORT = 5004;

        /// <summary>
        /// ERROR is the event name this class passes to listener.NetworkEvent on any failure; its
        /// second argument is ERROR_NETWORK.
        /// </summary>
        public const string ERROR = "ERROR";
        public const string PVER = "PVER";
        public const string AUTH = "AUTH";
        public const string REQS = "REQS";
        public const string LSIN = "LSIN";
        public const string CONF = "CONF";
        public const string LIST = "LIST";
        public const string GLST = "GLST";
        public const string INFY = "INFY";
        public const string ONST = "ONST";
        public const string NTFY = "NTFY";

        public const string ERROR_NETWORK = "NETWORK";
        public const string LOGIN_SERVER = "LOGIN_SERVER";

        /// <summary>
        /// Must be set before any send or receive can fail, since most catch blocks call it without
        /// a null check.
        /// </summary>
        protected NetworkListener listener;
        protected NetworkSyncEvents syncEvents;
        protected Thread receiveThread;
        protected Thread processThread;
        protected Socket socket;
        /// <summary>
        /// Lines go from the receive thread to the process thread; Enqueue and Dequeue both run
        /// under lock(queue).
        /// </summary>
        protected Queue<string> queue;
        /// <summary>
        /// Both threads check this after each round and in their catch blocks, to tell a requested
        /// stop from a network failure.
        /// </summary>
        protected bool bExitThread;

        /// <summary>
        /// Text after the last '\n' of a read, put in front of the next decoded chunk; starts null,
        /// which concatenates as empty.
        /// </summary>
        protected string remainData;
        /// <summary>
        /// Same array the receive loop reuses, so its contents change on every read and only the
        /// first count bytes are new.
        /// </summary>
        protected byte[] receivedData;
        protected string receivedString;

        /// <summary>
        /// Adds CRLF, so each call sends one protocol line; "PING 0" goes out as 8 bytes. A null
        /// socket returns silently with no error event.
        /// </summary>
        protected void Send(Socket socket, string str)
        {
            try
            {
                if (socket == null)
                    return;

                str += "\r\n";                
                byte[] data = Encoding.UTF8.GetBytes(str);
                socket.Send(data);
            }
            catch
            {
                listener.NetworkEvent(ERROR, ERROR_NETWORK, null);
            }
        }

        /// <summary>
        /// Sends the text as-is; the caller supplies any line ending.
        /// </summary>
        protected void SendWithoutLine(Socket socket, string str)
        {
            try
            {
                if (socket == null)
                    return;

                byte[] data = Encoding.UTF8.GetBytes(str);
                socket.Send(data);
            }
            catch
            {
                listener.NetworkEvent(ERROR, ERROR_NETWORK, null);
            }
        }

        /// <summary>
        /// Ends the text with a single space byte (32), sent by a second Send call, instead of
        /// CRLF.
        /// </summary>
        protected void SendMemo(Socket socket, string str)
        {
            try
            {
                if (socket == null)
                    return;

                byte[] data = Encoding.UTF8.GetBytes(str);
                socket.Send(data);
                socket.Send(new byte[] { 32 });
            }
            catch
            {
                listener.NetworkEvent(ERROR, ERROR_NETWORK, null);
            }
        }

        protected void Send(Socket socket, byte[] data)
        {
            try
            {
                if (socket == null)
                    return;

                socket.Send(data, 0, data.Length, SocketFlags.None);
            }
            catch
            {
                listener.NetworkEvent(ERROR, ERROR_NETWORK, null);
            }
        }

        /// <summary>
        /// Blocks until a chunk with non-whitespace text arrives and returns it whole, with no line
        /// framing, so it may hold several lines or part of one. Chunks starting with PING are
        /// answered with "PING 0" and waiting goes on.
        /// </summary>
        protected string ReceiveTotal(Socket socket)
        {
            try
            {
                if (socket == null)
                    return null;

                while (true)
                {
                    int count = socket.Available;
                    // Retries at once until something is buffered.
                    if (count == 0)
                        continue;

                    byte[] received = new byte[count];
                    int receivedCount = socket.Receive(received);
                    string receivedStr = Encoding.UTF8.GetString(received, 0, receivedCount);

                    if (receivedStr.Trim().Length == 0)
                    {
                        continue;
                    }

                    if (receivedStr.StartsWith("PING"))
                    {
                        Send(socket, "PING 0");
                    }
                    else
                        return receivedStr;
                }
            }
            catch
            {
                listener.NetworkEvent(ERROR, ERROR_NETWORK, null);
            }

            //-- IDLE 상태에서 에러가 난 경우
            return null;
        }

        /// <summary>
        /// Reads one byte at a time so nothing after the '\n' is consumed; the result keeps its CR
        /// LF. A zero-byte read means the peer closed, and it is turned into an exception so the
        /// catch raises the error event and null is returned.
        /// </summary>
        protected string ReceiveLine(Socket socket)
        {
            try
            {
                if (socket == null)
                    return null;

                List<byte> list = new List<byte>();
                byte[] buffer = new byte[1];
                while (true)
                {
                    if (socket.Receive(buffer) == 0)
                        throw new SocketException((int)SocketError.ConnectionReset);
                    list.Add(buffer[0]);
                    if (buffer[0] == '\n')
                        break;
                }

                byte[] received = list.ToArray();
                string receivedStr = System.Text.Encoding.UTF8.GetString(received, 0, received.Length);
                
                return receivedStr;
            }
            catch
            {
                listener.NetworkEvent(ERROR, ERROR_NETWORK, null);
            }

            return null;
        }

        /// <summary>
        /// Receive may return fewer bytes than asked, so it loops: for count 10, reads of 6 and 4
        /// fill the buffer. A count of 0 returns an empty string without reading.
        /// </summary>
        protected string ReceiveDataCount(Socket socket, int count)
        {
            try
            {
                if (socket == null)
                    return null;

                byte[] received = new byte[count];
                int readCount = 0;
                while (readCount < count)
                {
                    int read = socket.Receive(received, readCount, count - readCount, SocketFlags.None);
                    if (read == 0)
                        throw new SocketException((int)SocketError.ConnectionReset);
                    readCount += read;
                }

                string receivedStr = System.Text.Encoding.UTF8.GetString(received, 0, received.Length);
                return receivedStr;
            }
            catch
            {
                listener.NetworkEvent(ERROR, ERROR_NETWORK, null);
            }

            return null;
        }

        /// <summary>
        /// Runs on its own thread until the peer closes, an error occurs or bExitThread is set.
        /// After each read it queues every complete line and waits for the process thread to drain
        /// the queue before reading again.
        /// </summary>
        protected void ReceiveThreadRun()
        {
            string tmpStr = "";
            byte[] received = new byte[4096];
            // The decoder keeps the bytes of a character split between two reads.
            char[] chars = new char[4096];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            try
            {
                while (true)
                {
                    //-- 최대 4096까지 둘 수 있다.
                    int count = socket.Receive(received);
                    if (count == 0)
                    {
                        // The server closed the connection: reported as a dropped connection.
                        if (!bExitThread)
                            listener.NetworkEvent(ERROR, ERROR_NETWORK, true);
                        break;
                    }

                    receivedData = received;
                    // The unfinished line kept from the last read comes first.
                    tmpStr = remainData + new string(chars, 0, decoder.GetChars(received, 0, count, chars, 0));
                    receivedString = tmpStr;

                    // Happens when the read held only the first bytes of a multi-byte character
                    // and nothing was carried over.
                    if (tmpStr == "")
                        continue;

                    while (true)
                    {
                        //-- 개행이 들어온다.
                        int index = tmpStr.IndexOf('\n');
                        if (index == -1)
                            break;

                        // A lone '\n' also ends a line; only a '\r' right before it is dropped.
                        bool hasCarriageReturn = index > 0 && tmpStr[index - 1] == '\r';
                        string one = tmpStr.Substring(0, index - (hasCarriageReturn ? 1 : 0));
                        tmpStr = tmpStr.Substring(index + 1);

                        // queue에 넣으면 main에서 처리하자!!
                        lock (queue)
                        {
                            queue.Enqueue(one);
                        }

                        //-- CTOC 요청을 받고 이후 패킷이 남아있으면 첨부파일 때문에 이상한 패킷이 생길 수 있다.
                        if (one.IndexOf("CTOC") != -1)
                            break;
                    }

                    // Whatever follows the last '\n' (or the CTOC line) is kept here and put in
                    // front of the next read; the CTOC handler takes it and clears it.
                    remainData = tmpStr;

                    // Signals the process thread, then blocks until it answers. Because of this,
                    // lines are handled in order and a handler can use or clear remainData before
                    // the next read changes it.
                    while (queue.Count != 0)
                    {
                        syncEvents.invokeProcessProtocolEvent.Set();
                        syncEvents.invokeWaitProtocolEvent.WaitOne();
                    }

                    if (bExitThread)
                        break;
                }
            }
            catch (Exception ee)
            {
                // Dispose sets bExitThread before it aborts this thread: not a network error.
                if (bExitThread)
                    return;
                // Thread failures pass true as the third argument, where the send and receive
                // helpers pass null; the message box is shown from this background thread.
                listener.NetworkEvent(ERROR, ERROR_NETWORK, true);
                System.Windows.Forms.MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// Sleeps until signalled, then empties the whole queue while holding its lock, so
        /// ProcessReceiveData runs here and the receive thread cannot enqueue mid-drain.
        /// </summary>
        protected void ProcessThreadRun()
        {
            try
            {
                while (true)
                {
                    syncEvents.invokeProcessProtocolEvent.WaitOne();
                    
                    lock (queue)
                    {
                        while (queue.Count != 0)
                        {
                            ProcessReceiveData(queue.Dequeue());
                        }
                    }

                    // Lets the waiting receive thread continue.
                    syncEvents.invokeWaitProtocolEvent.Set();

                    if (bExitThread)
                        break;
                }
            }
            catch (Exception ee)
            {
                if (bExitThread)
                    return;
                if (listener != null)
                    listener.NetworkEvent(ERROR, ERROR_NETWORK, true);

                System.Windows.Forms.MessageBox.Show(ee.Message);
            }
        }

        /// <summary>
        /// Called once per received line, without its line ending; the default ignores it and
        /// subclasses parse the commands.
        /// </summary>
        protected virtual void ProcessReceiveData(string str)
        {
        }

        /// <summary>
        /// Hashes the ASCII bytes, so any non-ASCII character becomes '?' before hashing, and
        /// returns 32 uppercase hex characters.
        /// </summary>
        protected string MD5HashCrypt(string val)
        {
            byte[] data = Encoding.ASCII.GetBytes(val);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] result = md5.ComputeHash(data);
            return BytesToHexString(result);
        }

        protected string BytesToHexString(byte[] bytes)
        {
            // MD5 yields 16 bytes, so 32 characters fit well within this capacity.
            StringBuilder sb = new StringBuilder(64);
            for (int i = 0; i < bytes.Length; i++)
            {
                // Always two uppercase digits: byte 10 gives "0A", 255 gives "FF".
                sb.Append(String.Format("{0:X2}", bytes[i]));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// Process and Wait form the handshake between the receive and process threads; each Set
    /// releases one WaitOne, then the event resets itself.
    /// </summary>
    public class NetworkSyncEvents
    {
        public AutoResetEvent invokeProcessProtocolEvent;
        public AutoResetEvent invokeWaitProtocolEvent;
        public AutoResetEvent invokeSyncProtocolEvent;

        public NetworkSyncEvents()
        {
            // All start unsignaled, so the process thread blocks until the first lines arrive.
            invokeProcessProtocolEvent = new AutoResetEvent(false);
            invokeWaitProtocolEvent = new AutoResetEvent(false);
            invokeSyncProtocolEvent = new AutoResetEvent(false);
        }
    }
}
