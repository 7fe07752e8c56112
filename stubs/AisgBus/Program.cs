// AisgBus: a stand-in simulating AISG devices for tests and manual runs (not part of the program).
// Opens the device end of a pty pair (socat) and answers the program's HDLC frames as a bus of
// simulated AISG devices. The port is opened as a plain FileStream: socat already puts both ptys
// in raw mode, a pty has no baud rate, and this needs no modem-line ioctls (so no LD_PRELOAD shim).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace AisgBus
{
    static class Program
    {
        const string Usage =
@"AisgBus - simulated AISG device bus (stand-in for tests and manual runs)
usage: mono AisgBus.exe --port PATH [options]
  --port PATH       device end of the pty pair, e.g. /tmp/aisg-dev (required)
  --device SPEC     add a device instead of the default set (repeatable);
                    SPEC = TYPE:UID:PRODNR[:SUBUNITS], TYPE = SRET|MRET|TMA|ASD|GLS|RAE or a hex code,
                    UID = ASCII, first 2 characters = vendor code
  --with-defaults   keep the default set when --device is given
  --only UID[,UID]  keep only these devices
  --busy N          long procedures (0x0A 0x31 0x33 0x80 0x81) answer N RR polls before the reply
  --verbose         log received and sent frames on stderr
  --list            print the devices and exit
stdin, one command a line: silence UID | wake UID | alarm UID SUBUNIT CODE | gain UID SUBUNIT MIN MAX | list | quit";

        static readonly object Sync = new object();
        static bool verbose;

        static int Main(string[] args)
        {
            string port = null;
            var custom = new List<SimDevice>();
            bool withDefaults = false, listOnly = false;
            string[] only = null;
            int busy = 0;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--port": port = args[++i]; break;
                        case "--device": custom.Add(ParseDevice(args[++i])); break;
                        case "--with-defaults": withDefaults = true; break;
                        case "--only": only = args[++i].Split(','); break;
                        case "--busy": busy = int.Parse(args[++i]); break;
                        case "--verbose": verbose = true; break;
                        case "--list": listOnly = true; break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                }
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is IndexOutOfRangeException)
            {
                Console.Error.WriteLine(ex.Message + "\n" + Usage);
                return 2;
            }

            var devices = custom.Count == 0 || withDefaults ? Config.DefaultDevices() : new List<SimDevice>();
            devices.AddRange(custom);
            if (only != null)
                devices.RemoveAll(d => !only.Contains(d.Uid));
            var bus = new Bus(devices) { BusyPolls = busy };
            if (listOnly)
            {
                devices.ForEach(Console.WriteLine);
                return 0;
            }
            if (port == null)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            FileStream stream;
            try
            {
                // The pty has no bit rate, so replies go out with no line delay, unlike a device
                // on a serial AISG line, where each octet takes its time on the wire.
                stream = new FileStream(port, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("cannot open " + port + ": " + ex.Message);
                return 1;
            }
            var reader = new Thread(() => Serve(stream, bus)) { IsBackground = true };
            reader.Start();
            Console.WriteLine("READY");
            Console.Out.Flush();
            Commands(bus);
            return 0;
        }

        static SimDevice ParseDevice(string spec)
        {
            string[] part = spec.Split(':');
            if (part.Length < 3 || part[1].Length < 3)
                throw new ArgumentException("bad --device " + spec);
            var types = new Dictionary<string, byte> { { "SRET", Config.SRET }, { "MRET", Config.MRET }, { "TMA", Config.TMA },
                { "ASD", Config.ASD }, { "GLS", Config.GLS }, { "RAE", Config.RAE } };
            byte type;
            if (!types.TryGetValue(part[0].ToUpper(), out type))
                type = Convert.ToByte(part[0], 16);
            int subunits = part.Length > 3 ? int.Parse(part[3]) : 1;
            return new SimDevice(type, part[1], part[2], Math.Max(1, subunits));
        }

        /// <summary>Reads the port, cuts frames at the flags, unstuffs them and answers the good ones.</summary>
        static void Serve(FileStream stream, Bus bus)
        {
            var buffer = new byte[512];
            var frame = new List<byte>();
            bool escaped = false;
            while (true)
            {
                int n;
                try
                {
                    n = stream.Read(buffer, 0, buffer.Length);
                }
                catch (IOException ex)
                {
                    Console.Error.WriteLine("port closed: " + ex.Message);
                    Environment.Exit(1);
                    return;
                }
                if (n == 0)
                {
                    Thread.Sleep(20);
                    continue;
                }
                for (int i = 0; i < n; i++)
                {
                    byte b = buffer[i];
                    if (b == Hdlc.Flag)
                    {
                        if (frame.Count > 0)
                            Received(stream, bus, frame.ToArray());
                        frame.Clear();
                        escaped = false;
                    }
                    else if (b == Hdlc.Escape)
                        escaped = true;
                    else
                    {
                        frame.Add(escaped ? (byte)(b ^ 0x20) : b);
                        escaped = false;
                    }
                }
            }
        }

        static void Received(FileStream stream, Bus bus, byte[] body)
        {
            if (!Hdlc.FcsOk(body))
            {
                Log("RX bad frame " + Hdlc.Hex(body));
                return;
            }
            byte[] reply;
            lock (Sync)
            {
                Log("RX " + Hdlc.Hex(body));
                reply = bus.Handle(body);
            }
            if (reply == null)
                return;
            Log("TX " + Hdlc.Hex(reply));
            stream.Write(reply, 0, reply.Length);
            stream.Flush();
        }

        static void Log(string line)
        {
            if (verbose)
                Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + line);
        }

        /// <summary>Control commands on stdin; the bus keeps running when stdin ends.</summary>
        static void Commands(Bus bus)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] word = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (word.Length == 0)
                    continue;
                lock (Sync)
                {
                    SimDevice d = word.Length > 1 ? bus.Devices.FirstOrDefault(x => x.Uid == word[1]) : null;
                    switch (word[0].ToLower())
                    {
                        case "quit":
                            Environment.Exit(0);
                            break;
                        case "list":
                            bus.Devices.ForEach(Console.WriteLine);
                            break;
                        case "silence":
                        case "wake":
                            if (d == null) { Console.WriteLine("ERROR no device " + (word.Length > 1 ? word[1] : "")); break; }
                            d.Silenced = word[0].ToLower() == "silence";
                            Console.WriteLine("OK");
                            break;
                        case "alarm":
                            int sub;
                            if (d == null || word.Length < 4 || !int.TryParse(word[2], out sub) || sub < 1 || sub > d.Subs.Count)
                            {
                                Console.WriteLine("ERROR usage: alarm UID SUBUNIT CODE");
                                break;
                            }
                            d.Subs[sub - 1].Alarms.Add(Convert.ToByte(word[3], word[3].StartsWith("0x") ? 16 : 10));
                            Console.WriteLine("OK");
                            break;
                        case "gain":   // TMA gain limits in 0.25 dB steps; MIN = MAX makes it a fixed-gain TMA
                            byte min, max;
                            if (d == null || word.Length < 5 || !int.TryParse(word[2], out sub) || sub < 1 || sub > d.Subs.Count
                                || !byte.TryParse(word[3], out min) || !byte.TryParse(word[4], out max))
                            {
                                Console.WriteLine("ERROR usage: gain UID SUBUNIT MIN MAX");
                                break;
                            }
                            d.Subs[sub - 1].MinGain = min;
                            d.Subs[sub - 1].MaxGain = max;
                            Console.WriteLine("OK");
                            break;
                        default:
                            Console.WriteLine("ERROR unknown command " + word[0]);
                            break;
                    }
                    Console.Out.Flush();
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
