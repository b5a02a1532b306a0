namespace Resources.References;

/// <summary>
/// Texts of the licensing log.
/// </summary>
internal static class Strings
{
    public static string XmlNotFound => "File {0} not found";

    public static string CouldNotLoadFile => "Could not load file {0}";
}
