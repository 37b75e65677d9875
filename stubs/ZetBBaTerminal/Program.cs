// Stand-in for the ZET-BBa DS time terminal: the command line that runs it.
//
//   mono ZetBBaTerminal.exe [--port 10001] [--poll 2000] [--type "ZET-BBa DS/1.09.10/3.17.0/1.16.3"]
//                           [--sensors 1] [--script file]
//
// It listens on 127.0.0.1:port for the Agent (tblDEVICE_SELTAVIA.Ip = 127.0.0.1, .Port = port) and
// prints what it receives. Commands (from the script file, then stdin), one per line:
//   book <card> <come|go|change|begin|end|message|access|system> [project] [reason] [value]
//   access <card> [sensor]          a card at the reader: asks the host for the access decision
//   person card|no <number>         time  absences  projects  poll  loadacc
//   store <card> <come|go|...>      keep an offline booking for the host to fetch (02 10/02 11)
//   nak <code>                      answer the next host command with this acknowledge code
//   commerror                       answer the next host command with 52 FF 00 00
//   waitonline [ms]  wait <ms>  status  quit
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace ZetBBaTerminal
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 10001;
            string script = null;
            var terminal = default(Terminal);
            int poll = 2000, sensors = 1;
            string type = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--poll": poll = int.Parse(args[i + 1]); break;
                    case "--type": type = args[i + 1]; break;
                    case "--sensors": sensors = int.Parse(args[i + 1]); break;
                    case "--script": script = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("unbekannte Option " + args[i]);
                        return 2;
                }
            }

            using (terminal = new Terminal(port, Console.Out) { PollIntervalMs = poll, SensorCount = sensors })
            {
                if (type != null) terminal.VersionText = type;
                terminal.Start();
                var lines = (script != null ? File.ReadAllLines(script) : new string[0]).Concat(StdinLines());
                foreach (var line in lines)
                {
                    var a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (a.Length == 0 || a[0].StartsWith("#")) continue;
                    if (a[0] == "quit") break;
                    try
                    {
                        Execute(terminal, a);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Fehler: " + (e.InnerException ?? e).Message);
                    }
                }
            }
            return 0;
        }

        private static System.Collections.Generic.IEnumerable<string> StdinLines()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                yield return line;
        }

        private static void Execute(Terminal t, string[] a)
        {
            switch (a[0])
            {
                case "book":
                    t.Book(uint.Parse(a[1]), Kind(a[2]), DateTime.Now, Arg(a, 3), (byte)Arg(a, 4), (byte)Arg(a, 5));
                    break;
                case "store":
                    t.StoreBooking(uint.Parse(a[1]), Kind(a[2]), DateTime.Now, Arg(a, 3));
                    Console.WriteLine("Buchung gespeichert");
                    break;
                case "access":
                    t.RequestAccess(uint.Parse(a[1]), a.Length > 2 ? int.Parse(a[2]) : 1);
                    break;
                case "person":
                    t.RequestPerson(uint.Parse(a[2]), a[1] == "card");
                    break;
                case "time": t.RequestTime(); break;
                case "absences": t.RequestAbsences(); break;
                case "projects": t.RequestProjects(); break;
                case "poll": t.Poll(); break;
                case "loadacc": t.LoadAccessFile(); break;
                case "nak": t.NakNext(byte.Parse(a[1])); break;
                case "commerror": t.CommErrorNext(); break;
                case "wait": Thread.Sleep(int.Parse(a[1])); break;
                case "waitonline":
                    Console.WriteLine(t.WaitFor(x => x.HostOnline, a.Length > 1 ? int.Parse(a[1]) : 60000) ? "online" : "nicht online");
                    break;
                case "status":
                    Console.WriteLine("verbunden {0}, Host online {1}, Online Modus {2}, AES {3}, Anzeige \"{4}\", Personen {5}, ZuKo {6}",
                        t.Connected, t.HostOnline, t.OnlineMode, t.SessionEncrypted, t.DisplayLine, t.Persons.Count,
                        t.AccessFile == null ? "-" : (t.AccessFile.Verified ? "gültig" : "ungültig"));
                    break;
                default:
                    Console.WriteLine("unbekannter Befehl " + a[0]);
                    break;
            }
        }

        private static BookingKind Kind(string s)
        {
            switch (s)
            {
                case "come": return BookingKind.Come;
                case "go": return BookingKind.Go;
                case "change": return BookingKind.ProjectChange;
                case "begin": return BookingKind.ProjectBegin;
                case "end": return BookingKind.ProjectEnd;
                case "message": return BookingKind.Message;
                case "access": return BookingKind.Access;
                case "system": return BookingKind.System;
                default: throw new ArgumentException("Buchungsart " + s);
            }
        }

        private static int Arg(string[] a, int i)
        {
            return a.Length > i ? int.Parse(a[i]) : 0;
        }
    }
}
