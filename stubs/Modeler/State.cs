// Stand-in for the 3D printer ("the modeler"), a device that is not rebuilt here; used by the tests and for trying the programs.
// The printer's whole state: flat string keys to string values, loaded from the data file, under one lock.
using System.Text;

namespace Modeler;

public static class State
{
    static readonly object Lock = new object();
    static Dictionary<string, string> map = new Dictionary<string, string>();

    public static string DataFile { get; private set; }
    /// <summary>Folder of the data file; relative file.* paths are resolved against it.</summary>
    public static string DataDir { get; private set; }
    /// <summary>Counts loads; a connection drops its GetFile offsets when this changes.</summary>
    public static int Generation { get; private set; }

    /// <summary>
    /// Replaces the state with the data file's contents: "key=value" lines, '#' lines are comments,
    /// escapes as in Unescape (applied to keys and values).
    /// </summary>
    public static void Load(string file)
    {
        string full = Path.GetFullPath(file);
        var fresh = new Dictionary<string, string>();
        foreach (string raw in File.ReadAllLines(full))
        {
            string line = raw.TrimEnd('\r');
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            int eq = line.IndexOf('=');
            if (eq <= 0) throw new FormatException("bad line in " + full + ": " + line);
            string value = Unescape(line.Substring(eq + 1));
            if (value.Length > 0) fresh[Unescape(line.Substring(0, eq).Trim())] = value;
        }
        lock (Lock)
        {
            map = fresh;
            DataFile = full;
            DataDir = Path.GetDirectoryName(full);
            Generation++;
        }
    }

    /// <summary>The value, or null when the key is missing.</summary>
    public static string Get(string key)
    {
        lock (Lock) return map.TryGetValue(key, out string v) ? v : null;
    }

    /// <summary>Sets a key; an empty or null value removes it.</summary>
    public static void Set(string key, string value)
    {
        lock (Lock) Put(map, key, value);
    }

    public static void Put(Dictionary<string, string> m, string key, string value)
    {
        if (string.IsNullOrEmpty(value)) m.Remove(key); else m[key] = value;
    }

    /// <summary>Runs f on the state under the lock, for read-modify-write steps.</summary>
    public static T With<T>(Func<Dictionary<string, string>, T> f)
    {
        lock (Lock) return f(map);
    }

    /// <summary>Newline as \n, carriage return as \r, backslash as \\.</summary>
    public static string Escape(string s)
    {
        return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
    }

    /// <summary>\n, \r and \\ are decoded; any other backslash stays as it is.</summary>
    public static string Unescape(string s)
    {
        var sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            char c = s[i];
            if (c == '\\' && i + 1 < s.Length)
            {
                char n = s[i + 1];
                if (n == 'n') { sb.Append('\n'); i++; continue; }
                if (n == 'r') { sb.Append('\r'); i++; continue; }
                if (n == '\\') { sb.Append('\\'); i++; continue; }
            }
            sb.Append(c);
        }
        return sb.ToString();
    }
}
