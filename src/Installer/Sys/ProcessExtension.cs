/*
 * Extends Process with an awaitable wait for exit that can be cancelled by a token. It completes
 * through the Exited event, and checks HasExited both before and after subscribing. If the process
 * ended before the handler was attached, the method still returns a finished task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Brabenia.TimeCard.Installer.Sys {
    public static class ProcessExtension {
        public static Task WaitForExitAsync(this Process process, CancellationToken cancellationToken = default(CancellationToken)) {

            if (process.HasExited) {
                return Task.CompletedTask;
            }

            var tcs = new TaskCompletionSource<Object>();
            process.EnableRaisingEvents = true;
            process.Exited += (sender, args) =>
            {
                tcs.TrySetResult(null);
            };

            // A default token, equal to CancellationToken.None, cannot be cancelled, so no
            // registration is made. Otherwise the registration is disposed once the task finishes.
            if (cancellationToken != default(CancellationToken)) {
                var registration = cancellationToken.Register(() => tcs.TrySetCanceled());
                tcs.Task.ContinueWith(_ => registration.Dispose(), TaskContinuationOptions.ExecuteSynchronously);
            }

            return process.HasExited ? Task.CompletedTask : tcs.Task;
        }
    }
}
