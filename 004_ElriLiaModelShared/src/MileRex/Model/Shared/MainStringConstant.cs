namespace MileRex.Model.Shared
{
    /// <summary>
    /// Keys of the texts of the model's main steps (this assembly's text tables).
    /// </summary>
    public static class MainStringConstant
    {
        public const string GettingLocalVersions = "ElriLia.Model.Shared:ProgramInfoLoader.GettingLocalVersions";
    }
}
