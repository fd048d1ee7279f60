/*
 * Two small loopback servers for notification tests. SmtpReceiver and FtpReceiver each listen on a
 * port the OS chooses, expose it through Port, and serve one client at a time on a task the
 * constructor starts. The SMTP server puts each message's MAIL and RCPT lines and its data lines,
 * with a base64 body decoded, into Messages. The FTP server records each login's user name and
 * each STOR's path and content. Tests take from these collections, and Dispose stops the listener,
 * after which the accept loop can't go on.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace NorbeVex.Tests.Notification
{
    /// <summary>
    /// The SMTP server the tests' notifications name: accepts every message on 127.0.0.1 and keeps
    /// its envelope and data.
    /// </summary>
    public sealed class SmtpReceiver : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, which Port reads back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public SmtpReceiver()
        {
            this.listener.Start();
            // The constructor returns as soon as the listener is started. Serve runs on the thread
            // pool, and a client that connects before it accepts waits in the listener's queue.
            Task.Run(() => this.Serve());
        }

        public int Port
        {
            get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
        }

        /// <summary>Each message: its MAIL FROM and RCPT TO lines, then its data.</summary>
        public BlockingCollection<string> Messages { get; } = new BlockingCollection<string>();

        private async Task Serve()
        {
            while (true)
            {
                // Clients are served one after another: the next accept waits until this session
                // ends.
                using (TcpClient client = await this.listener.AcceptTcpClientAsync())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 localhost");
                    var message = new StringBuilder();
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // The verb is the text before the first space, upper-cased, so lowercase
                        // commands are recognised too.
                        string verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "DATA")
                        {
                            writer.WriteLine("354 End with .");
                            // Data lines are read up to the lone "." line. ReadLine drops the
                            // CRLF, so each line is joined with a single \n.
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                message.Append(line).Append('\n');
                            }

                            // The envelope lines gathered before DATA and the data lines form one
                            // entry. The builder is then cleared for the next message on the same
                            // connection.
                            this.Messages.Add(Decode(message.ToString()));
                            message.Clear();
                            writer.WriteLine("250 Queued");
                        }
                        else if (verb == "QUIT")
                        {
                            writer.WriteLine("221 Bye");
                            break;
                        }
                        else
                        {
                            // Only MAIL and RCPT lines are kept. HELO, EHLO and any other command
                            // just get a 250 reply.
                            if (verb == "MAIL" || verb == "RCPT")
                            {
                                message.Append(line).Append('\n');
                            }

                            writer.WriteLine("250 OK");
                        }
                    }
                }
            }
        }

        /// <summary>The message with a base64 body written out as text.</summary>
        private static string Decode(string message)
        {
            // The headers end at the first empty line, which shows up as \n\n because lines were
            // joined with \n.
            int body = message.IndexOf("\n\n", StringComparison.Ordinal);
            if (body < 0 || !message.Substring(0, body).Contains("Content-Transfer-Encoding: base64"))
            {
                return message;
            }

            // Keeps the headers and the empty line (body + 2), removes the line breaks from the
            // base64 text, and decodes it as UTF-8. Only the header block is searched for the
            // encoding header, so a body that merely mentions it is left as is.
            return message.Substring(0, body + 2) + Encoding.UTF8.GetString(Convert.FromBase64String(message.Substring(body + 2).Replace("\n", string.Empty)));
        }

        public void Dispose()
        {
            this.listener.Stop();
        }
    }

    /// <summary>
    /// The FTP server the tests' notifications name: takes any login on 127.0.0.1 and keeps each
    /// stored file by its path, in passive mode.
    /// </summary>
    public sealed class FtpReceiver : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public FtpReceiver()
        {
            this.listener.Start();
            Task.Run(() => this.Serve());
        }

        public int Port
        {
            get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
        }

        /// <summary>The user name each login gave.</summary>
        public ConcurrentQueue<string> Users { get; } = new ConcurrentQueue<string>();

        /// <summary>Each stored file's path and content.</summary>
        public BlockingCollection<Tuple<string, string>> Files { get; } = new BlockingCollection<Tuple<string, string>>();

        private async Task Serve()
        {
            while (true)
            {
                using (TcpClient client = await this.listener.AcceptTcpClientAsync())
                using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                {
                    writer.WriteLine("220 ready");
                    // Set by PASV. STOR takes the upload on it and then stops it, so each upload
                    // needs its own PASV.
                    TcpListener data = null;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int space = line.IndexOf(' ');
                        // Splitting at the first space only keeps a path that contains spaces
                        // whole in the argument.
                        string verb = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                        string argument = space < 0 ? string.Empty : line.Substring(space + 1);
                        switch (verb)
                        {
                            case "USER":
                                this.Users.Enqueue(argument);
                                writer.WriteLine("331 Password required");
                                break;
                            case "PASS":
                                writer.WriteLine("230 Logged in");
                                break;
                            case "PWD":
                                writer.WriteLine("257 \"/\" is the current directory");
                                break;
                            case "PASV":
                                data = new TcpListener(IPAddress.Loopback, 0);
                                data.Start();
                                int port = ((IPEndPoint)data.LocalEndpoint).Port;
                                // The passive reply gives the port as two bytes, high then low.
                                // For example, port 50000 is sent as 195,80, because 195 * 256 +
                                // 80 = 50000.
                                writer.WriteLine("227 Entering Passive Mode (127,0,0,1," + (port / 256) + "," + (port % 256) + ")");
                                break;
                            case "STOR":
                                writer.WriteLine("150 Opening data connection");
                                // Reads the upload until the client closes the data connection,
                                // then records it with the STOR argument as its path.
                                using (TcpClient transfer = await data.AcceptTcpClientAsync())
                                using (var content = new StreamReader(transfer.GetStream(), Encoding.UTF8))
                                {
                                    this.Files.Add(Tuple.Create(argument, content.ReadToEnd()));
                                }

                                data.Stop();
                                writer.WriteLine("226 Transfer complete");
                                break;
                            case "QUIT":
                                writer.WriteLine("221 Bye");
                                break;
                            // Any other command, such as TYPE or CWD, is answered 200 and has no
                            // effect.
                            default:
                                writer.WriteLine("200 OK");
                                break;
                        }

                        // QUIT first writes its reply inside the switch, and only then is the
                        // session loop left here.
                        if (verb == "QUIT")
                        {
                            break;
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            this.listener.Stop();
        }
    }
}
