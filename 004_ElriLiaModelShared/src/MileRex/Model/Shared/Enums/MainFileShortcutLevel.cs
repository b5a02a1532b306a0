using System;

namespace MileRex.Model.Shared.Enums
{
    /// <summary>
    /// Where install puts shortcuts to the program's main file.
    /// </summary>
    [Flags]
    public enum MainFileShortcutLevel
    {
        None = 0,
        /// <summary>In the program group of the Start menu.</summary>
        Menu = 1,
        Desktop = 2,
        NoPlaceOnParrerntFolder = 4
    }
}
