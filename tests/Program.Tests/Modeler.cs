using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using JalnoRia;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// Starts the stand-in modeler (stubs/Modeler) on free ports, reads and sets its state through its
    /// control channel, and connects the program's own secure socket to it. That connect is what
    /// StartClient does after a successful Chilkat unlock; no licence exists here, so the tests begin
    /// behind that check.
    /// </summary>
    public sealed class Modeler : IDisposable
    {
        static readonly object Gate = new object();
        static Modeler _shared;
        readonly Process _process;

        public int Port { get; private set; }

        public static Modeler Shared
        {
            get { lock (Gate) { return _shared ?? (_shared = new Modeler()); } }
        }

        Modeler()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Program.sln"))) root = Path.GetDirectoryName(root.TrimEnd('/', '\\'));
            string dll = Path.Combine(root, "stubs", "Modeler", "bin", "Debug", "net10.0", "Modeler.dll");

            // Preferences reads preferences.ini from the working folder: point the printer address at
            // this machine before anything reads it.
            File.WriteAllText("preferences.ini", "[UserInterface]\nConnection=127.0.0.1\nDateTimeFormat=GeneralShortTime\n");

            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + dll + "\" --port 0")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            _process = Process.Start(start);
            string line = _process.StandardOutput.ReadLine();
            Assert.StartsWith("LISTENING ", line);
            Port = int.Parse(line.Split(' ')[1]);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Dispose();
        }

        string Ask(string command)
        {
            lock (Gate)
            {
                _process.StandardInput.WriteLine(command);
                _process.StandardInput.Flush();
                return _process.StandardOutput.ReadLine();
            }
        }

        public string Get(string key)
        {
            return Ask("get " + key).Substring("VALUE ".Length).Replace("\\n", "\n").Replace("\\\\", "\\");
        }

        public void Set(string key, string value)
        {
            Assert.Equal("OK", Ask("set " + key + " " + value.Replace("\\", "\\\\").Replace("\n", "\\n")));
        }

        public void Reset()
        {
            Assert.Equal("OK", Ask("reset"));
        }

        /// <summary>Connects the program's shared secure socket to the stand-in modeler.</summary>
        public void Connect()
        {
            Type secure = typeof(BriviVia30003500Communication).Assembly.GetType("JalnoRia.BriviVia30003500CommunicationSocketSecure");
            Chilkat.Socket socket = (Chilkat.Socket)secure.GetField("m_socket", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.True(socket.Connect("127.0.0.1", Port, true, 20000), socket.LastErrorText);
            socket.MaxReadIdleMs = 20000;
            socket.MaxSendIdleMs = 20000;
        }

        /// <summary>A communicator on the preferences' address, connected to the stand-in.</summary>
        public BriviVia30003500Communication Communicator()
        {
            Connect();
            return new BriviVia30003500Communication("127.0.0.1");
        }

        /// <summary>
        /// Takes the pollers' THREAD_MUTEX until disposed: a poll pass or call that takes the mutex after
        /// it runs on the connection made while it was held.
        /// </summary>
        public IDisposable Hold()
        {
            Mutex mutex;
            try { mutex = Mutex.OpenExisting("THREAD_MUTEX"); }
            catch (WaitHandleCannotBeOpenedException) { mutex = new Mutex(false, "THREAD_MUTEX"); }
            try { mutex.WaitOne(); }
            catch (AbandonedMutexException) { }
            return new Release(mutex);
        }

        sealed class Release : IDisposable
        {
            readonly Mutex _mutex;
            public Release(Mutex mutex) { _mutex = mutex; }
            public void Dispose() { _mutex.ReleaseMutex(); }
        }

        /// <summary>
        /// Runs a program call that takes THREAD_MUTEX itself (the mutex is re-entrant for its owner)
        /// on a connection to the stand-in.
        /// </summary>
        public T Call<T>(Func<T> call)
        {
            using (Hold()) { Connect(); return call(); }
        }

        public void Call(Action call)
        {
            Call(() => { call(); return 0; });
        }

        /// <summary>Connects the program's socket for the next pass or call that takes THREAD_MUTEX.</summary>
        public void ConnectNextPass()
        {
            using (Hold()) Connect();
        }

        /// <summary>Waits until the stand-in holds the value (a command sent on another thread).</summary>
        public void WaitFor(string key, string value)
        {
            for (int i = 0; i < 200 && Get(key) != value; i++) Thread.Sleep(50);
            Assert.Equal(value, Get(key));
        }

        public void Dispose()
        {
            try { if (!_process.HasExited) { _process.StandardInput.WriteLine("quit"); _process.WaitForExit(2000); } }
            catch (Exception) { }
        }
    }
}
