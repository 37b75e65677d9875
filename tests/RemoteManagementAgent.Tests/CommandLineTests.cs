/*
 * Runs the server executable under mono as a separate process for each call, with ProgramData
 * pointed at a folder owned by the test instance. The tests check exit codes, the combined console
 * output and the files left in the agent's folder. Run quotes each argument, can feed console
 * input, and waits at most a minute. The cases are storing and showing credentials, copying a
 * licence file, refusing incomplete arguments, failing when the agent folder cannot be made, and a
 * console run in maintenance mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace RemoteManagementAgent.Tests
{
    /// <summary>
    /// The host's command line, run as the README runs it (mono ...Server.exe), each test with its own
    /// %ProgramData%.
    /// </summary>
    public class CommandLineTests
    {
        private static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Welrodex.Tc10RemoteManagementAgent.Server.exe");
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets a fresh, not yet
        /// existing ProgramData folder under the shared test root.
        /// </summary>
        private readonly string programData = Path.Combine(TestEnvironment.Root, "cli-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Same layout as TestEnvironment.AgentDir, but under this test's own ProgramData.
        /// </summary>
        private string AgentDir => Path.Combine(programData, "Welrodex", "Remote Management Agent für timeCard 10");

        [Fact]
        public void StoresCustomerCredentialsAndLicenceFileAndMasksSecrets()
        {
            var licence = Path.Combine(TestEnvironment.Root, "kunde.xml");
            File.WriteAllText(licence, "<License />");

            // Each setting is stored by its own process, so the later show runs read it back from
            // disk, not from memory.
            Assert.Equal(0, Run(null, "--customer-id", "C-42").code);
            Assert.Equal(0, Run(null, "--username-backend", "agent-user", "--password-backend", "s3cret").code);
            Assert.Equal(0, Run(null, "--username-timecard", "rmm", "--password-timecard", "tc-pass", "--url-timecard", "https://localhost:8443").code);
            Assert.Equal(0, Run(null, "--licence-file", licence).code);

            var backend = Run(null, "--show-credentials-backend").output;
            Assert.Contains("CustomerId: C-42", backend);
            Assert.Contains("Username: agent-user", backend);
            Assert.Contains("Password: *****", backend);
            Assert.DoesNotContain("s3cret", backend);
            Assert.Contains("Url: https://localhost:8443", Run(null, "--show-credentials-timecard").output);
            // Named after the configured licence pattern (license*.xml).
            Assert.Equal("<License />", File.ReadAllText(Path.Combine(AgentDir, "license_kunde.xml")));
        }

        [Fact]
        public void RefusesIncompleteOrEmptyArguments()
        {
            Run(null, "--username-backend", "agent-user", "--password-backend");
            // The empty value is still passed, as a quoted empty argument, because Run wraps every
            // argument in quotes.
            Run(null, "--username-timecard", "", "--password-timecard", "tc-pass");
            Run(null, "--customer-id");
            Run(null, "--licence-file", Path.Combine(TestEnvironment.Root, "missing.xml"));

            // Nothing stored, nothing copied (the system file is written on the first use of credentials).
            Assert.Empty(Directory.Exists(AgentDir) ? Directory.GetFiles(AgentDir).Select(Path.GetFileName).Where(x => x != "system.credentials") : new string[0]);
            var shown = Run(null, "--show-credentials-backend");
            Assert.NotEqual(0, shown.code);
            Assert.Contains("Credentials file not found", shown.output);
        }

        [Fact]
        public void ASettingThatCannotBeStoredWithoutARunningServiceEndsWithAnError()
        {
            // The agent's folder cannot be made (a file stands in its way), and no service listens.
            Directory.CreateDirectory(programData);
            // A plain file takes the name of the first folder below ProgramData, so the agent's
            // folder cannot be created beneath it.
            File.WriteAllText(Path.Combine(programData, "Welrodex"), "");

            var run = Run(null, "--customer-id", "C-42");

            Assert.NotEqual(0, run.code);
            Assert.Contains("TimeoutException", run.output);
        }

        [Fact]
        public void ConsoleRunStartsInMaintenanceWithoutLicenceAndStopsOnEnter()
        {
            // The newline arrives two seconds after start and answers the "Press enter to exit"
            // prompt checked below.
            var run = Run("\n", "-c");

            Assert.Equal(0, run.code);
            Assert.Contains("Licence check failed: No valid licence file", run.output);
            Assert.Contains("Starting in maintenance mode", run.output);
            Assert.Contains("Scheduled MaintenanceJob", run.output);
            Assert.DoesNotContain("Scheduled SendStatus", run.output);
            Assert.Contains("Press enter to exit...", run.output);
            Assert.Contains("Stopping Remote Management Agent", run.output);
        }

        private (int code, string output) Run(string input, params string[] args)
        {
            // Each argument is wrapped in double quotes, so values with spaces and empty values
            // reach the host as single arguments.
            var psi = new ProcessStartInfo("mono", "\"" + Exe + "\" " + string.Join(" ", args.Select(x => "\"" + x + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            psi.EnvironmentVariables["ProgramData"] = programData;
            // TestEnvironment refuses to run without MONO_IOMAP=all because the agent's paths need
            // it, so the child process gets it set explicitly.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                if (input != null)
                {
                    // Gives the host time to start before the input arrives.
                    System.Threading.Thread.Sleep(2000);
                    p.StandardInput.Write(input);
                }
                // Closing standard input even when there is no input lets a host that reads the
                // console see end of input.
                p.StandardInput.Close();
                // Both streams are drained asynchronously before waiting, so the host cannot block
                // on a full output pipe while the test waits for it to exit.
                var stdout = p.StandardOutput.ReadToEndAsync();
                var stderr = p.StandardError.ReadToEndAsync();
                Assert.True(p.WaitForExit(60000), "the host did not exit");
                // Output and error are joined so the assertions find messages on either stream.
                return (p.ExitCode, stdout.Result + stderr.Result);
            }
        }
    }
}
