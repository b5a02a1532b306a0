/*
 * Holds any object reference as a TypedStackValue; SetValue stores its input as-is, with no
 * conversion.
 */
using System.Runtime;

namespace App.Conversion;

public sealed class ObjectValue : TypedStackValue
{
	private object _value;

	public ObjectValue(object value)
	{
		_value = value;
	}

	public override StackValue Clone()
	{
		// The copy shares the same referenced object, so changes to that object show through both.
		return new ObjectValue(_value);
	}

	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		_value = value;
	}
}
