using System.ServiceProcess;

namespace eAU_Agent
{
    internal static class Program
    {
        /// <summary>
        /// The entry point of the service "timeCard eAU Agent" (as the Agent's Program): it hands
        /// the service to the service control manager (mono-service under Mono) and returns when it
        /// stops.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new eAUAgentSvr() });
        }
    }
}
