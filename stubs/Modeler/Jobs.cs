// Stand-in for the 3D printer ("the modeler"), a device that is not rebuilt here; used by the tests and for trying the programs.
// The job queues: state keys queue.NAME hold comma-separated job ids in order, job.ID the job's information text.
using System.Text.RegularExpressions;

namespace Modeler;

public static class Jobs
{
    /// <summary>Queue names in search order, with the command that lists each one.</summary>
    static readonly (string Name, int Cmd)[] Queues =
    {
        ("pending", 60), ("supportgen", 61), ("building", 62), ("log", 63), ("last", 59), ("moved", 64),
    };

    static readonly DateTime Start = DateTime.UtcNow;

    static List<int> Read(Dictionary<string, string> m, string queue)
    {
        var ids = new List<int>();
        if (m.TryGetValue("queue." + queue, out string text))
            foreach (string part in text.Split(','))
                if (int.TryParse(part.Trim(), out int id)) ids.Add(id);
        return ids;
    }

    static void Write(Dictionary<string, string> m, string queue, List<int> ids) =>
        State.Put(m, "queue." + queue, string.Join(",", ids));

    /// <summary>The queue holding the job, or null.</summary>
    static string Find(Dictionary<string, string> m, int id) =>
        Queues.Select(q => q.Name).FirstOrDefault(q => Read(m, q).Contains(id));

    /// <summary>
    /// Int32 array [N, timestamp, id1, ts1, id2, ts2, ...]; timestamps are seconds since the stand-in
    /// started. An empty queue is an empty reply.
    /// </summary>
    public static Reply QueueReply(int cmd)
    {
        string queue = Queues.First(q => q.Cmd == cmd).Name;
        List<int> ids = State.With(m => Read(m, queue));
        if (ids.Count == 0) return new Reply(Ack.OK);
        int now = (int)(DateTime.UtcNow - Start).TotalSeconds;
        var values = new List<int> { ids.Count, now };
        foreach (int id in ids) { values.Add(id); values.Add(now); }
        return new Reply(Ack.OK, Commands.Ints(values.ToArray()));
    }

    /// <summary>
    /// 11 delete, 22 promote (to the front of its queue), 23 demote (to the end), 24 copy (new id = highest
    /// known id + 1, appended to pending), 12 move. OK with no payload on success, INVALID_KEY for an
    /// unknown job. When state key jobcmd.reply is set, nothing changes and its text is the reply payload.
    /// </summary>
    public static Reply Command(int cmd, int id, int precedeId)
    {
        string refusal = State.Get("jobcmd.reply");
        if (!string.IsNullOrEmpty(refusal)) return Commands.Text(refusal);
        return State.With(m =>
        {
            if (cmd == 24) return Copy(m, id);
            string queue = Find(m, id);
            if (queue == null) return new Reply(Ack.INVALID_KEY);
            List<int> ids = Read(m, queue);
            switch (cmd)
            {
                case 11: ids.Remove(id); break;
                case 22: ids.Remove(id); ids.Insert(0, id); break;
                case 23: ids.Remove(id); ids.Add(id); break;
                case 12: return Move(m, queue, id, precedeId);
            }
            Write(m, queue, ids);
            return new Reply(Ack.OK);
        });
    }

    /// <summary>
    /// Puts the job just before precedeId, in precedeId's queue. SharkGUI's JobQueue always sends the id
    /// of a neighbouring job (MoveJobUp: the job above; MoveJobDown: the job below; MoveJob: the job at the
    /// destination index) and has no "move to the end" value. So a precedeId that is in no queue (0, -1,
    /// an unknown id) is taken to mean the end of the job's own queue; precedeId == id changes nothing.
    /// Note that with "just before" a MoveJobDown request leaves the order as it was, since the job
    /// already precedes the one below it.
    /// </summary>
    static Reply Move(Dictionary<string, string> m, string queue, int id, int precedeId)
    {
        if (precedeId == id) return new Reply(Ack.OK);
        List<int> from = Read(m, queue);
        from.Remove(id);
        Write(m, queue, from);
        string target = Find(m, precedeId) ?? queue;
        List<int> to = Read(m, target);
        int at = to.IndexOf(precedeId);
        to.Insert(at < 0 ? to.Count : at, id);
        Write(m, target, to);
        return new Reply(Ack.OK);
    }

    static Reply Copy(Dictionary<string, string> m, int id)
    {
        if (!m.TryGetValue("job." + id, out string text)) return new Reply(Ack.INVALID_KEY);
        var known = m.Keys.Where(k => k.StartsWith("job.")).Select(k => int.TryParse(k.Substring(4), out int n) ? n : 0)
            .Concat(Queues.SelectMany(q => Read(m, q.Name)));
        int newId = known.Max() + 1;
        m["job." + newId] = Regex.Replace(text, @"(?m)^Job Key=[^\r\n]*", "Job Key=" + newId);
        List<int> pending = Read(m, "pending");
        pending.Add(newId);
        Write(m, "pending", pending);
        return new Reply(Ack.OK);
    }
}
