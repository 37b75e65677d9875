/*
 * Runs one device's communication loop on a long-running task and restarts it after failures.
 * Start stops any earlier run, replaces the cancellation source and launches Communicate. Stop
 * raises a Communicated event, cancels and disposes the device, and that disposal is what ends the
 * loop, because both of its loops test Device.IsDisposed. Each outer pass checks for a running
 * calculation, then clears the device, connects, waits for it and raises Started before polling
 * Device.Communicate until disposal. Failures are reported, the link is dropped and the pass
 * repeats after a pause.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TcCore.Calculations;

namespace SeltaVia
{
    public class CommunicateThread
    {
        #region Fields
        /// <summary>
        /// Holds the unwrapped loop task; Stop nulls it after shutdown, so a second Stop does
        /// nothing.
        /// </summary>
        private Task runningThread;
        private CancellationTokenSource tokenSource = new CancellationTokenSource();
        private CancellationToken ct;
        #endregion
        #region Properties
        protected NLog.Logger Log { get; private set; }
        public Device Device { get; private set; }
        #endregion
        #region Ctors
        public CommunicateThread(Device device)
        {
            this.Log = NLog.LogManager.GetLogger(device.Dbo.GetLoggerName());
            this.Device = device;
            this.Log.Info("Communikations Thread für {0} wurde erstellt.", this.Device.ToString());
        }
        #endregion

        public void Start()
        {
            // Ends any loop still running, through disposal of its device, before a new task
            // starts.
            Stop();
            
            // A fresh source is needed because Stop leaves the old one cancelled.
            if (this.tokenSource != null)
            {
                this.tokenSource.Dispose();
                this.tokenSource = null;
                
                this.tokenSource = new CancellationTokenSource();
            }
                

            var doWork = new Func<Task>(Communicate);

            this.ct = this.tokenSource.Token;




            // The token only blocks a start that has not begun; the loop itself ends when the
            // device is disposed, not when the token is cancelled.
            // Unwrap keeps the loop's own task, which runs until the loop ends, so Stop still
            // finds it running after the loop's first await.
            this.runningThread = Task.Factory.StartNew(doWork, this.ct, TaskCreationOptions.LongRunning, TaskScheduler.Current).Unwrap();

        }

        public void Stop()
        {
            if (this.runningThread != null && !this.runningThread.IsCompleted && !this.runningThread.IsCanceled)
            {
                try
                {
                    Log.Debug("Stop CommunicationThread");

                    // Listeners get one last Communicated event with no error before the device is
                    // disposed.
                    this.Device.SendCommunicateEvent();

                    this.tokenSource.Cancel();
                    // Dispose also clears the queues and sets Connection to null.
                    this.Device.Dispose();

                    this.runningThread = null;

                }
                catch (System.Exception ex)
                {
                    Log.Debug(ex, "Fehler aufgetreten bei Stop in CommunicateThread.");
                }
            }
        }

        /// <summary>
        /// Not awaited: exceptions cannot reach the caller, which is why everything is caught
        /// inside. After the first await, execution may continue on another thread, which does not
        /// carry the raised priority.
        /// </summary>
        private async Task Communicate()
        {
            Thread.CurrentThread.Priority = ThreadPriority.Highest;

            try
            {
                while (!this.Device.IsDisposed)
                {

                    try
                    {
                        // A running calculation skips connecting: the catch waits 4000 ms and
                        // finally another 1000 ms, so the check repeats about every 5 s.
                        if (this.Device.IsCalculationRunning())
                        {
                            throw new CalculationCurrentlyRunningException("Calculation is running");
                        }

                        // Drops commands and end devices left from an earlier pass.
                        this.Device.Clear();
                        this.Device.Connection.Connect();
                        this.Device.Connection.WaitOfDevice();
                        this.Device.SendStartEvent();

                        while (!this.Device.IsDisposed)
                        {
                            this.Device.Communicate();
                            this.Device.SendCommunicateEvent(null);
                        }
                        this.Device.Connection.Disconnect();
                        this.Device.SendStopEvent();
                    }
                    catch (ThreadAbortException e)
                    {
                        Log.Info(e, "Kommunikationsthread wurde beendet.");
                        // After disposal Connection is null, so the stop steps are skipped.
                        if (this.Device.IsDisposed)
                        {
                            break;
                        }
                        this.Device.SendStopEvent();
                        this.Device.Connection.Disconnect();

                        break;
                    }
                    catch (TcCore.Calculations.CalculationCurrentlyRunningException e)
                    {
                        await Task.Delay(4000);
                    }
                    catch (Exception e)
                    {
                        if (this.Device.IsDisposed)
                        {
                            break;
                        }

                       Log.Error(e, "Fehler aufgetreten.");
                        // The error reaches Communicated listeners, then Stopped fires and the
                        // link is dropped so the next pass reconnects from scratch.
                        this.Device.SendCommunicateEvent(e);
                        this.Device.SendStopEvent();
                        this.Device.Connection.Disconnect();
                    }
                    finally
                    {
                        // Runs after every pass, breaks included, so each exit logs this and waits
                        // 1 s.
                        Log.Error("CommunictionThread.Communicate Fehler, neuer Versuch für Kommunikation.");
                        await Task.Delay(1000);
                    }
                }

                Log.Error("CommunictionThread normal beendet.");
            }
            catch (Exception e)
            {
                // Catches what escapes the inner handlers, such as a failing Disconnect inside a
                // catch.
                Log.Error(e, "Globaler Fehler in Communicate Thread aufgetreten.");
            }
        }

    

     

       

       
    }
}
