namespace Ralvenor.UI.Wpf.Converters
{
    /// <summary>
    /// Converts true to false, and visa versa.
    /// </summary>
    public sealed class InverseBooleanConverter : BooleanConverterBase<bool>
    {
        /// <summary>
        /// Hands the base false and true, in that order.
        /// </summary>
        public InverseBooleanConverter()
            : base(false, true)
        {
        }
    }
}
