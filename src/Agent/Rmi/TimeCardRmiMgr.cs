/*
 * Base class for remoting managers in the agent. Each instance gets a logger named after its
 * concrete type and lives without a remoting lease. Subclasses can gate a call by reading the
 * caller's data from the logical call context and matching the caller's identity against a set of
 * allowed application flags.
 */
using System;
using System.Linq;
using System.Security.Principal;
using Brabenia.TimeCard.Core.Rmi;
using System.Runtime.Remoting.Messaging;

namespace Brabenia.TimeCard.Agent.Rmi
{
    public abstract class TimeCardRmiMgr
        : MarshalByRefObject
    {
        protected NLog.Logger Log { get; private set; }

        protected Agent App { get { return Agent.App; } }

        public TimeCardRmiMgr()
        {
            Log = NLog.LogManager.GetLogger(GetType().Name);
            Log.Debug("RMI Mgr {0} wird erstellt.", GetType().Name);
        }

        /// <summary>
        /// Returning null gives the object an infinite remoting lease, so it is not collected while
        /// clients still hold proxies.
        /// </summary>
        public override object InitializeLifetimeService() => null;

        ~TimeCardRmiMgr()
        {
            Log.Debug("RMI Mgr {0} wird aufgelöst.", GetType().Name);
        }

        protected virtual LogicalCallContextData CheckCallableApplication(
            Brabenia.TimeCard.Agent.Agent.AllowedIdentity allowed = Agent.AllowedIdentity.All)
        {
            LogicalCallContextData data = (LogicalCallContextData)CallContext.GetData("Brabenia.TimeCard");
            IPrincipal client = data.Principal;

            Agent.AllowedIdentity currID;
            // TryParse alone would accept numeric text such as "3", but IsDefined with a string
            // only matches a declared member name, so the caller must name exactly one member.
            if (Enum.TryParse(client.Identity.Name, out currID)
                && Enum.IsDefined(typeof(Agent.AllowedIdentity), client.Identity.Name))
            {   //gültige Client-ID
                if (allowed.HasFlag(currID))
                {   //Zugriff erlaubt
                    Log.Debug("Applikation {0} wurde erfolgreich geprüft.", client.Identity.Name);

                    return data;
                }   //wenn nicht erlaubt weiter zur Exception
                else
                {
                    // Any error while logging is swallowed, so the denial exception is still
                    // thrown.
                    try
                    {
                        Log.Fatal("Unerlaubter Zugriff: Applikation {0}, {1}", data.Principal.Identity.Name, data.Principal.ToString());
                    }
                    catch { }
                    throw new InvalidOperationException("Execution denied! Invalid Application!");
                }
            }
            else
                throw new InvalidOperationException("");
        }
    }
}
