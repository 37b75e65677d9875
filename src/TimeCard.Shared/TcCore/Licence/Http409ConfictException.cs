using System;

namespace TcCore.Licence
{
    /// <summary>
    /// The licence server answered 409 (Conflict): the request clashes with the state it holds
    /// for the licence, e.g. a licence already activated elsewhere.
    /// </summary>
    public class Http409ConfictException : Exception
    {
        public Http409ConfictException()
            : base("Der Lizenzserver meldet einen Konflikt (HTTP 409).")
        {
        }
    }
}
