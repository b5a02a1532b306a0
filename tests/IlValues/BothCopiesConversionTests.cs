/*
 * Checks rules that the App.Conversion and IlRewriting value classes both keep. Each expected
 * value is C#'s own cast of the same input.
 */
using Conversion = App.Conversion;
using Il = IlRewriting;
using Xunit;

namespace Tests.IlValues;

/// <summary>
/// Rules both copies of the values keep alike, each compared with C#'s own conversion.
/// </summary>
public class BothCopiesConversionTests
{
    [Fact]
    public void Checked_conversion_to_double_keeps_a_floating_value_past_decimals_range()
    {
        // 1e30 lies beyond decimal's range, about 7.9e28. The checked conversion must still give
        // the float widened to double, (double)1e30f, not throw.
        Assert.Equal((double)1e30f, new Conversion.FloatNumber(1e30f).Conv_ovf(typeof(double), false));
        Assert.Equal((double)1e30f, new Il.SingleVariant(1e30f).Conv_ovf(typeof(double), false));
        // The value is set through SetValue. Negative infinity passes a checked conversion to
        // double unchanged.
        var infinity = new Il.DoubleVariant();
        infinity.SetValue(double.NegativeInfinity);
        Assert.Equal(double.NegativeInfinity, infinity.Conv_ovf(typeof(double), false));
    }

    [Fact]
    public void A_char_converts_to_float_and_double_by_its_code()
    {
        // A char converts to float and double by its code, 65 for 'A'. The IlRewriting copy gets
        // the same result after SetValue.
        var appLetter = new Conversion.TypedValue('A', typeof(char));
        Assert.Equal(65f, appLetter.ToSingle());
        Assert.Equal(65d, appLetter.ToDouble());
        var ilLetter = new Il.CharValue();
        ilLetter.SetValue('A');
        Assert.Equal(65f, ilLetter.ToSingle());
        Assert.Equal(65d, ilLetter.ToDouble());
    }

    [Fact]
    public void Checked_conversion_of_a_uint32_to_uint64_gives_a_ulong()
    {
        // 4000000000 is above int.MaxValue but fits a ulong. With or without the unsigned flag,
        // the result must be that ulong.
        Assert.Equal(4000000000ul, new Conversion.UInt32Value(4000000000).Conv_ovf(typeof(ulong), false));
        Assert.Equal(4000000000ul, new Conversion.UInt32Value(4000000000).Conv_ovf(typeof(ulong), true));
        Assert.Equal(4000000000ul, new Il.UInt32Value(4000000000).Conv_ovf(typeof(ulong), false));
    }
}
