/*
 * Pairs a value with a Type and answers numeric conversions, including overflow-checked ones, by
 * forwarding them to an inner StackValue that the constructor derives from that value.
 */
using System;
using System.Runtime;

namespace App.Conversion;

public sealed partial class TypedValue : TypedStackValue
{
	private object _value;

	private Type _type;

	private StackValue _inner;

	public TypedValue(object value, Type type)
	{
		_value = value;
		_type = type;
		// Built once here from the value; each conversion override below forwards to it and
		// follows its truncation and overflow rules.
		_inner = bbp(value);
	}

	public override short ToInt16()
	{
		return _inner.ToInt16();
	}

	public override uint ToUInt32()
	{
		StackValue inner = _inner;
		return inner.ToUInt32();
	}

	public override float ToSingle()
	{
		StackValue inner = _inner;
		return inner.ToSingle();
	}

	public override nint ToIntPtr()
	{
		return _inner.ToIntPtr();
	}

	public override object Conv_ovf(Type type, bool un)
	{
		return _inner.Conv_ovf(type, un);
	}
}
