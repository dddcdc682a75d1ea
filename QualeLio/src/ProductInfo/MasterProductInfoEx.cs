namespace QualeLio.ProductInfo
{
    /// <summary>
    /// A product the product-information service offers: its name and its "name=value" variables.
    /// </summary>
    public class MasterProductInfoEx
    {
        public string ProductName;
        public string[] Variables;
    }
}
