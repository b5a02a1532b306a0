/*
 * Bool string-emptiness converter whose two results are false until set.
 */
namespace Ralvenor.UI.Wpf.Converters
{
    public class StringEmptyToBoolConverter : StringEmptyConverterBase<bool>
    {        
    }
}
