namespace App.Conversion;

/// <summary>
/// A value in one of the stack's own forms: it goes onto the stack unchanged.
/// </summary>
public abstract class TypedStackValue : StackValue
{
	public override TypedStackValue ToStack()
	{
		return this;
	}
}
