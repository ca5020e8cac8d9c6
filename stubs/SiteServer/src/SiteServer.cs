// A stand-in for the web sites the gatherers visit: a small web server on 127.0.0.1 that answers
// proxy-style requests ("GET http://host/path?query HTTP/1.1"), plain ones (by their Host header) and
// CONNECT host:443 (TLS under siteserver.pfx, then the same) from the files <folder>/<host>/<path>,
// the query kept in the file name as it stands; a path ending in "/" reads index.html; 404 for a missing file.
// siteserver.pfx (key and certificate, empty password) and siteserver.crt: self-signed, CN=SiteServer stand-in, for
// *.qzone.qq.com and localhost, made with openssl req -x509 and openssl pkcs12 -export (SHA1-3DES, which Mono reads).
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace SiteServer
{
    public class Server
    {
        private TcpListener m_listener;
        private string m_strFolder;
        private X509Certificate2 m_cert;

        // strPfx: the TLS certificate with its key (empty password); siteserver.pfx beside the exe when null
        public Server(int nPort, string strFolder, string strPfx = null)
        {
            m_listener = new TcpListener(IPAddress.Loopback, nPort);
            m_strFolder = strFolder;
            m_cert = new X509Certificate2(strPfx ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "siteserver.pfx"), "");
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = m_listener.AcceptTcpClient();
                        ThreadPool.QueueUserWorkItem(_ => Serve(client));
                    }
                }
                catch (Exception) { }   // Stop
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    Stream stream = client.GetStream();
                    string[] arrLine = ReadLine(stream).Split(' ');
                    string strHost = null;
                    if (arrLine[0] == "CONNECT")
                    {
                        strHost = arrLine[1];
                        while (ReadLine(stream) != "") { }
                        Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                        SslStream ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(m_cert);
                        stream = ssl;
                        arrLine = ReadLine(stream).Split(' ');
                    }
                    string strTarget = arrLine[1];
                    int nLength = 0;
                    for (string strHeader = ReadLine(stream); strHeader != ""; strHeader = ReadLine(stream))
                    {
                        int nPos = strHeader.IndexOf(':');
                        string strName = strHeader.Substring(0, nPos).ToLower();
                        if (strName == "host" && strHost == null) strHost = strHeader.Substring(nPos + 1).Trim();
                        if (strName == "content-length") nLength = int.Parse(strHeader.Substring(nPos + 1).Trim());
                    }
                    for (int i = 0; i < nLength; i++) stream.ReadByte();   // a posted body is read and left
                    if (strTarget.StartsWith("http://") || strTarget.StartsWith("https://"))
                    {
                        int nStart = strTarget.IndexOf("//") + 2;
                        int nSlash = strTarget.IndexOf('/', nStart);
                        strHost = nSlash < 0 ? strTarget.Substring(nStart) : strTarget.Substring(nStart, nSlash - nStart);
                        strTarget = nSlash < 0 ? "/" : strTarget.Substring(nSlash);
                    }
                    strHost = strHost.Split(':')[0];
                    string strFile = Path.Combine(m_strFolder, strHost, strTarget.TrimStart('/'));
                    if (strTarget.EndsWith("/")) strFile = Path.Combine(strFile, "index.html");
                    if (File.Exists(strFile))
                    {
                        byte[] arrBody = File.ReadAllBytes(strFile);
                        Write(stream, "HTTP/1.1 200 OK\r\nContent-Length: " + arrBody.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(arrBody, 0, arrBody.Length);
                    }
                    else
                    {
                        Write(stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                    }
                    stream.Flush();
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
            {
                if (b != '\r') sb.Append((char)b);
            }
            return sb.ToString();
        }

        private static void Write(Stream stream, string strText)
        {
            byte[] arr = Encoding.ASCII.GetBytes(strText);
            stream.Write(arr, 0, arr.Length);
        }

        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("SiteServer <port> <folder> [<pfx>]");
                return;
            }
            new Server(int.Parse(args[0]), args[1], args.Length > 2 ? args[2] : null).Start();
            Console.WriteLine("SiteServer on 127.0.0.1:" + args[0] + " serving " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
