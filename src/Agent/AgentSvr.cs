using System.ServiceProcess;
using System.ComponentModel;

namespace Brabenia.TimeCard.Agent
{
    /// <summary>
    /// TimeCard-Agent-Dienst für WG-Scanner, Kioske etc.
    /// </summary>
    [RunInstaller(true)]
    public class AgentSvr : ServiceBase
    {
        private Agent agent;
        private System.ComponentModel.IContainer components = null;

        public AgentSvr()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // A new Agent is created on each start. Its constructor runs the database check before
            // OnStart is called.
            agent = new Agent();
            // This returns when Agent.OnStart first yields, which can be before the web terminal
            // and devices have started.
            agent.OnStart(args);
        }

        protected override void OnStop()
        {
            // agent is assigned only in OnStart, so this relies on a prior start.
            agent.OnStop();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            this.ServiceName = "timeCard Agent";
        }
        #endregion
    }
}
