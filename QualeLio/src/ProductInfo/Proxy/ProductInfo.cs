namespace QualeLio.ProductInfo
{
    using System.Collections.Generic;

    /// <summary>
    /// Client of the maker's product-information web service at Url (its stand-in answers in process).
    /// </summary>
    public class ProductInfo
    {
        public string Url = "";

        /// <summary>
        /// The sync products the service offers for the given "name=value" filters.
        /// </summary>
        public MasterProductInfoEx[] GetZallaLioSyncProductsEx(string[] filters)
        {
            KeyValuePair<string, string[]>[] products = new ProductInfoServer.ProductInfoService(Url).GetSyncProducts(filters);
            MasterProductInfoEx[] result = new MasterProductInfoEx[products.Length];
            for (int i = 0; i < products.Length; i++)
            {
                result[i] = new MasterProductInfoEx();
                result[i].ProductName = products[i].Key;
                result[i].Variables = products[i].Value;
            }
            return result;
        }

        /// <summary>
        /// The "name=value" content lines the service holds for the given product variables.
        /// </summary>
        public string[] GetProductVariables(string[] vars)
        {
            return new ProductInfoServer.ProductInfoService(Url).GetProductVariables(vars);
        }
    }
}
