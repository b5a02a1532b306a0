using System;

namespace Ralvenor.Exceptions.MileRex.Model.Shared;

/// <summary>
/// Thrown when the user cancels a running action.
/// </summary>
public class UserCancelledException : Exception
{
    public UserCancelledException(string message) : base(message)
    {
    }
}
