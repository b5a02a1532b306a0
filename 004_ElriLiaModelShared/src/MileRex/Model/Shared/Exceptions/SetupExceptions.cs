/*
 * Exceptions that a setup raises by kind of failure. Each derives straight from Exception, so a
 * catch for one never takes another.
 */
using System;

namespace MileRex.Model.Shared.Exceptions
{
    public class SetupException : Exception
    {
        public SetupException(string message) : base(message) { }
    }

    public class ConnectException : Exception
    {
        public ConnectException(string message) : base(message) { }
    }

    public class ProgramCloseException : Exception
    {
        public ProgramCloseException(string message) : base(message) { }
    }

    public class RenewOriginException : Exception
    {
        public RenewOriginException(string message) : base(message) { }
    }

    public class DownloadException : Exception
    {
        public DownloadException(string message) : base(message) { }
    }

    public class SetupParamException : Exception
    {
        public SetupParamException(string message) : base(message) { }
    }

    /// <summary>
    /// Any other failure of a setup, with the original as its inner exception.
    /// </summary>
    public class SomeErrorsException : Exception
    {
        /// <summary>
        /// The wrapper takes the inner exception's message, so it reads the same as the failure it
        /// wraps. A null inner throws NullReferenceException while the base arguments are built.
        /// </summary>
        public SomeErrorsException(Exception inner) : base(inner.Message, inner) { }
    }
}
