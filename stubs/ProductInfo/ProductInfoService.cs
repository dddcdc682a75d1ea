// Stand-in for the maker's product-information web service, which can't be had: it answers as for an unlicensed install.
using System;
using System.Collections.Generic;

namespace ProductInfoServer
{
	/// <summary>
	/// The product-information service at Url. An unlicensed install (no key, or no edition it may download for)
	/// is offered no sync products and no content variables.
	/// </summary>
	public class ProductInfoService
	{
		public string Url = "";

		public ProductInfoService(string url)
		{
			Url = url ?? "";
		}

		/// <summary>
		/// The sync products offered for the "name=value" filters (edition, version, licence key): none here, each
		/// product would be a name and its "name=value" variables.
		/// </summary>
		public KeyValuePair<string, string[]>[] GetSyncProducts(string[] filters)
		{
			return new KeyValuePair<string, string[]>[0];
		}

		/// <summary>
		/// The "name=value" content lines for the product, version and edition named in vars: none here.
		/// </summary>
		public string[] GetProductVariables(string[] vars)
		{
			return new string[0];
		}
	}
}
