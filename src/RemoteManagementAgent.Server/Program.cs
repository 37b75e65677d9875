/*
 * Hosts the agent as a Windows service and also serves as its command line. The Program
 * constructor loads the Startup worker by reflection from the Impl assembly next to the
 * executable. Starting the service calls the worker's StartRole and runs its blocking Run on a
 * thread of its own; stopping calls StopRole and then ends that thread. Main dispatches on its
 * arguments: service control, installation, and storing the customer id, licence file and
 * credentials. When storing fails in the calling process, the same arguments go over a named pipe
 * to the running service, whose pipe thread feeds them back into Main.
 */
using Welrodex.Tc10RemoteManagementAgent.Credentials;
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;

namespace Welrodex.Tc10RemoteManagementAgent
{
    /// <summary>
    /// Makes the installed service run under the LocalSystem account.
    /// </summary>
    [RunInstaller(true)]
    public class InstallerForProcess : ServiceProcessInstaller
    {
        public InstallerForProcess()
        { 
            Account = ServiceAccount.LocalSystem;
        }
    }

    /// <summary>
    /// Registers the service under the name, display name and description that a Program instance
    /// takes from appSettings, so the installed entry matches the name that ServiceBase.Run uses.
    /// The service starts automatically after boot, with a delay.
    /// </summary>
    [RunInstaller(true)]
    public class Installer : ServiceInstaller
    {
        private string roleName;
        private string location;
        private System.ComponentModel.IContainer components = null;

        public Installer()
        {
            InitializeComponent();
            // Building a Program loads the worker, and a failure there ends the process with -1,
            // here too.
            Program prog = new Program();
            ServiceName = prog.ServiceName;
            DisplayName = prog.DisplayName;
            Description = prog.Description;
            StartType = ServiceStartMode.Automatic;
            DelayedAutoStart = true;
            roleName = prog.RoleName;
            location = prog.Location;
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
        }

        public override void Uninstall(IDictionary savedState)
        {            
            base.Uninstall(savedState);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }

    public class Program : ServiceBase
    {
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public string RoleName { get; private set; }
        public string Location { get; private set; }

        /// <summary>
        /// The Startup instance. It is reached only through reflection, by the method names
        /// StartRole, Run and StopRole.
        /// </summary>
        public object Worker { get; private set; }

        /// <summary>
        /// Keeps the pipe-server loop running. It is set in OnStart before the pipe thread starts
        /// and cleared in OnStop.
        /// </summary>
        private bool serviceRuns = false;

        /// <summary>
        /// Both SendToPipeServer and CreatePipeServer use this name, so the client and the server
        /// meet on the same pipe.
        /// </summary>
        private static readonly string pipeName = "59c3ab18-5395-4dee-a766-bb596070584d";
        /// <summary>
        /// True while the pipe thread runs Main for a client. It makes Main rethrow instead of
        /// exiting the service process, and it makes SendToPipeServer refuse to send.
        /// </summary>
        private static bool invokedFromPipeServer = false;
        private static void Log(string val)
        {
        }


