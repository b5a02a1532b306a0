namespace IlRewriting;

/// <summary>
/// A value that refers to storage elsewhere (a variable, an array element, a field).
/// </summary>
public abstract class ReferenceBase : Variant
{
    /// <summary>
    /// The copy refers to the same storage.
    /// </summary>
    public override Variant Clone() => (Variant)MemberwiseClone();
}
