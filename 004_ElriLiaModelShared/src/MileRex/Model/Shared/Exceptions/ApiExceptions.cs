/*
 * Message-only exceptions for API connection failures and for lack of disk space.
 */
using System;

namespace MileRex.Model.Shared.Exceptions
{
    public class ApiConnectException : Exception
    {
        public ApiConnectException(string message) : base(message) { }
    }

    /// <summary>
    /// The retry variant derives from ApiConnectException, so a catch for the latter also takes it.
    /// </summary>
    public class ApiRetryConnectException : ApiConnectException
    {
        public ApiRetryConnectException(string message) : base(message) { }
    }

    public class NotEnoughDiskSpaceException : Exception
    {
        public NotEnoughDiskSpaceException(string message) : base(message) { }
    }

    /// <summary>
    /// The executable-drive case is caught by any handler for NotEnoughDiskSpaceException.
    /// </summary>
    public class NotEnoughDiskSpaceOnExecutableDriveException : NotEnoughDiskSpaceException
    {
        public NotEnoughDiskSpaceOnExecutableDriveException(string message) : base(message) { }
    }
}
