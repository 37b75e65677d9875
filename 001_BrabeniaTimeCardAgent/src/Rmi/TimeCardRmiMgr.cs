/*
 * Serves as the shared base for the agent's remoting managers. Each instance is passed by
 * reference across remoting boundaries and gets a logger named after its concrete type. Derived
 * managers call the check method to confirm that the calling application, read from the logical
 * call context, may run the operation.
 */
using System;
using System.Security.Principal;
using System.ServiceProcess;
using Brabenia.TimeCard.Agent;
using NLog;
using Brabenia.TimeCard.Core.Rmi;
using System.Runtime.Remoting.Messaging;

namespace Brabenia.TimeCard.Agent.Rmi
{
    public abstract class TimeCardRmiMgr : MarshalByRefObject
    {
        protected Logger Log { get; private set; }
        protected Agent App => Agent.App;

        public TimeCardRmiMgr() : base()
        {
            // GetType() returns the derived class, so each subclass logs under its own name.
            Log = LogManager.GetLogger(GetType().Name);
            Log.Debug("RMI Mgr {0} wird erstellt.", GetType().Name);
        }

        ~TimeCardRmiMgr()
        {
            Log.Debug("RMI Mgr {0} wird aufgelöst.", GetType().Name);
        }

        /// <summary>
        /// Returns the context data only when the caller's identity name exactly matches an
        /// AllowedIdentity member name and all of that member's bits are set in allowed; any other
        /// name throws with an empty message.
        /// </summary>
        protected virtual LogicalCallContextData CheckCallableApplication(Agent.AllowedIdentity allowed = Agent.AllowedIdentity.All)
        {
            LogicalCallContextData ctdata = (LogicalCallContextData)CallContext.GetData("Brabenia.TimeCard");
            IPrincipal cid = ctdata.Principal;

            Agent.AllowedIdentity use = Agent.AllowedIdentity.Agent;
            if (Enum.IsDefined(typeof(Agent.AllowedIdentity), cid.Identity.Name) && Enum.TryParse<Agent.AllowedIdentity>(cid.Identity.Name, out use))
            {
                if (allowed.HasFlag(use))
                {
                    Log.Debug("Applikation {0} wurde erfolgreich geprüft.", cid.Identity.Name);
                    return ctdata;
                }
                try { Log.Fatal("Unerlaubter Zugriff: Applikation {0}, {1}", ctdata.Principal.Identity.Name, ctdata.Principal.ToString()); }
                catch { }
                throw new InvalidOperationException("Execution denied! Invalid Application!");
            }
            throw new InvalidOperationException("");
        }

    }


}
