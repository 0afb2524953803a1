// Stand-in for the game's servers, all on 127.0.0.1: the web and patch server the launcher asks
// (launcher/info, launcher/patcher, launcher/patches, launcher/utilities/login.php), the File
// Security server on CheckPort and the game's proxy port, which sends back what it receives.
// Usage: StandInServer <folder> <web port> <check port> <proxy port> <encryption key>
//   <folder>/web          served as the web root ("/" answers 200)
//   <folder>/accounts.txt one "name password" a line, read by login.php
//   <folder>/files        the server's own copy of the files that File Security checks
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using MelroLia.FileSecurity.Networking;

namespace StandInServer
{
    public class Server
    {
        private readonly string root;
        private readonly string key;

        public Server(string root, string key)
        {
            this.root = root;
            this.key = key;
        }

        public static void Main(string[] args)
        {
            new Server(args[0], args[4]).Start(int.Parse(args[1]), int.Parse(args[2]), int.Parse(args[3]));
            Console.WriteLine("Stand-in server on 127.0.0.1: web {0}, File Security {1}, proxy {2}", args[1], args[2], args[3]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int webPort, int checkPort, int proxyPort)
        {
            var http = new HttpListener();
            http.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", webPort));
            http.Start();
            Background(() =>
            {
                while (true)
                {
                    HttpListenerContext context = http.GetContext();
                    ThreadPool.QueueUserWorkItem(state => Serve(context));
                }
            });
            Listen(checkPort, Check);
            Listen(proxyPort, Echo);
        }

        #region Web
        private void Serve(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.TrimStart('/');
            byte[] body = null;

            if (path == "")
                body = new byte[0];
            else if (path == "launcher/utilities/login.php")
                body = Encoding.ASCII.GetBytes(Login(context.Request.QueryString["User"], context.Request.QueryString["Pass"]));
            else if (File.Exists(Path.Combine(root, "web", path)))
                body = File.ReadAllBytes(Path.Combine(root, "web", path));

            context.Response.StatusCode = body == null ? 404 : 200;
            if (body != null) context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private string Login(string user, string pass)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(root, "accounts.txt")))
            {
                string[] account = line.Split(' ');
                if (account[0] != user) continue;

                if (string.Equals(Hex(SHA384.Create().ComputeHash(Encoding.UTF8.GetBytes(account[1]))), pass, StringComparison.OrdinalIgnoreCase))
                    return "OK#" + Guid.NewGuid().ToString("N");
                return "Wrong Password.";
            }
            return "Wrong Username.";
        }
        #endregion

        #region File Security and proxy
        private void Check(Socket socket)
        {
            Console.WriteLine("File Security: {0}", Receive(socket));

            string dir = Path.Combine(root, "files");
            string[] files = Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            Send(socket, string.Join(",", files));

            string reply = "All Good!";
            foreach (string entry in Receive(socket).Split(','))
            {
                string[] pair = entry.Split('#');
                string md5 = File.Exists(Path.Combine(dir, pair[0])) ? Hex(MD5.Create().ComputeHash(File.ReadAllBytes(Path.Combine(dir, pair[0])))) : "";
                if (!string.Equals(md5, pair[1], StringComparison.OrdinalIgnoreCase))
                {
                    reply = pair[0] + " differs from the server's copy.";
                    break;
                }
            }
            Send(socket, reply);
        }

        private static void Echo(Socket socket)
        {
            var buffer = new byte[65536];
            int length;
            while ((length = socket.Receive(buffer)) > 0)
                socket.Send(buffer, length, SocketFlags.None);
        }

        private string Receive(Socket socket)
        {
            var buffer = new byte[65536];
            int length = socket.Receive(buffer);
            return Crypto.Decrypt(Encoding.ASCII.GetString(buffer, 0, length), key);
        }

        private void Send(Socket socket, string message)
        {
            socket.Send(Encoding.ASCII.GetBytes(Crypto.Encrypt(message, key)));
        }
        #endregion

        private static void Listen(int port, Action<Socket> handle)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Background(() =>
            {
                while (true)
                {
                    Socket socket = listener.AcceptSocket();
                    Background(() =>
                    {
                        try { using (socket) handle(socket); }
                        catch (Exception) { }
                    });
                }
            });
        }

        private static void Background(ThreadStart body)
        {
            new Thread(body) { IsBackground = true }.Start();
        }

        private static string Hex(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
