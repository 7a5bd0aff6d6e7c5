// Stand-in for the back-end server's push channel (the push-channel app nwbc_apc), which the
// client's PushChannel.ConnectToApc opens as wss://<host>:<port>/sap/bc/apc/sap/nwbc_apc.
// Serves one client on 127.0.0.1 over TLS: accepts the WebSocket at that path, pushes each system
// message of the given JSON array file as one JSON text frame (keys MESSAGE1..3, SERVER_NAME, ...),
// prints each frame the client sends back, then closes the channel and exits.
// Usage: PushChannelServer <cert.pfx> <pfx password> <messages.json> [port]
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Script.Serialization;

namespace PushChannelServer
{
    public static class Program
    {
        private const string Path = "/sap/bc/apc/sap/nwbc_apc";

        public static int Main(string[] args)
        {
            var cert = new X509Certificate2(args[0], args[1]);
            var serializer = new JavaScriptSerializer();
            var messages = serializer.Deserialize<object[]>(File.ReadAllText(args[2]));
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 3 ? int.Parse(args[3]) : 0);
            listener.Start();
            Console.WriteLine("Listening on wss://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + Path);
            using (var client = listener.AcceptTcpClient())
            using (var ssl = new SslStream(client.GetStream()))
            {
                listener.Stop();
                ssl.AuthenticateAsServer(cert, false, SslProtocols.Tls12, false);
                if (!Handshake(ssl))
                {
                    return 1;
                }
                foreach (var message in messages)
                {
                    WriteFrame(ssl, 0x1, Encoding.UTF8.GetBytes(serializer.Serialize(message)));
                    PrintFrame(ssl);
                }
                WriteFrame(ssl, 0x8, new byte[] { 0x03, 0xE8 }); // close, 1000 normal closure
                // The client answers with its own close frame; one that goes away without it ends
                // the channel too.
                ssl.ReadTimeout = 5000;
                try
                {
                    while (PrintFrame(ssl) != 0x8)
                    {
                    }
                }
                catch (IOException)
                {
                    Console.WriteLine("client left without closing the channel");
                }
            }
            return 0;
        }

        // Reads the HTTP upgrade request and answers 101, or 404 for any other path.
        private static bool Handshake(Stream stream)
        {
            string line, requestLine = ReadLine(stream), key = null;
            while ((line = ReadLine(stream)).Length > 0)
            {
                if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase))
                {
                    key = line.Substring(18).Trim();
                }
                else if (line.StartsWith("Cookie:", StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine(line);
                }
            }
            Console.WriteLine(requestLine);
            if (key == null || requestLine.Split(' ')[1] != Path)
            {
                Write(stream, "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                return false;
            }
            string accept;
            using (var sha1 = SHA1.Create())
            {
                accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            }
            Write(stream, "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            return true;
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r') line.Append((char)b);
            }
            return line.ToString();
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        // Server frames are unmasked and unfragmented.
        private static void WriteFrame(Stream stream, byte opcode, byte[] payload)
        {
            var frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                frame.WriteByte((byte)payload.Length);
            }
            else
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(payload.Length >> 8));
                frame.WriteByte((byte)payload.Length);
            }
            frame.Write(payload, 0, payload.Length);
            stream.Write(frame.ToArray(), 0, (int)frame.Length);
        }

        // Reads one masked client frame, prints it and returns its opcode.
        private static int PrintFrame(Stream stream)
        {
            var head = ReadExactly(stream, 2);
            long length = head[1] & 0x7F;
            if (length >= 126)
            {
                var extended = ReadExactly(stream, length == 126 ? 2 : 8);
                length = 0;
                foreach (var b in extended) length = (length << 8) | b;
            }
            var mask = (head[1] & 0x80) != 0 ? ReadExactly(stream, 4) : new byte[4];
            var payload = ReadExactly(stream, (int)length);
            for (int i = 0; i < payload.Length; i++) payload[i] ^= mask[i % 4];
            int opcode = head[0] & 0x0F;
            Console.WriteLine(opcode == 0x8 ? "client closed the channel" : "client sent: " + Encoding.UTF8.GetString(payload));
            return opcode;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0) throw new EndOfStreamException();
            }
            return buffer;
        }
    }
}
