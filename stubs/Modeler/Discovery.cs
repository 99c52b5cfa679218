// Stand-in for the 3D printer ("the modeler"), a device that is not rebuilt here; used by the tests and for trying the programs.
// UDP discovery: a datagram starting with 0x44 (Get_Modeler_Type_Info) gets "Name=...\nVersion=...\n" back.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Modeler;

public static class Discovery
{
    public static void Start(int port)
    {
        var udp = new UdpClient(new IPEndPoint(IPAddress.Any, port)) { EnableBroadcast = true };
        new Thread(() => Loop(udp)) { IsBackground = true, Name = "discovery" }.Start();
    }

    static void Loop(UdpClient udp)
    {
        while (true)
        {
            var sender = new IPEndPoint(IPAddress.Any, 0);
            byte[] data;
            try { data = udp.Receive(ref sender); }
            catch (SocketException e) { Program.Log("discovery: " + e.Message); continue; }
            catch (ObjectDisposedException) { return; }
            if (data.Length == 0 || data[0] != 0x44) continue;
            string text = "Name=" + State.Get("name") + "\nVersion=" + State.Get("version") + "\n";
            byte[] reply = Encoding.ASCII.GetBytes(text);
            IPEndPoint to = sender;
            // The client closes and re-binds its socket right after sending, so answer a little later.
            Task.Run(async () =>
            {
                await Task.Delay(80);
                try { udp.Send(reply, reply.Length, to); }
                catch (Exception e) { Program.Log("discovery reply: " + e.Message); }
            });
        }
    }
}
