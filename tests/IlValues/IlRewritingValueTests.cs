/*
 * Checks the IlRewriting value classes as the evaluation stack and the conv opcodes see them.
 * ToStack widens to an int32 or int64 slot, and the To methods keep low bits. Conv_ovf throws on
 * out-of-range values and takes a flag that reads the source as unsigned. SetValue converts the
 * number it is given. An ElementAccessor writes through to its array. The native readers read
 * pinned memory at byte offsets.
 */
using System;
using System.Linq;
using IlRewriting;
using Xunit;

namespace Tests.IlValues;

/// <summary>
/// The IlRewriting values as the evaluation stack and the conv opcodes see them.
/// </summary>
public class IlRewritingValueTests
{
    [Fact]
    public void Small_values_widen_to_an_int32_slot_and_64_bit_ones_to_int64()
    {
        // Made with no value and set later. 65535 is zero-extended into the int32 slot.
        var ushortValue = new UInt16Value();
        ushortValue.SetValue((ushort)65535);
        Assert.Equal(65535, ushortValue.ToStack().Value());
        Assert.Equal(1, new BooleanValue(true).ToStack().Value());
        // 0xFFFFFFFF kept in 32 bits reads as -1, and -5 stays -5 by sign extension.
        Assert.Equal(-1, new UInt32Value(0xFFFFFFFF).ToStack().Value());
        Assert.Equal(-5, new SByteValue(-5).ToStack().Value());
        Assert.Equal(-2, new Int16Variant(-2).ToStack().Value());
        // A byte widens to an Int32Variant.
        Assert.IsType<Int32Variant>(new ByteValue(200).ToStack());
        Assert.Equal(-1L, new UInt64Value(ulong.MaxValue).ToStack().Value());
        // An enum goes onto the stack as its integer value; DayOfWeek.Friday is 5.
        Assert.Equal(5, new EnumValue(DayOfWeek.Friday).ToStack().Value());
        var scalar = new Int64Variant(7);
        // An Int64Variant is already a stack value, so ToStack returns itself.
        Assert.Same(scalar, scalar.ToStack());
    }

    [Fact]
    public void Unchecked_conversions_keep_the_low_bits()
    {
        // Only the low 32 bits of 0x1_0000_0001 are kept, which gives 1.
        Assert.Equal(1, new UInt64Value(0x1_0000_0001).ToInt32());
        Assert.Equal(-1L, new UInt64Value(ulong.MaxValue).ToInt64());
        // 200 in 8 signed bits is 200 - 256 = -56.
        Assert.Equal((sbyte)-56, new ByteValue(200).ToSByte());
        // -1 is sign-extended, then read as unsigned 4294967295.
        Assert.Equal(4294967295u, new SByteValue(-1).ToUInt32());
        // The low byte of 0xFFFF is 0xFF, which reads as -1 in a sbyte.
        Assert.Equal((sbyte)-1, new Int64Variant(0xFFFF).ToSByte());
        // 3.9 truncates toward zero.
        Assert.Equal(3u, new SingleVariant(3.9f).ToUInt32());
        // 258 is 256 + 2, so its low byte is 2.
        Assert.Equal((byte)2, new EnumValue((DayOfWeek)258).ToByte());
    }

