/*
 * Message-only exceptions for patching and repair failures; neither derives from the other.
 */
using System;

namespace MileRex.Model.Shared.Exceptions
{
    public class PatchingException : Exception
    {
        public PatchingException(string message) : base(message) { }
    }

    public class RepairException : Exception
    {
        public RepairException(string message) : base(message) { }
    }
}
