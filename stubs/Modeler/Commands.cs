// Stand-in for the 3D printer ("the modeler"), a device that is not rebuilt here; used by the tests and for trying the programs.
// One request in, one reply out: every reply is read from the state, every setter writes the state.
using System.Buffers.Binary;
using System.Text;

namespace Modeler;

/// <summary>A reply: CMD_ACK status and payload. Statuses other than OK and MORE_DATA never carry a payload.</summary>
public readonly struct Reply
{
    public readonly byte Status;
    public readonly byte[] Payload;

    public Reply(int status, byte[] payload = null)
    {
        Status = (byte)status;
        Payload = (status == Ack.OK || status == Ack.MORE_DATA) && payload != null ? payload : Array.Empty<byte>();
    }
}

/// <summary>The CMD_ACK values this stand-in sends.</summary>
public static class Ack
{
    public const int OK = 0, UNKNOWN = 125, INVALID_TABLE_ID = 128, INVALID_KEY = 129, INVALID_VALUE = 130,
        MORE_DATA = 200, UPGRADE_INVALID = 204;
}

public static class Commands
{
    /// <summary>MOD_INTERFACE.MI_MODELER_STATUS: the status lives in state key "mi.5".</summary>
    public const string StatusKey = "mi.5";
    const int ChunkSize = 4096;

    /// <summary>Button (JalnoRiaButtonEnums.BUTTON) to the MODELER_STATUS it leads to.</summary>
    static readonly Dictionary<int, int> ButtonStatus = new Dictionary<int, int>
    {
        [1] = 2,   // BTN_ONLINE   -> MODELER_ONLINE
        [29] = 5,  // BTN_OFFLINE  -> MODELER_OFFLINE
        [5] = 6,   // BTN_PAUSE    -> MODELER_PAUSED
        [6] = 3,   // BTN_CONTINUE -> MODELER_BUILD
        [7] = 11,  // BTN_ABORT    -> MODELER_ABORTED
    };

