using System;
using System.Runtime.InteropServices;

namespace IlRewriting
{
	//------------------------------------------------------------
	// This abstract class is a container for one value of a built-in type
	// member of itself type: the method Clone()
	public abstract partial class Variant
	{
		abstract public Variant Clone();
		abstract public object Value();
		abstract public void SetValue( object value );

		public virtual object GetFieldValue( System.Reflection.FieldInfo field )
		{
			object o = Value();
			if ( o != null && null != field.DeclaringType )
			{
				Type t = field.DeclaringType;
				if ( t.IsValueType && ( o.GetType().IsPrimitive ) )
					o = Marshal.PtrToStructure( ToIntPtr(), field.DeclaringType );
			}
			return field.GetValue( o );
		}

		public virtual Variant ToUnsigned()
		{
			return this;
		}

		public virtual Type Type()
		{
			throw new InvalidOperationException();
		}

		public virtual TypeCode CalcTypeCode()
		{
			throw new InvalidOperationException();
		}
		public virtual Boolean ToBoolean()
		{
			return System.Convert.ToBoolean( Value() );
		}

		public virtual SByte ToSByte()
		{
			object o = Value();
			return System.Convert.ToSByte( o );
		}

		public virtual Byte ToByte()
		{
			return System.Convert.ToByte( Value() );
		}

		public virtual UInt16 ToUInt16()
		{
			object o = Value();
			return System.Convert.ToUInt16( o );
		}

		public virtual UInt32 ToUInt32()
		{
			return System.Convert.ToUInt32( Value() );
		}

		public virtual UInt64 ToUInt64()
		{
			object o = Value();
			return System.Convert.ToUInt64( o );
		}

		public virtual double ToDouble()
		{
			object o = Value();
			return o is char c ? c : System.Convert.ToDouble( o );
		}

		public override string ToString()
		{
			object o = Value();
			return o != null ? System.Convert.ToString( o ) : null;
		}

	}

	//------------------------------------------------------------
	// Class for a CLI int value
	public sealed class Int32Variant : ScalarVariant
	{
		private int m_value;

		public Int32Variant( Int32 value )
		{
			m_value = value;
		}

		public override Object Value()
		{
			return m_value;
		}

		public override void SetValue( Object value )
		{
			m_value = System.Convert.ToInt32( value );
		}

		public override Boolean ToBoolean()
		{
			return ( uint )m_value > ( uint )0;
		}

		public override byte ToByte()
		{
			return ( byte )m_value;
		}

		public override UInt32 ToUInt32()
		{
			return ( uint )m_value;
		}

		public override UInt64 ToUInt64()
		{
			return ( ulong )( uint )m_value;
		}

		public override float ToSingle()
		{
			return m_value;
		}

		public override UIntPtr ToUIntPtr()
		{
			return new UIntPtr( ( uint )m_value );
		}

	}

	//------------------------------------------------------------
	// Class for a CLI long value
	public sealed class Int64Variant : ScalarVariant
	{
		private long m_value;

		public Int64Variant( Int64 value )
		{
			m_value = value;
		}

		public override Variant Clone()
		{
			return new Int64Variant( m_value );
		}

		public override Object Value()
		{
			return m_value;
		}

		public override void SetValue( Object value )
		{
			if ( value is ulong )
				m_value = ( long )( ulong )value;
			else if ( value is float )
				m_value = ( long )( float )value;
			else if ( value is double )
				m_value = ( long )(double)value;
			else
				m_value = System.Convert.ToInt64( value );
		}

		public override Boolean ToBoolean()
		{
			return ( ulong )m_value > ( ulong )0;
		}

		public override sbyte ToSByte()
		{
			return ( sbyte )m_value;
		}

		public override int ToInt32()
		{
			Int64 iValue = m_value;
			return ( int )iValue;
		}

		public override UInt32 ToUInt32()
		{
			return ( uint )m_value;
		}

		public override double ToDouble()
		{
			return m_value;
		}

		public override IntPtr ToIntPtr()
		{
			int size = IntPtr.Size;
			long iValue = ( ( size == 4 ) ? ( ( long )( (int)m_value ) ) : ( m_value ) );
			return new IntPtr( iValue );
		}

		public override UIntPtr ToUIntPtr()
		{
			ulong ulValue = ( UIntPtr.Size == 4 ) ? ( ( ulong )( uint )m_value ) : ( ( ulong )m_value );
			var r = new UIntPtr( ulValue );
			return r;
		}

	}

	//------------------------------------------------------------
	// Class for a CLI float value
	public sealed class SingleVariant : ScalarVariant
	{
		private float m_value;

		public SingleVariant( float value )
		{
			m_value = value;
		}

		public override void SetValue( Object value )
		{
			m_value = System.Convert.ToSingle( value );
		}

		public override object Value()
		{
			return m_value;
		}

		public override Boolean ToBoolean()
		{
			return System.Convert.ToBoolean( m_value );
		}

		public override sbyte ToSByte()
		{
			return ( sbyte )m_value;
		}

		public override short ToInt16()
		{
			float fValue = m_value;
			return ( short )fValue;
		}

		public override byte ToByte()
		{
			float fValue = m_value;
			return ( byte )fValue;
		}

		public override ushort ToUInt16()
		{
			float fValue = m_value;
			return ( ushort )fValue;
		}

		public override uint ToUInt32()
		{
			float f = m_value;
			return ( uint )f;
		}

		public override double ToDouble()
		{
			return m_value;
		}
	}

	//------------------------------------------------------------
	// Class for a CLI double value
	public sealed class DoubleVariant : ScalarVariant
	{
		private double m_value;

		public override TypeCode CalcTypeCode()
		{
			int

				typecode = ( int )TypeCode.Double;

			return ( TypeCode )typecode;
		}

		public override Object Value()
		{
			return m_value;
		}

		public override void SetValue( Object value )
		{
			m_value = System.Convert.ToDouble( value );
		}

		public override Boolean ToBoolean()
		{
			return System.Convert.ToBoolean( m_value );
		}

		public override sbyte ToSByte()
		{
			return ( sbyte )m_value;
		}

		public override int ToInt32()
		{
			return ( int )m_value;
		}

		public override long ToInt64()
		{
			return ( long )m_value;
		}

		public override UInt32 ToUInt32()
		{
			return ( uint )m_value;
		}

		public override UInt64 ToUInt64()
		{
			return ( ulong )m_value;
		}

		public override float ToSingle()
		{
			return ( float )m_value;
		}

	}

	//------------------------------------------------------------
	// Class for a CLI string value
	public sealed partial class StringVariant : ScalarVariant
	{
		private String m_value;

		public override Variant Clone()
		{
			return new StringVariant( m_value );
		}

		public override void SetValue( System.Object value )
		{
			m_value = value != null ? System.Convert.ToString( value ) : null;
		}
	}

	//------------------------------------------------------------
	// Class for a CLI short value
	public sealed partial class Int16Variant : Variant
	{
		private short m_value;

		public Int16Variant( short value )
		{
			m_value = value;
		}

		public override object Value()
		{
			return m_value;
		}

		public override sbyte ToSByte()
		{
			return ( sbyte )m_value;
		}

		public override short ToInt16()
		{
			return m_value;
		}
	}

}