        [STAThread]
        static void Main(string[] args)
        {
            Log("Starting Main: " + (args.Length > 0 ? string.Join(" ", args) : "<no args>"));
            // When there is no console window height, Main treats the process as having no
            // console. With no arguments, that process is then run as a service.
            bool console = System.Console.LargestWindowHeight > 0;
            try
            {
                if (args.Length >= 1)
                {
                    // -c runs the worker in this process, outside the service control manager,
                    // until Enter is pressed.
                    if (args[0] == "-c")
                    {
                        var prog = new Program();
                        prog.DoStart();
                        System.Console.WriteLine("Press enter to exit...");
                        System.Console.ReadLine();
                        prog.DoStop();
                        Environment.Exit(0);
                    }
                    else if (args[0] == "--install")
                    {
                        // InstallHelper runs the installers marked RunInstaller in this assembly;
                        // the /u switch uninstalls them.
                        ManagedInstallerClass.InstallHelper(new[] { typeof(Program).Assembly.Location });
                    }
                    else if (args[0] == "--uninstall")
                    {
                        ManagedInstallerClass.InstallHelper(new[] { "/u", typeof(Program).Assembly.Location });
                    }
                    else if (args[0] == "--start")
                    {
                        // Start and stop go through net.exe, and its exit code becomes this
                        // process's exit code.
                        var prog = new Program();
                        var ret = RunService("start", prog);
                        Environment.Exit(ret);
                    }
                    else if (args[0] == "--stop")
                    {
                        var prog = new Program();
                        var ret = RunService("stop", prog);
                        Environment.Exit(ret);
                    }
                    else if (args.Length == 2 && args[0] == "--customer-id")
                    {
                        // For this and the other store commands, any failure in this process hands
                        // the same arguments to the running service through the pipe, and the
                        // service performs the command itself.
                        try
                        {
                            Persistence.InitCustomerId(args[1]);
                        }
                        catch (Exception )
                        {
                            SendToPipeServer(String.Join("\n", args.Take(2)));
                        }
                    }
                    else if (args.Length == 2 && (args[0] == "--license-file" || args[0] == "--licence-file"))
                    {
                        try
                        {
                            // Copies the given file next to the configured licence files, under a
                            // name that fits their pattern. Example: with the setting
                            // dir\license*.lic and the argument new.lic, the base is license, so
                            // the target becomes dir\license_new.lic. A file that does not exist
                            // is ignored.
                            if (File.Exists(args[1]))
                            {
                                string license = System.Configuration.ConfigurationManager.AppSettings["license-file"];
                                string baseLicenseName = Path.GetFileNameWithoutExtension(license).Replace("*", "");
                                string basenew = Path.GetFileNameWithoutExtension(args[1]);
                                if (!basenew.StartsWith(baseLicenseName))
                                    basenew = baseLicenseName + "_" + basenew;
                                basenew += Path.GetExtension(license);
                                basenew = Path.Combine(Environment.ExpandEnvironmentVariables(Path.GetDirectoryName(license)), basenew);
                                // No copy is made when the file already has its target path.
                                if (args[1] != basenew)
                                    File.Copy(args[1], basenew, true);
                            }
                        }
                        catch (Exception )
                        {
                            SendToPipeServer(String.Join("\n", args.Take(2)));
                        }
                    }

                    else if (args.Length == 4 && args[0] == "--username-backend" && args[2] == "--password-backend")
                    {
                        try
                        {
                            // Builds a fresh backend record that holds only the username and the
                            // password.
                            StoredCredentials creds = new StoredCredentials { Username = args[1], Password = args[3] };
                            Persistence.StoreCredentials("backend", creds);
                        }
                        catch (Exception )
                        {
                            SendToPipeServer(String.Join("\n", args.Take(4)));
                        }
                    }
                    else if (args.Length == 4 && args[0] == "--username-timecard" && args[1] != string.Empty && args[2] == "--password-timecard")
                    {
                        try
                        {
                            // Reads the stored timeCard record and changes only its login and
                            // password, so its URL and other fields are kept.
                            StoredCredentials creds = Persistence.ReadCredentials("timecard");
                            creds.Username = args[1];
                            creds.Password = args[3];
                            Persistence.StoreCredentials("timecard", creds);

                            // Setting exactly the configured default login and password restarts
                            // the agent through the update helper, unless Startup reports
                            // maintenance mode.
                            if (args[1] == Startup.DefUsernameTimeCard && args[3] == Startup.DefPasswordTimeCard && !Startup.Maintenance)
                                RestartMe();
                        }
                        catch (Exception )
                        {
                            SendToPipeServer(String.Join("\n", args.Take(4)));
                        }
                    }
                    else if (args.Length == 6 && args[0] == "--username-timecard" && args[1] != string.Empty && args[2] == "--password-timecard" &&
                              (args[4] == "--url-timecard" || args[4] == "--url"))
                    {
                        try
                        {
                            // The six-argument form builds a fresh timeCard record with login,
                            // password and URL, and it accepts --url as well as --url-timecard.
                            StoredCredentials creds = new StoredCredentials { Username = args[1], Password = args[3], Url = args[5] };
                            Persistence.StoreCredentials("timecard", creds);

                            if (args[1] == Startup.DefUsernameTimeCard && args[3] == Startup.DefPasswordTimeCard && !Startup.Maintenance)
                                RestartMe();
                        }
                        catch (Exception )
                        {
                            SendToPipeServer(String.Join("\n", args.Take(6)));
                        }
                    }
                    else if (args.Length == 2 && args[0] == "--url-timecard")
                    {
                        try
                        {
                            // Changes only the URL of the stored timeCard record.
                            StoredCredentials creds = Persistence.ReadCredentials("timecard");
                            creds.Url = args[1];
                            Persistence.StoreCredentials("timecard", creds);
                        }
                        catch (Exception )
                        {
                            SendToPipeServer(String.Join("\n", args.Take(2)));
                        }
                    }
                    else if (args[0] == "--show-credentials-backend")
                    {
                        var creds = Persistence.ReadCredentials("backend");
                        DumpCredentials(creds, "backend");
                    }
                    else if (args[0] == "--show-credentials-timecard")
                    {
                        var creds = Persistence.ReadCredentials("timecard");
                        DumpCredentials(creds, "timecard");
                    }
                    else if (args[0] == "--show-credentials-update")
                    {
                        var creds = Persistence.ReadCredentials("update");
                        DumpCredentials(creds, "update");
                    }
                    else if (args[0] == "--send-to-service")
                    {
                        // Forwards at most the first two arguments to the service unchanged.
                        SendToPipeServer(String.Join("\n", args.Take(2)));
                    }
                }
                else 
                {
                    if (console)
                    {
                        Console.WriteLine();
                        Console.WriteLine("usage: service control:");
                        Console.WriteLine("       Welrodex.Tc10RemoteManagementAgent.Server.exe [ -c | --install | --uninstall | --start | --stop ]");
                        Console.WriteLine("usage: set customer id");
                        Console.WriteLine("       Welrodex.Tc10RemoteManagementAgent.Server.exe --customer-id <id>");
                        Console.WriteLine("usage: set backend authentication:");
                        Console.WriteLine("       Welrodex.Tc10RemoteManagementAgent.Server.exe --username-backend <username> --password-backend <password>");
                        Console.WriteLine("usage: set timeCard connection info");
                        Console.WriteLine("       Welrodex.Tc10RemoteManagementAgent.Server.exe --username-timecard <username> --password-timecard <password> --url-timecard <timeCard url>");
                        Console.WriteLine("usage: set timeCard url");
                        Console.WriteLine("       Welrodex.Tc10RemoteManagementAgent.Server.exe --url-timecard <timeCard url>");
                    }
                    else
                    {
                        Log("Run as service");
                        // Blocks until the service control manager stops the service.
                        ServiceBase.Run(new Program());
                    }
                }
            }
            catch (Exception e)
            {
                // When Main runs inside the service for a pipe client, exiting would end the whole
                // service. The exception is instead rethrown into the pipe loop, which swallows
                // it.
                if (!console && invokedFromPipeServer)
                    throw e;
                Console.WriteLine(e);
                System.Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Prints only the fields that are not empty. Secrets go through DumpSecret, so their
        /// values are never printed.
        /// </summary>
        private static void DumpCredentials(StoredCredentials creds, string system)
        {
            if (!string.IsNullOrEmpty(creds.SystemId))
                Console.WriteLine("SystemId: " + creds.SystemId);
            if (!string.IsNullOrEmpty(creds.CustomerId))
                Console.WriteLine("CustomerId: " + creds.CustomerId);
            if (!string.IsNullOrEmpty(creds.Url))
                Console.WriteLine("Url: " + creds.Url);

            if (!string.IsNullOrEmpty(creds.Username))
                Console.WriteLine("Username: " + creds.Username);
            if (!string.IsNullOrEmpty(creds.Password))
                DumpSecret("Password", creds.Password, system);

            if (!string.IsNullOrEmpty(creds.BearerToken))
                DumpSecret("BearerToken", creds.BearerToken, system);
            if (!string.IsNullOrEmpty(creds.BearerTokenExpires))
                Console.WriteLine("BearerTokenExpires: " + creds.BearerTokenExpires);

            if (!string.IsNullOrEmpty(creds.RefreshToken))
                DumpSecret("RefreshToken", creds.RefreshToken, system);
            if (!string.IsNullOrEmpty(creds.RefreshTokenExpires))
                Console.WriteLine("RefreshTokenExpires: " + creds.RefreshTokenExpires);

            if (!string.IsNullOrEmpty(creds.Data))
                Console.WriteLine("Data: " + creds.Data);
        }

        private static void DumpSecret(string key, string val, string system)
        {
            string pass = "*****";
            // Four stars mean the timeCard password equals the configured default; five stars
            // stand for any other secret.
            if (key.ToLower() == "password" && system == "timecard" && val == Startup.DefPasswordTimeCard)
                pass = "****";
            Console.WriteLine($"{key}: {pass}");
        }

        private static void SendToPipeServer(string val)
        {
            // Inside the service, the pipe's only server instance is busy handling this very call,
            // so sending to it is refused.
            if (invokedFromPipeServer)
                throw new ApplicationException("Cannot send message to pipe: invoked from pipe server");

            using (NamedPipeClientStream pServer = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                Log("Sending to pipe server: " + val);
                // Waits up to 10 seconds for the service. A timeout reaches Main's catch, which
                // prints it and exits with -1.
                pServer.Connect(10000);
                // The arguments travel as one newline-separated message. WaitForPipeDrain holds on
                // until the service has read them, and disposing the stream closes the pipe so the
                // server's ReadToEnd returns.
                using (StreamWriter sWriter = new StreamWriter(pServer))
                {
                    sWriter.AutoFlush = true;
                    sWriter.WriteLine(val);
                    pServer.WaitForPipeDrain();
                }
            }
        }

        private static int RunService(string action, Program prog)
        {
            Log("RunService");
            // A missing Program or an empty action gives -1 without running anything.
            if (prog == null)
                return -1;
            if (string.IsNullOrEmpty(action))
                return -1;

            string serviceName = prog.ServiceName;
            if (serviceName == null)
                throw new ApplicationException("Can't locate service name");

            // For example, this runs net stop "Welrodex.Tc10RemoteManagementAgent.Server" with all
            // three standard streams redirected.
            var psi = new System.Diagnostics.ProcessStartInfo("net ", action + " \"" + serviceName + "\"");
            psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            psi.UseShellExecute = false;
            psi.ErrorDialog = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardError = true;
            psi.RedirectStandardOutput = true;

            var p = System.Diagnostics.Process.Start(psi);

            char[] buf = new char[1024];
            // Every 200 ms, copies what net has written to stdout to this console, until net
            // exits. Its stderr is copied once, at the end.
            do
            {
                Thread.Sleep(200);
                var read = p.StandardOutput.Read(buf, 0, buf.Length);
                if (read > 0)
                    Console.Out.Write(buf, 0, read);
            } while (!p.HasExited);

            Console.Error.Write(p.StandardError.ReadToEnd());

            return p.ExitCode;
        }

        /// <summary>
        /// Starts the update helper with the restart argument in the same way as
        /// CheckActions.RestartMe, but reports to the console instead of the log.
        /// </summary>
        private static void RestartMe()
        {
            string strLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string filePath = Path.Combine(strLocation, "Welrodex.Tc10RemoteManagementAgent.Updater.exe");
            if (!File.Exists(filePath))
            {
                Console.WriteLine("Update helper not found: {0}", filePath);
                return;
            }

            using (ManagementClass manClass = new ManagementClass("Win32_Process"))
            {
                ManagementClass manClassStartup = new ManagementClass("Win32_ProcessStartup");
                manClassStartup.Properties["CreateFlags"].Value = 0x00000008;
                ManagementBaseObject inParams = manClass.GetMethodParameters("Create");
                inParams["CommandLine"] = filePath + " restart";
                inParams["ProcessStartupInformation"] = manClassStartup;

                ManagementBaseObject result = manClass.InvokeMethod("Create", inParams, null);
                if (result == null ||(UInt32)result.Properties["ReturnValue"].Value != 0)
                    Console.WriteLine("Restart failed");
            }
        }

        public Program()
        {
            try
            {
                string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                ObjectHandle handle = null;
                // The worker is searched only in the executable's own folder.
                if (File.Exists(Path.Combine(location, "Welrodex.Tc10RemoteManagementAgent.Impl.dll")))
                    handle = Activator.CreateInstanceFrom(Path.Combine(location, "Welrodex.Tc10RemoteManagementAgent.Impl.dll"),
                                                                       "Welrodex.Tc10RemoteManagementAgent.Startup");
                if (handle == null)
                    throw new ApplicationException("No worker instance available.");

                Worker = handle.Unwrap();
                if (Worker == null)
                    throw new ApplicationException("No worker instance available.");

                RoleName = Worker.GetType().Name;
                Location = Assembly.GetExecutingAssembly().Location;

                string serviceName = System.Configuration.ConfigurationManager.AppSettings["ServiceName"];
                string displayName = System.Configuration.ConfigurationManager.AppSettings["DisplayName"];
                string description = System.Configuration.ConfigurationManager.AppSettings["Description"];

                // default values
                if (string.IsNullOrWhiteSpace(serviceName))
                    serviceName = "Welrodex.Tc10RemoteManagementAgent.Server";
                if (string.IsNullOrWhiteSpace(displayName))
                    displayName = "Remote Management Agent für timeCard 10";
                if (string.IsNullOrWhiteSpace(description))
                    description = "Host-Prozess für Remote Management Agent für timeCard 10";

                // Values that are missing or only whitespace fall back to the defaults above, and
                // all three values are trimmed.
                ServiceName = serviceName.Trim();
                DisplayName = displayName.Trim();
                Description = description.Trim();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                System.Environment.Exit(-1);
            }
        }

        /// <summary>
        /// StartRole runs synchronously, so the scheduler is started before Run is called.
        /// </summary>
        private void DoStart()
        {
            Log("DoStart");

            var methods = Worker.GetType().GetMethods();
            methods.First(x => x.Name == "StartRole").Invoke(Worker, null);

            // Run blocks until StopRole, so it gets a thread of its own named after the worker
            // type. That keeps DoStart, and with it OnStart, from blocking.
            thread = new Thread(DoRun);
            thread.Name = Worker.GetType().Name;
            thread.Start();
        }

        private void DoStop()
        {
            Log("DoStop");

            var methods = Worker.GetType().GetMethods();
            // StopRole shuts down the scheduler and releases the wait inside Run, so the worker
            // thread ends its work before the abort below.
            methods.First(x => x.Name == "StopRole").Invoke(Worker, null);

            thread.Abort();
        }

        private void DoRun()
        {
            Log("DoRun");

            var method = Worker.GetType().GetMethod("Run");
            method.Invoke(Worker, null);
        }
        
        private void CreatePipeServer()
        {
            // Gives authenticated users and local logons read and write access, so that
            // command-line processes run by users can reach the LocalSystem service.
            PipeSecurity pipeSecurity = new PipeSecurity();
            pipeSecurity.SetAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
            pipeSecurity.SetAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));

            // Each pass opens a new server instance, serves one client and disposes it. Exceptions
            // other than PlatformNotSupportedException are swallowed, so the loop goes on until
            // serviceRuns is cleared.
            while (serviceRuns)
            {
                try
                {
                    Log("Creating pipe server");
                    // An inbound pipe with a single instance: a second client must wait until the
                    // current instance is disposed. The field keeps the instance so that OnStop
                    // can close it.
                    using (NamedPipeServerStream pServer = namedPipeServer = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, 
                        PipeTransmissionMode.Message, PipeOptions.Asynchronous, 1024 * 4, 1024, pipeSecurity, HandleInheritability.Inheritable))
                    {
                        pServer.WaitForConnection();
                        using (StreamReader sReader = new StreamReader(pServer))
                        {
                            // ReadToEnd returns only once the client has closed its end, so it
                            // gets the whole message.
                            string command = sReader.ReadToEnd().Trim();
                            Log(command);

                            string[] args = command.Split('\n');
                            // Only messages whose first argument starts with -- are run through
                            // Main; anything else is ignored.
                            if (args.Length > 0 && args[0].StartsWith("--"))
                            {
                                Log("Calling Main from pipe ...");
                                invokedFromPipeServer = true;
                                try
                                {
                                    Main(args);
                                }
                                finally
                                {
                                    invokedFromPipeServer = false;
                                }
                            }
                        }
                    }
                }
                catch (PlatformNotSupportedException)
                {
                    // No pipe with this security and mode here (Mono on Unix): retrying cannot help.
                    return;
                }
                catch (Exception)
                {
                    // no exceptions are handled here
                }
            }
        }

        /// <summary>
        /// Starts the worker first and the pipe server after it, so commands from the pipe find the
        /// worker already running.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Log("OnStart");
            DoStart();
            base.OnStart(args);
            // Set before the thread starts, because the loop in CreatePipeServer stops as soon as
            // it sees false.
            serviceRuns = true;
            pipeServerThread = new Thread(CreatePipeServer);
            pipeServerThread.Start();
        }

        protected override void OnStop()
        {
            Log("OnStop");
            // Stops the worker before the pipe server, which reverses the order used by OnStart.
            DoStop();
            base.OnStop();
            if (serviceRuns)
            {
                try
                {
                    // Cleared before the current instance is closed, so the loop in
                    // CreatePipeServer does not open a new one.
                    serviceRuns = false;
                    namedPipeServer.Close();
                    namedPipeServer.Dispose();
                }
                catch (Exception)
                {
                    // ignore exception
                }
            }
        }

        private Thread thread;
        private Thread pipeServerThread;
        private NamedPipeServerStream namedPipeServer;
    }
}
