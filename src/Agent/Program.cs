/*
 * Entry point that runs the agent as a Windows service through ServiceBase.Run, with AgentSvr as
 * its only service.
 */
using System.ServiceProcess;

namespace Brabenia.TimeCard.Agent
{
    internal static class Program
    {
        /// <summary>
        /// Haupteinstiegspunkt der Anwendung.
        /// </summary>
		static void Main()
		{
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] 
            { 
                new AgentSvr()
            };

			ServiceBase.Run(ServicesToRun);
		}
	}
}
