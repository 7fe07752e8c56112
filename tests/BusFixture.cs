/*
 * Runs one simulated AISG bus for the test collection. socat joins two pseudo-terminals linked as
 * app and dev in a fresh temp folder, the bus runs under mono on dev, and the program's static
 * AISGComm port opens on app. Start relaunches the bus with other device options, Send writes
 * control lines to its input, and Dispose stops the bus, closes the port and kills socat.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SolleNix.AISG;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts a socat pty pair and the simulated AISG bus of stubs/ on one end; the program's
    /// link layer opens the other end (AppPort).
    /// </summary>
    public sealed class BusFixture : IDisposable
    {
        private Process _socat;
        private Process _bus;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "aisg-" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public string AppPort { get { return Path.Combine(_dir, "app"); } }

        public static string RepoRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the test binaries to the first folder that holds stubs.
                while (!Directory.Exists(Path.Combine(dir, "stubs")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public BusFixture()
        {
            Directory.CreateDirectory(_dir);
            _socat = Process.Start(new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0}/app pty,raw,echo=0,link={0}/dev", _dir)) { UseShellExecute = false });
            // Polls up to 100 times at 50 ms, about five seconds, for both links socat creates.
            for (int i = 0; i < 100 && !(File.Exists(AppPort) && File.Exists(Path.Combine(_dir, "dev"))); i++)
                Thread.Sleep(50);
            Start();
        }

        /// <summary>
        /// (Re)starts the bus with the given device options (none: its default set).
        /// </summary>
        public void Start(string options = "")
        {
            StopBus();
            string exe = Path.Combine(RepoRoot, "stubs", "AisgBus", "bin", "Debug", "net48", "AisgBus.exe");
            _bus = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --port {1}/dev {2}", exe, _dir, options))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            string line;
            // Blocks until the bus prints READY or closes its output, so the port is opened only
            // after that line.
            while ((line = _bus.StandardOutput.ReadLine()) != null && line.Trim() != "READY") { }
            AISGComm.Open(AppPort);
        }

        /// <summary>
        /// A control line for the bus, such as "silence UID" or "wake UID".
        /// </summary>
        public void Send(string command)
        {
            _bus.StandardInput.WriteLine(command);
            _bus.StandardInput.Flush();
            // The pause gives the bus process time to act on the line before the test goes on.
            Thread.Sleep(100);
        }

        private void StopBus()
        {
            if (_bus != null && !_bus.HasExited)
            {
                // Writing quit throws IOException if the bus's input pipe is closed; a bus still
                // running after two seconds is killed.
                try { Send("quit"); } catch (IOException) { }
                if (!_bus.WaitForExit(2000))
                    _bus.Kill();
            }
        }

        public void Dispose()
        {
            StopBus();
            if (AISGComm.serial_port != null && AISGComm.serial_port.IsOpen)
                AISGComm.serial_port.Close();
            if (!_socat.HasExited)
                _socat.Kill();
        }
    }

    /// <summary>
    /// Test classes marked Collection("bus") share one BusFixture, and xUnit runs them one at a
    /// time.
    /// </summary>
    [CollectionDefinition("bus")]
    public class BusCollection : ICollectionFixture<BusFixture> { }
}
