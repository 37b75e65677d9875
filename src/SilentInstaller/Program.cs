/*
 * Runs the installer from the command line. Main reads the first argument as the command, either
 * install or uninstall. The matching Extract method walks the remaining arguments with an
 * ArgsIterator and turns flags into an options object. An unknown flag or a bad value sets
 * InvalidArguments and throws. Unless -debug-print-params was given, the options then go to
 * Install or Unintall, which print progress and messages to the console and block until the
 * installer task finishes. Any exception lands in Main's catch, which prints it as JSON, and the
 * final exit code becomes the process return value.
 */
namespace SilentInstaller
{
    using InstallerLib;
    using InstallerLib.Utils;
    using Newtonsoft.Json;
    using Brabenia.TimeCard.Core;
    using Brabenia.TimeCard.EntityFramework;
    using Brabenia.TimeCard.InstallerLib;
    using Brabenia.TimeCard.InstallerLib.Utils;
    using System;
    using System.Linq;

    class Program
    {
        /// <summary>
        /// Shared by Main's exit log, Install and the -custom-sql and -log-level flags, so settings
        /// made during parsing reach the later Install call.
        /// </summary>
        static InstallerNew  _installer = new InstallerNew();

        /// <summary>
        /// Compared after ToUpper, so values are case-insensitive: "debug" becomes "DEBUG" and
        /// passes, while "verbose" is rejected.
        /// </summary>
        static readonly string[] _allowedLogLevels =
            new string[] { "WARN", "TRACE", "DEBUG", "FATAL", "INFO" };

        static int Main(string[] args)
        {
            ExitResult exitResult = new ExitResult();

            try
            {
                if (args.Length == 0)
                    throw new Exception("No arguments provided");

                // Drops the command word; for example "install -path C:\App" forwards ["-path",
                // "C:\App"].
                string[] forwardedArgs = args.Skip(1).ToArray();

                if (args[0] == "install")
                    ExtractInstallFlagsAndProcess(forwardedArgs, exitResult);
                else if (args[0] == "uninstall")
                    ExtractUninstallFlagsAndProcess(forwardedArgs, exitResult);
                else
                {
                    exitResult.SetExitCode(EInstallerErrorCode.InvalidArguments);
                    throw new Exception("1st argument should be install or uninstall");
                }
            }
            catch (Exception ex)
            {
                // Parse errors set InvalidArguments before throwing; this catch uses the IfSuccess
                // variant rather than SetExitCode for the generic InternalError.
                exitResult.SetExitCodeIfSuccess(EInstallerErrorCode.InternalError);

                // The whole exception object, including its message and stack trace, is written as
                // JSON to standard output.
                string json = JsonConvert.SerializeObject(ex);
                Console.WriteLine(json);
                Console.WriteLine($"Error code: {exitResult.exitCode}");
            }

            // Reached whether or not an exception occurred, because the catch above does not
            // rethrow.
            _installer.Log($"Exiting with code: {exitResult.exitCode}", true);

            return exitResult.exitCode;
        }

        private static void ExtractUninstallFlagsAndProcess(string[] args, ExitResult exitResult)
        {
            UninstallOptions uninstallOptions = new UninstallOptions();
            ArgsIterator argsIterator = new ArgsIterator(args);

            bool PrintParamsAndExit = false;

            // Loops until TakeNext yields an empty or whitespace string, which happens at the end
            // of the list or at a blank argument; anything after a blank argument is not read.
            while (true)
            {
                string flag = argsIterator.TakeNext();

                if (string.IsNullOrWhiteSpace(flag))
                    break;

                switch (flag)
                {
                    case "-log-level":
                        // Consumes the next argument as the value; with none left it is an empty
                        // string, which fails the check below.
                        string logLevel = argsIterator.TakeNext().ToUpper();
                        if (_allowedLogLevels.ToList().IndexOf(logLevel) < 0)
                        {
                            exitResult.SetExitCode(EInstallerErrorCode.InvalidArguments);
                            throw new Exception($"Log level {logLevel} is invalid");
                        }
                        break;
                    case "-debug-print-params":
                        PrintParamsAndExit = true;
                        break;
                    case "-not-typical-install":
                        uninstallOptions.IsTypicalInstall = false;

                        break;
                    case "-dont-kill":
                        uninstallOptions.KillProcesses = false;
                        break;
                    case "-remove-db":
                        uninstallOptions.RemoveDB = true;

                        break;
                    default:
                        exitResult.SetExitCode(EInstallerErrorCode.InvalidArguments);
                        throw new Exception($"Unhandled flag {flag}");
                }
            }

            // With -debug-print-params the parsed options are only printed and nothing is
            // uninstalled.
            if (PrintParamsAndExit)
            {
                Console.WriteLine(JsonConvert.SerializeObject(uninstallOptions));
            }
            else
                Unintall(uninstallOptions, exitResult);
        }

