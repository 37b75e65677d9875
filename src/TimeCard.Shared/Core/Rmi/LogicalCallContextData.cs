/*
 * Holds the caller's principal, assembly name and callback port, set only through the constructor.
 * Because it implements ILogicalThreadAffinative, .NET Remoting carries it with the logical call
 * context across remoting calls.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Security.Principal;

namespace Brabenia.TimeCard.Core.Rmi
{
	[Serializable]
	public class LogicalCallContextData : ILogicalThreadAffinative
	{
		public AssemblyName AssemblyName { get; private set; }

		public int CallbackPort { get; private set; }

		public IPrincipal Principal { get; private set; }

		public LogicalCallContextData(IPrincipal principal, AssemblyName assembly, int callback_port)
		{
			Principal = principal;
			AssemblyName = assembly;
			CallbackPort = callback_port;
		}
	}
}
