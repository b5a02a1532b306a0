/*
 * Partial members of two variants: a string variant that stores and returns its string, and a
 * 16-bit integer variant.
 */
using System;

namespace IlRewriting
{
	public sealed partial class StringVariant
	{
		public StringVariant( String value )
		{
			m_value = value;
		}

		public override Object Value()
		{
			return m_value;
		}
	}

	public sealed partial class Int16Variant
	{
		public override Variant Clone()
		{
			return new Int16Variant( m_value );
		}

		public override void SetValue( Object value )
		{
			// Convert.ToInt16 throws OverflowException outside -32768..32767; a null value gives
			// 0.
			m_value = System.Convert.ToInt16( value );
		}
	}
}
