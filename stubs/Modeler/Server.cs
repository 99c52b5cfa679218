// Stand-in for the 3D printer ("the modeler"), a device that is not rebuilt here; used by the tests and for trying the programs.
// TLS listener on 127.0.0.1: one thread per connection, requests read and answered one after another.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Modeler;

/// <summary>Per-connection state: how far each file has been sent by GetFile (cmd 17, then 38).</summary>
public sealed class Connection
{
    public readonly Dictionary<string, long> FileOffsets = new Dictionary<string, long>();
    int generation = State.Generation;

    /// <summary>Forgets the offsets when the state has been reloaded since they were set.</summary>
    public void Sync()
    {
        if (generation == State.Generation) return;
        FileOffsets.Clear();
        generation = State.Generation;
    }
}

public sealed class Server
{
    /// <summary>Requests that always send a 255-byte buffer, whatever their length byte says.</summary>
    static readonly int[] Fixed255 = { 95, 97, 121, 122, 123 };

    readonly X509Certificate2 certificate = MakeCertificate();

    static X509Certificate2 MakeCertificate()
    {
        using RSA rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=modeler", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        // Round trip through PKCS#12 so that SslStream can use the private key on Linux.
        return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
    }

    /// <summary>Starts listening on 127.0.0.1:port (0 = any free port) and returns the actual port.</summary>
    public int Listen(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "accept " + port }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    void AcceptLoop(TcpListener listener)
    {
        while (true)
        {
            TcpClient client;
            try { client = listener.AcceptTcpClient(); }
            catch (Exception e) { Program.Log("accept failed: " + e.Message); return; }
            new Thread(() => Serve(client)) { IsBackground = true, Name = "connection" }.Start();
        }
    }

    void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                client.NoDelay = true;
                using var tls = new SslStream(client.GetStream(), false);
                tls.AuthenticateAsServer(new SslServerAuthenticationOptions
                {
                    ServerCertificate = certificate,
                    ClientCertificateRequired = false,
                    EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13,
                    CertificateRevocationCheckMode = X509RevocationMode.NoCheck,
                });
                var connection = new Connection();
                var head = new byte[4];
                while (ReadExact(tls, head, true))
                {
                    int cmd = head[0];
                    int length = Array.IndexOf(Fixed255, cmd) >= 0 ? 255 - 4 : head[2] * 256 + head[3];
                    var body = new byte[length];
                    ReadExact(tls, body, false);
                    Reply reply = Commands.Handle(connection, head, body);
                    if (Program.Verbose)
                        Program.Log("cmd " + cmd + " [" + Convert.ToHexString(head) + " " + Convert.ToHexString(body, 0, Math.Min(length, 16))
                                    + "] -> status " + reply.Status + ", " + reply.Payload.Length + " bytes");
                    Write(tls, reply);
                }
            }
            catch (IOException e) when (!Program.Verbose) { _ = e; }
            catch (Exception e) { Program.Log("connection: " + e.GetBaseException().Message); }
        }
    }

    /// <summary>Fills buf; false on a clean end of stream before the first byte when allowed.</summary>
    static bool ReadExact(Stream s, byte[] buf, bool eofAllowed)
    {
        int read = 0;
        while (read < buf.Length)
        {
            int n = s.Read(buf, read, buf.Length - read);
            if (n == 0)
            {
                if (read == 0 && eofAllowed) return false;
                throw new IOException("connection closed inside a request");
            }
            read += n;
        }
        return true;
    }

    /// <summary>Reply header [status, 0, len_hi, len_lo], then the payload, in one write.</summary>
    static void Write(Stream s, Reply reply)
    {
        byte[] payload = reply.Payload;
        var frame = new byte[4 + payload.Length];
        frame[0] = reply.Status;
        frame[2] = (byte)(payload.Length >> 8);
        frame[3] = (byte)payload.Length;
        payload.CopyTo(frame, 4);
        s.Write(frame, 0, frame.Length);
        s.Flush();
    }
}
