/*
 * Two ApplicationException subclasses mark HTTP 401 and 404 responses, each with a default
 * message. Connector's chunk retry loop rethrows both without retrying.
 */
using System;

namespace Welrodex.Tc10RemoteManagementAgent
{
    public class UnauthorizedException : ApplicationException
    {
        public UnauthorizedException()
            : base("Unauthorized")
        { }

        public UnauthorizedException(string msg)
            : base(msg)
        { }
    }

    public class NotFoundException : ApplicationException
    {
        public NotFoundException()
            : base("Not found")
        { }

        public NotFoundException(string msg)
            : base(msg)
        { }
    }
}