        private static void ExtractInstallFlagsAndProcess(string[] args, ExitResult exitResult)
        {
            // Kept unless -path replaces it.
            string installPath = DefaultValues.InstallPath;
            InstallOptions installOptions = new InstallOptions();
            ArgsIterator argsIterator = new ArgsIterator(args);

            bool PrintParamsAndExit = false;

            while (true)
            {
                string flag = argsIterator.TakeNext();

                if (string.IsNullOrWhiteSpace(flag))
                    break;

                switch (flag)
                {
                    case "-path":
                        // Must be an absolute path; a missing value arrives as an empty string and
                        // is rejected as not rooted.
                        installPath = argsIterator.TakeNext();
                        if (!System.IO.Path.IsPathRooted(installPath))
                        {
                            exitResult.SetExitCode(EInstallerErrorCode.InvalidArguments);
                            throw new Exception("Path is not valid");
                        }
                        break;
                    case "-ignore-cores-requirement":
                        installOptions.IgnoreNotEnoughCoresError = true;

                        break;
                    case "-debug-print-params":
                        PrintParamsAndExit = true;
                        break;
                    case "-ignore-2-month-error":
                        installOptions.Ignore2MonthError = true;
                        break;
                    case "-no-db-override":
                        installOptions.OverrideExistingDB = false;
                        break;
                    case "-add-auto-backup":
                        installOptions.ContinueWithoutAutomaticBackup = false;
                        break;
                    case "-custom-sql":
                        // Takes the next four arguments in fixed order: host, instance, user,
                        // password. Any that are missing become empty strings, and if fewer are
                        // given, following flags are read as values.
                        CustomSQLServerData sqlServerData = new CustomSQLServerData
                        {
                            HostName = argsIterator.TakeNext(),
                            InstanceName = argsIterator.TakeNext(),
                            UserName = argsIterator.TakeNext(),
                            Password = argsIterator.TakeNext()
                        };

                        bool result = _installer.SetCustomSQLServer(sqlServerData);

                        // The install counts as typical only when SetCustomSQLServer returned
                        // false for the given server.
                        installOptions.IsTypicalInstall = !result;
                        break;
                    case "-log-level":
                        string logLevel = argsIterator.TakeNext().ToUpper();
                        if (_allowedLogLevels.ToList().IndexOf(logLevel) < 0)
                        {
                            exitResult.SetExitCode(EInstallerErrorCode.InvalidArguments);
                            throw new Exception($"Log level {logLevel} is invalid. " +
                                $"Allowed ({String.Join(" | ", _allowedLogLevels)})");
                        }
                        // Applied to the shared installer right away, so it is in place before
                        // Install runs.
                        _installer.SetLogLevel(logLevel);
                        break;
                    case "-tcp-number":
                        installOptions.TCPNumber = argsIterator.TakeNext();
                        // The raw value is stored first and then checked by a static format test
                        // on InstallerNew.
                        if (!InstallerNew.TCPNumberHasValidFormat(installOptions.TCPNumber))
                        {
                            exitResult.SetExitCode(EInstallerErrorCode.InvalidArguments);
                            throw new Exception($"tCP-Number is not valid");
                        }
                        break;
                    default:
                        exitResult.SetExitCode(EInstallerErrorCode.InvalidArguments);
                        throw new Exception($"Unhandled flag {flag}");
                }
            }

            // Set after parsing from InstallerNew rather than from any flag, so it also appears in
            // the debug print.
            installOptions.IsUpdate = InstallerNew.IsUpdate();

            if (PrintParamsAndExit)
            {
                Console.WriteLine("instalation path " + installPath);
                Console.WriteLine(JsonConvert.SerializeObject(installOptions));
            }
            else
                Install(installPath, installOptions, exitResult);
        }

        private static void Install(string installPath, InstallOptions installOptions, ExitResult exitResult)
        {
            // Handlers are attached to the shared installer just before the run, printing each
            // progress value and message as it arrives.
            _installer.OnProgressChanged += (sender, e) =>
            {
                Console.WriteLine($"Progress: {e.Progress}");
            };

            _installer.OnMessageAdded += (sender, e) =>
            {
                Console.WriteLine($"Message: {e.Message}");
            };

            // No registration data is passed; Wait blocks Main until the asynchronous install
            // completes, and a faulted task surfaces as an exception caught in Main.
            _installer.Install(installPath, installOptions, (tblREGISTRATIONDATA)null, exitResult).Wait();
            Console.WriteLine("Finished");
        }

        private static void Unintall(UninstallOptions uninstallOptions, ExitResult exitResult)
        {
            // Uses its own installer instance rather than the shared one, so these handlers and
            // the uninstall run are tied to this object only.
            InstallerNew installer = new InstallerNew();
            installer.OnProgressChanged += (sender, e) =>
            {
                Console.WriteLine($"Progress: {e.Progress}");
            };

            installer.OnMessageAdded += (sender, e) =>
            {
                Console.WriteLine($"Message: {e.Message}");
            };

            // Blocks until the uninstall task completes, as Install does.
            installer.Uninstall(uninstallOptions, exitResult).Wait();
        }
    }
}
