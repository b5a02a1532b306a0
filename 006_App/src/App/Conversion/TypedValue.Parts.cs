/*
 * Keeps a TypedValue's raw object beside a wrapper of its own type. SetValue replaces both, so
 * _inner follows _value, and Value returns the raw object.
 */
namespace App.Conversion;

public sealed partial class TypedValue
{
	public override object Value()
	{
		return _value;
	}

	public override void SetValue(object value)
	{
		_value = value;
		_inner = bbp(value);
	}

	/// <summary>
	/// The value in the class of its own type; any other object is held as an object.
	/// </summary>
	private static StackValue bbp(object value)
	{
		// Matching is by exact runtime type: a boxed short 5 becomes ShortNumber, while null, a
		// decimal or an enum becomes ObjectValue.
		switch (value)
		{
		case bool b:
			return new BooleanValue(b);
		case char c:
			return new CharValue(c);
		case sbyte sb:
			return new SByteValue(sb);
		case byte by:
			return new ByteValue(by);
		case short s:
			return new ShortNumber(s);
		case ushort us:
			return new UInt16Value(us);
		case int i:
			return new Int32StackValue(i);
		case uint ui:
			return new UInt32Value(ui);
		case long l:
			return new LongNumber(l);
		case ulong ul:
			return new UInt64Value(ul);
		case float f:
			return new FloatNumber(f);
		case double d:
			return new DoubleNumber(d);
		case string str:
			return new StringValue(str);
		default:
			return new ObjectValue(value);
		}
	}
}
