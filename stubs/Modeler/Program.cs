// Stand-in for the 3D printer ("the modeler"), a device that is not rebuilt here; used by the tests and for trying the programs.
// Start-up, command line, and the line-based control channel on stdin/stdout.
namespace Modeler;

public static class Program
{
    static readonly object OutLock = new object();
    static readonly object ErrLock = new object();
    public static bool Verbose;

    /// <summary>Writes one line to stdout and flushes; the only way anything reaches stdout.</summary>
    public static void Say(string line)
    {
        lock (OutLock) { Console.Out.Write(line + "\n"); Console.Out.Flush(); }
    }

    public static void Log(string message)
    {
        try { lock (ErrLock) { Console.Error.WriteLine("modeler: " + message); Console.Error.Flush(); } }
        catch (Exception) { }
    }

    const string Usage = "usage: Modeler [--port N]... [--udp N] [--data FILE] [--verbose]";

    public static int Main(string[] args)
    {
        var ports = new List<int>();
        int udp = 22377;
        string data = Path.Combine(AppContext.BaseDirectory, "modeler.txt");
        for (int i = 0; i < args.Length; i++)
        {
            string a = args[i];
            bool hasValue = i + 1 < args.Length;
            if (a == "--verbose") { Verbose = true; continue; }
            if (!hasValue || (a != "--port" && a != "--udp" && a != "--data"))
            {
                Log(Usage);
                return 2;
            }
            string v = args[++i];
            if (a == "--data") { data = v; continue; }
            if (!int.TryParse(v, out int n) || n < 0 || n > 65535)
            {
                Log("bad port number '" + v + "'. " + Usage);
                return 2;
            }
            if (a == "--port") ports.Add(n); else udp = n;
        }
        if (ports.Count == 0) ports.AddRange(new[] { 29742, 29743 });

        try
        {
            State.Load(data);
            var server = new Server();
            var actual = ports.Select(server.Listen).ToList();
            if (udp != 0) Discovery.Start(udp);
            Say("LISTENING " + string.Join(" ", actual));
        }
        catch (Exception e)
        {
            Log("cannot start: " + e.Message);
            return 1;
        }

        ControlLoop();
        return 0;
    }

    /// <summary>
    /// One answer line for each non-empty command line: "get KEY" gives "VALUE value", "set KEY VALUE"
    /// (empty VALUE removes the key) and "reset" give "OK", "quit" or end of input ends the program.
    /// Keys and values are escaped as in the data file.
    /// </summary>
    static void ControlLoop()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            line = line.TrimEnd('\r');
            if (line.Length == 0) continue;
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string rest = sp < 0 ? "" : line.Substring(sp + 1);
            switch (cmd)
            {
                case "get":
                    Say("VALUE " + State.Escape(State.Get(State.Unescape(rest)) ?? ""));
                    break;
                case "set":
                    int sp2 = rest.IndexOf(' ');
                    string key = sp2 < 0 ? rest : rest.Substring(0, sp2);
                    string value = sp2 < 0 ? "" : rest.Substring(sp2 + 1);
                    if (key.Length == 0) { Say("ERR set needs a key"); break; }
                    State.Set(State.Unescape(key), State.Unescape(value));
                    Say("OK");
                    break;
                case "reset":
                    try { State.Load(State.DataFile); Say("OK"); }
                    catch (Exception e) { Say("ERR " + State.Escape(e.Message)); }
                    break;
                case "quit":
                    Environment.Exit(0);
                    break;
                default:
                    Say("ERR unknown command '" + State.Escape(cmd) + "'");
                    break;
            }
        }
        Environment.Exit(0);
    }
}
