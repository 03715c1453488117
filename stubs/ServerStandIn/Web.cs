// The stand-in's text-message web pages, reached as an HTTP proxy: the client asks fixed addresses
// and is started with http_proxy pointing here, so requests arrive in absolute form.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace ServerStandIn
{
    public partial class Server
    {
        /// <summary>
        /// Answers one proxied HTTP request per connection and then closes it. ServeWeb reads the
        /// request line, the headers and a form body of Content-Length bytes, then maps the
        /// SMSSESSION cookie to an account through webSessions. A matching login ticket and ID on
        /// the first page start a session and set its cookies. The other pages need that session to
        /// show the account's message count or to spend one, and each message sent is recorded in
        /// SentMessages. Pages are gzipped when Accept-Encoding names gzip.
        /// </summary>
        public int WebPort;
        /// <summary>Each text message delivered: "to|from|sender id|text".</summary>
        public List<string> SentMessages = new List<string>();
        /// <summary>Each request line that reached the pages.</summary>
        public List<string> WebRequests = new List<string>();
        private Dictionary<string, string> webSessions = new Dictionary<string, string>();

        private void ServeWeb(Conn c)
        {
            string request = c.ReadLine();
            if (request == null)
                return;
            lock (state)
                WebRequests.Add(request);
            int length = 0;
            string cookie = "", line, accept = "";
            while ((line = c.ReadLine()) != null && line != "")
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(15).Trim());
                else if (line.StartsWith("Cookie:", StringComparison.OrdinalIgnoreCase))
                    cookie += line.Substring(7);
                else if (line.StartsWith("Accept-Encoding:", StringComparison.OrdinalIgnoreCase))
                    accept = line;
            }
            string form = length > 0 ? Encoding.UTF8.GetString(c.ReadBytes(length)) : "";

            string[] f = request.Split(' ');
            string target = Regex.Replace(f[1], "^http://[^/]*", "");
            int q = target.IndexOf('?');
            Dictionary<string, string> query = Query(q == -1 ? "" : target.Substring(q + 1));
            string id = null;
            Match m = Regex.Match(cookie, "SMSSESSION=([^;\\s]+)");
            if (m.Success)
                lock (state)
                    webSessions.TryGetValue(m.Groups[1].Value, out id);
            Account a = id != null ? accounts[id] : null;
            string path = q == -1 ? target : target.Substring(0, q), headers = "", page = null;

            if (path == "/nateon30/nateonsms.jsp")
            {
                string ticket = query.ContainsKey("TICKET") ? query["TICKET"] : "", owner;
                page = "<html></html>";
                lock (state)
                {
                    if (query.ContainsKey("ID") && tickets.TryGetValue(ticket, out owner) && owner == query["ID"])
                    {
                        string session = NewKey();
                        webSessions[session] = owner;
                        headers = "Set-Cookie: SMSSESSION=" + session + "; path=/\r\nSet-Cookie: SMSID=" + owner + "; path=/\r\n";
                    }
                }
            }
            else if (path == "/nateon2007/sms.jsp" && a != null)
            {
                // The form names the login ticket; without it the page holds no count.
                string ticket, owner;
                page = "<html></html>";
                lock (state)
                    if (Query(form).TryGetValue("ticket", out ticket) && tickets.TryGetValue(ticket, out owner) && owner == a.id)
                        page = "<script>var freeAmount = \"" + a.smsLeft + "\";</script>";
            }
            else if (path == "/servlets/NateonSparrow" && a != null)
            {
                string to = query.ContainsKey("receivenum") ? query["receivenum"] : "";
                page = "<html>not sent</html>";
                lock (state)
                {
                    if (a.smsLeft > 0 && Regex.IsMatch(to, "^[0-9]{10,}$") && query.ContainsKey("v_message"))
                    {
                        a.smsLeft--;
                        string text = Decode(query["v_message"]);
                        string record = to + "|" + (query.ContainsKey("sendnum") ? query["sendnum"] : "") + "|" + a.id + "|" + text;
                        SentMessages.Add(record);
                        Console.WriteLine("SMS " + record);
                        page = "<script>window.open('/nateon2007/sms_result.jsp?receivenum=" + to + "');</script>";
                    }
                }
            }
            else if (path == "/nateon2007/sms_result.jsp" && a != null)
                page = "<span class=\"PopOrn\">" + a.smsLeft + "</span>";

            byte[] body = Encoding.UTF8.GetBytes(page ?? "not found");
            // As a web server does, a page is sent compressed where the request allows it.
            if (page != null && accept.Contains("gzip"))
            {
                MemoryStream packed = new MemoryStream();
                using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress))
                    gzip.Write(body, 0, body.Length);
                body = packed.ToArray();
                headers += "Content-Encoding: gzip\r\n";
            }
            // Reached as a proxy, it says so in Proxy-Connection as well: Mono reads only that one
            // and would otherwise send its next request on this closed connection.
            c.Send((page != null ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: text/html; charset=utf-8\r\n"
                + headers + "Content-Length: " + body.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n\r\n");
            c.Send(body);
            c.Close();
        }

        private static Dictionary<string, string> Query(string query)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in query.Split('&'))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                    values[pair.Substring(0, i)] = pair.Substring(i + 1);
            }
            return values;
        }

        /// <summary>%XX bytes, taken as UTF-8.</summary>
        private static string Decode(string text)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '%' && i + 2 < text.Length)
                {
                    bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                    bytes.Add((byte)text[i]);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }
}
