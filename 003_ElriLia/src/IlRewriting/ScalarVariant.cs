namespace IlRewriting;

/// <summary>
/// A value as it sits on the evaluation stack: it goes there unchanged.
/// </summary>
public abstract class ScalarVariant : Variant
{
    /// <summary>
    /// A field-by-field copy; a wrapped object is shared, not copied.
    /// </summary>
    public override Variant Clone() => (Variant)MemberwiseClone();

    public override ScalarVariant ToStack() => this;
}
