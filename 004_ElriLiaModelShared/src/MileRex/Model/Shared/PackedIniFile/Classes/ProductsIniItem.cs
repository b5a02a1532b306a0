namespace MileRex.Model.Shared.PackedIniFile.Classes
{
    /// <summary>
    /// A product of a product list: its section name and its Name line.
    /// </summary>
    public class ProductsIniItem
    {
        public string ProductId { get; set; }

        public string Line_Name { get; set; }
    }
}