    public static Reply Handle(Connection connection, byte[] head, byte[] body)
    {
        int id = Int(body, 0), key = Int(body, 4), value = Int(body, 8);
        switch (head[0])
        {
            case 5: // Get_Database_String: G(25, key)
                return id == 25 ? Text(State.Get("str." + key)) : new Reply(Ack.INVALID_TABLE_ID);
            case 6: // Set_Database_String: (25, key), then the text as a C string in a fixed field
                if (id != 25) return new Reply(Ack.INVALID_TABLE_ID);
                State.Set("str." + key, CString(body, 8, body.Length));
                return new Reply(Ack.OK);
            case 41: // Get_Database_Value: G(5 or 23, key)
                return Table(id) is string t ? Number(State.Get(t + key)) : new Reply(Ack.INVALID_TABLE_ID);
            case 42: // Set_Database_Value: D(5 or 23, key, value)
                if (!(Table(id) is string table)) return new Reply(Ack.INVALID_TABLE_ID);
                return State.With(m =>
                {
                    if (!m.ContainsKey(table + key)) return new Reply(Ack.INVALID_KEY);
                    m[table + key] = value.ToString();
                    return new Reply(Ack.OK);
                });
            case 11: case 22: case 23: case 24: // delete, promote, demote, copy: J(jobId)
                return Jobs.Command(head[0], id, 0);
            case 12: // Move_Job: G(jobId, precedeJobId)
                return Jobs.Command(12, id, key);
            case 50: // Get_Job_Status: J(jobId)
                return Text(State.Get("job." + id));
            case >= 59 and <= 64:
                return Jobs.QueueReply(head[0]);
            case 68: // test command
                return Text(State.Get("str.25"));
            case 93: // Get_Secure_String: param in the id field
                return Text(State.Get("sstr." + id));
            case 94: // Get_Secure_Int: param in the id field
                return Number(State.Get("sint." + id));
            case 95: // Set_Secure_String: param byte at 7, C string from 8
                State.Set("sstr." + body[3], CString(body, 4, head[3] - 4));
                return new Reply(Ack.OK);
            case 96: // Set_Secure_Int: D(0, param, value)
                State.Set("sint." + key, value.ToString());
                return new Reply(Ack.OK);
            case 97: // Send_Secure_Upgrade_Code: a purchase check that always refuses; the code is only recorded
                State.Set("upgrade." + body[3], CString(body, 4, head[3] - 4));
                return new Reply(Ack.UPGRADE_INVALID);
            case 100: // Send_Button_Event: G(button, 0)
                State.With(m =>
                {
                    m.TryGetValue("buttons", out string pressed);
                    m["buttons"] = string.IsNullOrEmpty(pressed) ? id.ToString() : pressed + "," + id;
                    if (ButtonStatus.TryGetValue(id, out int status)) m[StatusKey] = status.ToString();
                    return 0;
                });
                return new Reply(Ack.OK);
            case 101: // Get_Material_Status: J(cubbyId)
                return Text(State.Get("cubby." + id));
            case 102: // Get_Modeler_Statistics
                return Text(State.Get("stats"));
            case 103: // Set_Shark_Chamber_Light: G(on, 0)
                State.Set("light", id != 0 ? "1" : "0");
                return new Reply(Ack.OK);
            case 104: // Get_Shark_Chamber_Light
                return Number(State.Get("light") ?? "0");
            case 105: // Send_Test_Email
                return Number(State.Get("testemail") ?? "0");
            case 120: // Set_Build_Style: G(style, 0)
                State.Set("style", id.ToString());
                return new Reply(Ack.OK);
            case 121: // Set_Network_Params: "ip subnet gateway" at offset 4
                string[] parts = CString(body, 0, body.Length).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length != 3) return new Reply(Ack.INVALID_VALUE);
                State.With(m =>
                {
                    for (int i = 0; i < 3; i++) m["str." + (100 + i)] = parts[i];
                    return 0;
                });
                return new Reply(Ack.OK);
            case 122: // Set_Network_DNS: "dns1 dns2" at offset 8
                State.Set("str.103", CString(body, 4, body.Length));
                return new Reply(Ack.OK);
            case 123: // Set_Computer_Name: name at offset 4, kept as CSP_STRING_COMPUTER_NAME
                State.Set("str.26", CString(body, 0, body.Length));
                return new Reply(Ack.OK);
            case 17: case 38: // Get_File, Get_More_Data: name + NUL
                return FileChunk(connection, head[0] == 17, CString(body, 0, body.Length));
            default:
                return new Reply(Ack.UNKNOWN);
        }
    }

    static string Table(int id) => id == 5 ? "mi." : id == 23 ? "ci." : null;

    /// <summary>Big-endian int32 at the given body offset (request offset + 4); 0 past the end.</summary>
    static int Int(byte[] body, int offset) =>
        offset + 4 <= body.Length ? BinaryPrimitives.ReadInt32BigEndian(body.AsSpan(offset)) : 0;

    /// <summary>ASCII text from offset, at most max bytes, cut at the first NUL.</summary>
    static string CString(byte[] body, int offset, int max)
    {
        int end = Math.Min(body.Length, offset + Math.Max(0, max));
        int nul = offset < end ? Array.IndexOf(body, (byte)0, offset, end - offset) : -1;
        if (nul >= 0) end = nul;
        return end > offset ? Encoding.ASCII.GetString(body, offset, end - offset) : "";
    }

    /// <summary>A C string reply (text + NUL); missing or empty text is an empty reply.</summary>
    public static Reply Text(string text) =>
        string.IsNullOrEmpty(text) ? new Reply(Ack.OK) : new Reply(Ack.OK, Encoding.UTF8.GetBytes(text + "\0"));

    /// <summary>A 4-byte big-endian int reply; a missing key is INVALID_KEY, a non-number INVALID_VALUE.</summary>
    static Reply Number(string text)
    {
        if (text == null) return new Reply(Ack.INVALID_KEY);
        if (!int.TryParse(text.Trim(), out int v)) return new Reply(Ack.INVALID_VALUE);
        return new Reply(Ack.OK, Ints(v));
    }

    public static byte[] Ints(params int[] values)
    {
        var bytes = new byte[values.Length * 4];
        for (int i = 0; i < values.Length; i++) BinaryPrimitives.WriteInt32BigEndian(bytes.AsSpan(i * 4), values[i]);
        return bytes;
    }

    /// <summary>
    /// The file named by state key file.NAME (relative paths against the data file's folder), in chunks
    /// of at most 4096 bytes: MORE_DATA for every chunk but the last, OK for the last one.
    /// </summary>
    static Reply FileChunk(Connection connection, bool first, string name)
    {
        connection.Sync();
        string path = State.Get("file." + name);
        if (path == null) return new Reply(Ack.INVALID_VALUE);
        path = Path.Combine(State.DataDir, path);
        long offset = first ? 0 : connection.FileOffsets.GetValueOrDefault(name);
        byte[] chunk;
        long total;
        try
        {
            using var stream = File.OpenRead(path);
            total = stream.Length;
            offset = Math.Min(offset, total);
            stream.Seek(offset, SeekOrigin.Begin);
            chunk = new byte[Math.Min(ChunkSize, total - offset)];
            stream.ReadExactly(chunk);
        }
        catch (Exception e)
        {
            Program.Log("GetFile '" + name + "': " + e.Message);
            return new Reply(Ack.INVALID_VALUE);
        }
        offset += chunk.Length;
        if (offset < total)
        {
            connection.FileOffsets[name] = offset;
            return new Reply(Ack.MORE_DATA, chunk);
        }
        connection.FileOffsets.Remove(name);
        return new Reply(Ack.OK, chunk);
    }
}