    [Fact]
    public void Checked_conversions_throw_out_of_range_and_read_un_as_unsigned()
    {
        // 3000000000 is above int.MaxValue. Read as unsigned into a long it fits, and 200 fits a
        // byte.
        Assert.Throws<OverflowException>(() => new UInt32Value(3000000000).Conv_ovf(typeof(int), false));
        Assert.Equal(3000000000L, new UInt32Value(3000000000).Conv_ovf(typeof(long), true));
        Assert.Equal((byte)200, new UInt32Value(200).Conv_ovf(typeof(byte), false));
        // A float target is not accepted by Conv_ovf and gives ArgumentException, not
        // OverflowException.
        Assert.Throws<ArgumentException>(() => new UInt32Value(1).Conv_ovf(typeof(float), false));

        Assert.Throws<OverflowException>(() => new SByteValue(-1).Conv_ovf(typeof(byte), false));
        // With the unsigned flag, the sbyte -1 reads as 255. For the short -1 into ushort, it
        // reads as 65535.
        Assert.Equal((byte)255, new SByteValue(-1).Conv_ovf(typeof(byte), true));
        Assert.Equal((ushort)65535, new Int16Variant(-1).Conv_ovf(typeof(ushort), true));
        Assert.Throws<OverflowException>(() => new Int64Variant(-1).Conv_ovf(typeof(ulong), false));
        // Read as unsigned, the long -1 is ulong.MaxValue. That same value is above long's range,
        // so the conversion to long with the flag throws.
        Assert.Equal(ulong.MaxValue, new Int64Variant(-1).Conv_ovf(typeof(ulong), true));
        Assert.Throws<OverflowException>(() => new Int64Variant(-1).Conv_ovf(typeof(long), true));
        // 3.9 truncates to 3 inside int's range, while NaN and long.MaxValue throw.
        Assert.Equal(3, new SingleVariant(3.9f).Conv_ovf(typeof(int), false));
        Assert.Throws<OverflowException>(() => new SingleVariant(float.NaN).Conv_ovf(typeof(int), false));
        Assert.Throws<OverflowException>(() => new Int64Variant(long.MaxValue).Conv_ovf(typeof(int), false));
        // An IntPtr target gives an IntPtr holding the value.
        Assert.Equal(new IntPtr(200), new UInt32Value(200).Conv_ovf(typeof(IntPtr), false));
    }

    [Fact]
    public void SetValue_converts_a_number_and_an_element_accessor_reaches_its_element()
    {
        var number = new DoubleVariant();
        // SetValue converts the int 3 and the float 2.5 to double before storing them.
        number.SetValue(3);
        Assert.Equal(3d, number.Value());
        number.SetValue(2.5f);
        Assert.Equal(2.5d, number.Value());

        var array = new ArrayValue(new[] { 10, 20, 30 });
        // The accessor reads and writes element 1 of the array object itself, so 25 lands in the
        // array.
        var element = new ElementAccessor(array, 1);
        Assert.Equal(20, element.Value());
        element.SetValue(25);
        Assert.Equal(new[] { 10, 25, 30 }, (int[])array.Value());
    }

    [Fact]
    public unsafe void Native_readers_read_a_pinned_array()
    {
        ulong[] cells = { 10, 20, 30, 40 };
        fixed (ulong* p = cells)
        {
            // From the second cell on, three cells.
            var sequence = new NativeCellSequence((byte*)p, sizeof(ulong), 3);
            // The reader is built from the base pointer, a byte offset of sizeof(ulong) and a
            // count of 3, so it covers cells 1 to 3.
            Assert.Equal(new ulong[] { 20, 30, 40 }, sequence.Select(c => c.Value));
            cells[2] = 99;
            // The cells are read from memory on each access, so writing cells[2] shows up at
            // sequence[1].
            Assert.Equal(99ul, sequence[1].Value);
            // An index equal to the count, 3, is out of range.
            Assert.Throws<IndexOutOfRangeException>(() => sequence[3]);
            // With offset 0 and count 4, element 3 reads the fourth cell, 40, as its Offset.
            Assert.Equal(40ul, new OffsetSequence((byte*)p, 0, 4)[3].Offset);
        }

        NativeRecord[] records = { new() { Kind = (ArchitectureKind)3 }, new() { Kind = (ArchitectureKind)7 } };
        fixed (NativeRecord* p = records)
        {
            var members = new NativeMemberList((byte*)p, 0, 2);
            // Each member's Type is read from the record's Kind.
            Assert.Equal(new[] { (ArchitectureKind)3, (ArchitectureKind)7 }, members.Select(m => m.Type));
            // Element 1's Offset is one record size from the start, and each member points back to
            // its list through Declaring.
            Assert.Equal((ulong)sizeof(NativeRecord), members[1].Offset);
            Assert.Same(members, members[1].Declaring);
        }

        ContextHolder[] holders = { new() { Upper = new() { Flags = (ContextFlags)8 }, Lower = new() { Flags = (ContextFlags)4 } } };
        fixed (ContextHolder* p = holders)
        {
            var fields = new NativeFieldList((byte*)p, 0, 1);
            // Where IntPtr is 8 bytes the Type comes from Upper's flags (8), and otherwise from
            // Lower's (4).
            Assert.Equal(IntPtr.Size == 8 ? (ContextFlags)8 : (ContextFlags)4, fields.Single().Type);
        }
    }
}
