using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SharkGUI;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Runs one of the program's pollers (MainThread, JobThread, SettingsThread) as its screen starts it
    /// and records every event it raises. A pass runs on a connection to the stand-in made while the
    /// test holds THREAD_MUTEX. The poller is stopped on dispose, as MainWindow stops it on closing.
    /// </summary>
    public class Poller : IDisposable
    {
        readonly Modeler _modeler = Modeler.Shared;
        readonly object _thread;
        readonly List<KeyValuePair<EventInfo, Delegate>> _handlers = new List<KeyValuePair<EventInfo, Delegate>>();
        readonly List<KeyValuePair<string, object>> _events = new List<KeyValuePair<string, object>>();
        readonly ManualResetEventSlim _started = new ManualResetEventSlim();

        internal Poller(WorkerThread thread)
        {
            _thread = thread;
            foreach (EventInfo e in thread.GetType().GetEvents())
            {
                Type arg = e.EventHandlerType.GetMethod("Invoke").GetParameters()[1].ParameterType;
                MethodInfo record = typeof(Recorder).GetMethod("Record").MakeGenericMethod(arg);
                Delegate handler = Delegate.CreateDelegate(e.EventHandlerType, new Recorder(this, e.Name), record);
                e.AddEventHandler(thread, handler);
                _handlers.Add(new KeyValuePair<EventInfo, Delegate>(e, handler));
            }
        }

        public void Start()
        {
            _thread.GetType().GetMethod("Start").Invoke(_thread, null);
        }

        sealed class Recorder
        {
            readonly Poller _poller;
            readonly string _name;
            public Recorder(Poller poller, string name) { _poller = poller; _name = name; }
            public void Record<T>(object sender, T args)
            {
                lock (_poller._events) _poller._events.Add(new KeyValuePair<string, object>(_name, args));
                _poller._started.Set();
            }
        }

        /// <summary>
        /// Runs the next pass and returns what it raised, in order. whileHeld runs while the test holds
        /// THREAD_MUTEX, before the pass (a poller that stopped after a failure is resumed there).
        /// </summary>
        public Pass NextPass(bool connected = true, Action whileHeld = null)
        {
            lock (_events) _events.Clear();
            _started.Reset();
            using (_modeler.Hold())
            {
                if (connected) _modeler.Connect();
                if (whileHeld != null) whileHeld();
            }
            Assert.True(_started.Wait(TimeSpan.FromSeconds(30)), "no poll pass ran");
            // The pass holds THREAD_MUTEX until it ends.
            using (_modeler.Hold()) { }
            lock (_events) return new Pass(_events.ToList());
        }

        public void Dispose()
        {
            ((WorkerThread)_thread).Stop();
            foreach (KeyValuePair<EventInfo, Delegate> h in _handlers) h.Key.RemoveEventHandler(_thread, h.Value);
        }
    }

    public class MainThreadPoller : Poller
    {
        public MainThreadPoller() : base(MainThread.Instance) { Start(); }
    }

    public class JobThreadPoller : Poller
    {
        // The print screens listen to the queue and join it to the job thread before it starts.
        public JobThreadPoller() : base(JobThread.Instance)
        {
            JobQueue.Instance.UpdateQueue += sender => { };
            JobQueue.Instance.initQueue(false);
            Start();
        }
    }

    public class SettingsThreadPoller : Poller
    {
        public SettingsThreadPoller() : base(SettingsThread.Instance) { Start(); }
    }

    public sealed class Pass
    {
        readonly List<KeyValuePair<string, object>> _events;
        public Pass(List<KeyValuePair<string, object>> events) { _events = events; }

        public IEnumerable<T> All<T>(string name)
        {
            return _events.Where(e => e.Key == name).Select(e => (T)e.Value);
        }

        /// <summary>The last value the event carried in this pass (Text or Value of the event arguments).</summary>
        public object this[string name]
        {
            get
            {
                object value = _events.Last(e => e.Key == name).Value;
                if (value is StringEventArgs) return ((StringEventArgs)value).Text;
                if (value is IntEventArgs) return ((IntEventArgs)value).Value;
                return value;
            }
        }

        public bool Raised(string name) { return _events.Any(e => e.Key == name); }
    }
}
