using System.Collections.Generic;

namespace ElriLia.Model.Shared.Setup.Starters
{
    public abstract partial class RepairStarterBase
    {
        /// <summary>The update files a patch could not install.</summary>
        private readonly List<string> _ecern = new List<string>();
    }
}
