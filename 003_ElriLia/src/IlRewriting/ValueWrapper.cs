namespace IlRewriting;

/// <summary>
/// A value held in its own form (pointer, method, enum) that converts through a variant of its number.
/// </summary>
public abstract class ValueWrapper : Variant
{
    /// <summary>
    /// A field-by-field copy; SetValue replaces the wrapped values, so copies stay apart.
    /// </summary>
    public override Variant Clone() => (Variant)MemberwiseClone();
}
