using System.ServiceProcess;

namespace eAU_Agent
{
    /// <summary>
    /// The Windows service "timeCard eAU Agent" (the name the remote management agent and the
    /// installer look for): it creates the eAU agent on start, which connects to the eAU database
    /// and starts the scheduler of the eAU jobs, and tells it of the stop.
    /// </summary>
    public class eAUAgentSvr : ServiceBase
    {
        public const string Name = "timeCard eAU Agent";

        private eAU_Agent_Service service;

        public eAUAgentSvr()
        {
            ServiceName = Name;
        }

        protected override void OnStart(string[] args)
        {
            service = new eAU_Agent_Service();
            service.OnStart(args);
        }

        protected override void OnStop()
        {
            service?.OnStop();
        }
    }
}
