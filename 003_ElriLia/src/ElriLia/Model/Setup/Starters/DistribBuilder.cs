using ElriLia.Model.Shared.Setup.Starters;

namespace ElriLia.Model.Setup.Starters;

public static class DistribBuilder
{
    extension(StarterBase)
    {
        /// <summary>
        /// A builder of the distribution of the current run from the installed program.
        /// </summary>
        public static BuildDistribStarter CreateDistribBuilder() => new BuildDistribStarter();
    }
}
