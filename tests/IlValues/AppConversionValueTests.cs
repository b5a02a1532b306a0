/*
 * Checks the App.Conversion value classes. ToStack widens small values to an int32 slot and 64-bit
 * ones to an int64 slot. The To methods convert without checks and keep the low bits, as C#
 * unchecked casts do. Conv_ovf throws OverflowException when the value does not fit, and its
 * second argument reads the source as unsigned. TypedValue passes each call on to the class that
 * matches its value's type.
 */
using System;
using App.Conversion;
using Xunit;

namespace Tests.IlValues;

/// <summary>
/// The App.Conversion copy of the values, also through TypedValue, which picks the value's class.
/// </summary>
public class AppConversionValueTests
{
    [Fact]
    public void Small_values_widen_to_an_int32_slot_and_64_bit_ones_to_int64()
    {
        // A char widens to an Int32StackValue holding its code, 65 for 'A'.
        Assert.IsType<Int32StackValue>(new CharValue('A').ToStack());
        Assert.Equal(65, new CharValue('A').ToStack().Value());
        Assert.Equal(-2, new ShortNumber(-2).ToStack().Value());
        Assert.Equal(200, new ByteValue(200).ToStack().Value());
        Assert.Equal(1, new BooleanValue(true).ToStack().Value());
        // ulong.MaxValue keeps all 64 bits in the int64 slot, where they read as -1.
        Assert.Equal(-1L, new UInt64Value(ulong.MaxValue).ToStack().Value());
        var number = new DoubleNumber(2.5);
        // A double already fills a stack slot, so ToStack returns the same object.
        Assert.Same(number, number.ToStack());
    }

    [Fact]
    public void Unchecked_conversions_keep_the_low_bits()
    {
        // Only the low 8 bits are kept: 200 - 256 = -56.
        Assert.Equal((sbyte)-56, new UInt16Value(200).ToSByte());
        // -1 is sign-extended and its low 16 bits read as 65535.
        Assert.Equal(65535, new SByteValue(-1).ToUInt16());
        // 0xFFFF in 16 bits is -1.
        Assert.Equal((short)-1, new LongNumber(0xFFFF).ToInt16());
        // 3.7 is truncated toward zero to 3.
        Assert.Equal((ushort)3, new DoubleNumber(3.7).ToUInt16());
        // The low 32 bits of -1L read as unsigned are 4294967295.
        Assert.Equal(4294967295u, new TypedValue(-1L, typeof(long)).ToUInt32());
        Assert.Equal((short)200, new TypedValue((byte)200, typeof(byte)).ToInt16());
    }

    [Fact]
    public void Checked_conversions_throw_out_of_range_and_read_un_as_unsigned()
    {
        // Without the unsigned flag, -1 is below ulong's range and throws. With it, the same bits
        // read as ulong.MaxValue.
        Assert.Throws<OverflowException>(() => new LongNumber(-1).Conv_ovf(typeof(ulong), false));
        Assert.Equal(ulong.MaxValue, new LongNumber(-1).Conv_ovf(typeof(ulong), true));
        // Read as unsigned, -1 is 18446744073709551615, which is above int's range. Read as
        // signed, -1 fits.
        Assert.Throws<OverflowException>(() => new LongNumber(-1).Conv_ovf(typeof(int), true));
        Assert.Equal(-1, new LongNumber(-1).Conv_ovf(typeof(int), false));
        // NaN has no integer value, so the checked form throws.
        Assert.Throws<OverflowException>(() => new DoubleNumber(double.NaN).Conv_ovf(typeof(int), false));
        // 3.7 truncates to 3, which lies inside byte's range, so no exception.
        Assert.Equal((byte)3, new DoubleNumber(3.7).Conv_ovf(typeof(byte), false));
        // ulong.MaxValue exceeds long.MaxValue; the value 5 fits.
        Assert.Throws<OverflowException>(() => new UInt64Value(ulong.MaxValue).Conv_ovf(typeof(long), true));
        Assert.Equal(5L, new UInt64Value(5).Conv_ovf(typeof(long), true));
        // 70000 is above 65535.
        Assert.Throws<OverflowException>(() => new UInt32Value(70000).Conv_ovf(typeof(ushort), false));
        // 3000000000 exceeds int.MaxValue but fits in nint where nint is 64 bits, and the test
        // expects no overflow.
        Assert.Equal((nint)3000000000, new UInt32Value(3000000000).Conv_ovf(typeof(nint), false));

        // TypedValue hands the check to the class of its value.
        Assert.Throws<OverflowException>(() => new TypedValue((byte)200, typeof(byte)).Conv_ovf(typeof(sbyte), false));
        // A byte of 200 is above sbyte's 127 and throws, while -1 from an int fits sbyte.
        Assert.Equal((sbyte)-1, new TypedValue(-1, typeof(int)).Conv_ovf(typeof(sbyte), false));
        // With the unsigned flag, the sbyte -1 reads as 255 and fits a byte. Without it, -1 is
        // below byte's range.
        Assert.Equal((byte)255, new TypedValue((sbyte)-1, typeof(sbyte)).Conv_ovf(typeof(byte), true));
        Assert.Throws<OverflowException>(() => new TypedValue((sbyte)-1, typeof(sbyte)).Conv_ovf(typeof(byte), false));
    }
}
