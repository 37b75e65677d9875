// Stand-in for the Assa Abloy IP hub: the command line that runs it.
//
//   mono AssaAbloyHub.exe [--host 127.0.0.1] [--port 10002] [--lock 1234AB]... [--poll ms] [--script file]
//
// It connects to the Agent's TLS listener (tblDEVICE_SELTAVIA.Port = port; the Agent needs its
// server.p12, password "changeit"), says hello, polls with status requests and prints what the host
// sends. Commands (from the script file, then stdin), one per line:
//   card <lock> <cardno> [doorside]   a card at a lock: the host opens the door or shows failure
//   keypad <lock> <keys>              a keypad entry at a lock
//   dtc <lock> <hexcode> [ok]         a diagnostic trouble code (e.g. 1A1100 battery low)
//   status                            an immediate status poll
//   waitready [ms]  wait <ms>  quit
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace AssaAbloyHub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string host = "127.0.0.1", script = null;
            int port = 10002, poll = 0;
            var locks = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--host": host = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--lock": locks.Add(args[i + 1].ToUpperInvariant()); break;
                    case "--poll": poll = int.Parse(args[i + 1]); break;
                    case "--script": script = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("unbekannte Option " + args[i]);
                        return 2;
                }
            }

            using (var hub = new Hub(host, port, Console.Out) { PollIntervalMs = poll })
            {
                if (locks.Count > 0)
                {
                    hub.Locks.Clear();
                    hub.Locks.AddRange(locks);
                }
                hub.Start();
                var lines = (script != null ? File.ReadAllLines(script) : new string[0]).Concat(StdinLines());
                foreach (var line in lines)
                {
                    var a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (a.Length == 0 || a[0].StartsWith("#")) continue;
                    if (a[0] == "quit") break;
                    try
                    {
                        switch (a[0])
                        {
                            case "card": hub.Card(a[1].ToUpperInvariant(), int.Parse(a[2]), a.Length > 3 ? byte.Parse(a[3]) : (byte)0); break;
                            case "keypad": hub.Keypad(a[1].ToUpperInvariant(), a[2]); break;
                            case "dtc": hub.Dtc(a[1].ToUpperInvariant(), Convert.ToUInt32(a[2], 16), !(a.Length > 3 && a[3] == "ok")); break;
                            case "status": Console.WriteLine(hub.Status()); break;
                            case "wait": Thread.Sleep(int.Parse(a[1])); break;
                            case "waitready":
                                Console.WriteLine(hub.WaitFor(h => h.Ready, a.Length > 1 ? int.Parse(a[1]) : 60000) ? "bereit" : "nicht verbunden");
                                break;
                            default: Console.WriteLine("unbekannter Befehl " + a[0]); break;
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Fehler: " + (e.InnerException ?? e).Message);
                    }
                }
            }
            return 0;
        }

        private static IEnumerable<string> StdinLines()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                yield return line;
        }
    }
}
