// A stand-in for the result system's SQL Server, for local runs and tests: it serves a SQLite file
// over TDS, the protocol Microsoft.Data.SqlClient speaks, and answers SQL Server Browser requests.
// Usage: SqlServerStandIn [port (1433)] [database file (result.sqlite3 next to the executable)]
// A missing database file is created from sample.sql (schema and one sample meet).
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Program
{
    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
        string dbPath = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "result.sqlite3"));
        if (!File.Exists(dbPath)) CreateDatabase(dbPath);
        string connectionString = new SqliteConnectionStringBuilder { DataSource = dbPath }.ToString();

        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
        var cert = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        StartBrowser(port);
        Console.WriteLine($"listening on 127.0.0.1:{port}");
        Console.Out.Flush();
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => Serve(client, cert, connectionString)) { IsBackground = true }.Start();
        }
    }

    // Builds the file under a temporary name first, so a failed load leaves no half-made database.
    static void CreateDatabase(string dbPath)
    {
        string tmp = dbPath + ".tmp";
        File.Delete(tmp);
        using (var db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = tmp, Pooling = false }.ToString()))
        {
            db.Open();
            using var cmd = db.CreateCommand();
            cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample.sql"));
            cmd.ExecuteNonQuery();
        }
        File.Move(tmp, dbPath);
        Console.WriteLine($"created {dbPath} from sample.sql");
    }

    // SQL Server Browser (SSRP, UDP 1434): answers a client's enumeration or instance request.
    static void StartBrowser(int port)
    {
        UdpClient udp;
        try { udp = new UdpClient(new IPEndPoint(IPAddress.Any, 1434)); }
        catch (SocketException e)
        {
            Console.WriteLine($"note: UDP port 1434 unavailable ({e.Message}); server discovery is off");
            return;
        }
        byte[] text = Encoding.ASCII.GetBytes(
            $"ServerName;{Environment.MachineName};InstanceName;MSSQLSERVER;IsClustered;No;Version;16.0.0.0;tcp;{port};;");
        // Every request gets this same reply, naming instance MSSQLSERVER and version 16.0.0.0.
        // SQL Server Browser instead lists the machine's real instances and answers an instance
        // request (0x04) only for the instance it names.
        byte[] reply = [0x05, (byte)text.Length, (byte)(text.Length >> 8), .. text];
        new Thread(() =>
        {
            while (true)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] req = udp.Receive(ref from);
                    if (req.Length > 0 && req[0] is 0x02 or 0x03 or 0x04) udp.Send(reply, reply.Length, from);
                }
                catch (SocketException) { }
            }
        }) { IsBackground = true }.Start();
    }

    static void Serve(TcpClient client, X509Certificate2 cert, string connectionString)
    {
        using var _ = client;
        try
        {
            var net = client.GetStream();
            var (type, _) = ReadMessage(net);
            if (type != 0x12) return;
            // PRELOGIN reply: VERSION 16.0.2000.0 and ENCRYPTION = ON.
            SendMessage(net, 0x04, [0x00, 0, 11, 0, 6, 0x01, 0, 17, 0, 1, 0xFF, 16, 0, 0x07, 0xD0, 0, 0, 0x01]);
            var wrapper = new HandshakeStream(net);
            using var ssl = new SslStream(wrapper);
            // The certificate is a new self-signed one for CN=localhost, made at each start. A
            // client that validates certificates must therefore be set to trust the server
            // certificate.
            ssl.AuthenticateAsServer(cert, false, false);
            wrapper.Wrapping = false;
            using var db = new SqliteConnection(connectionString);
            db.Open();
            while (true)
            {
                var (t, payload) = ReadMessage(ssl);
                if (payload == null) return;
                SendMessage(ssl, 0x04, Tds.Handle(t, payload, db));
            }
        }
        catch (Exception e) when (e is not (IOException or SocketException)) { Console.Error.WriteLine($"connection closed: {e.Message}"); }
        catch (Exception) { }
    }

    // Reads one TDS message (its packets up to the one with the end-of-message bit); null at end of stream.
    static (byte, byte[]?) ReadMessage(Stream s)
    {
        var body = new MemoryStream();
        byte type = 0, status = 0;
        while ((status & 0x01) == 0)
        {
            byte[]? header = ReadExact(s, 8);
            if (header == null) return (0, null);
            type = header[0];
            status = header[1];
            byte[]? data = ReadExact(s, ((header[2] << 8) | header[3]) - 8);
            if (data == null) return (0, null);
            body.Write(data);
        }
        return (type, body.ToArray());
    }

    internal static byte[]? ReadExact(Stream s, int count)
    {
        var buffer = new byte[count];
        for (int done = 0; done < count;)
        {
            int n = s.Read(buffer, done, count - done);
            if (n == 0) return null;
            done += n;
        }
        return buffer;
    }

    // Sends a message split into packets of at most 4096 bytes.
    internal static void SendMessage(Stream s, byte type, byte[] data)
    {
        // Packets are capped at 4096 bytes whatever packet size the login asked for. SQL Server
        // uses the negotiated size.
        const int max = 4096 - 8;
        int offset = 0, packetId = 1;
        do
        {
            int n = Math.Min(max, data.Length - offset);
            bool last = offset + n == data.Length;
            var packet = new byte[n + 8];
            packet[0] = type;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[6] = (byte)packetId++;
            Array.Copy(data, offset, packet, 8, n);
            s.Write(packet);
            offset += n;
        } while (offset < data.Length);
        s.Flush();
    }
}

// Under SslStream during the TLS handshake: TLS records travel inside TDS PRELOGIN packets.
// Once Wrapping is off, bytes pass straight through.
class HandshakeStream(Stream inner) : Stream
{
    public bool Wrapping = true;
    byte[] pending = [];
    int pos;

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!Wrapping) return inner.Read(buffer, offset, count);
        if (pos == pending.Length)
        {
            byte[]? header = Program.ReadExact(inner, 8);
            if (header == null) return 0;
            pending = Program.ReadExact(inner, ((header[2] << 8) | header[3]) - 8) ?? [];
            pos = 0;
        }
        int n = Math.Min(count, pending.Length - pos);
        Array.Copy(pending, pos, buffer, offset, n);
        pos += n;
        return n;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (Wrapping) Program.SendMessage(inner, 0x12, buffer[offset..(offset + count)]);
        else inner.Write(buffer, offset, count);
    }

    public override void Flush() => inner.Flush();
    public override bool CanRead => true;
    public override bool CanWrite => true;
    public override bool CanSeek => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
}
