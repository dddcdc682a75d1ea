using System;

using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a spam lookup list and the weight it adds
	/// </summary>
	[Serializable]
	public class SpamIp4rLookupData : System.IComparable
	{

		/// <summary>
		/// The contructor for SpamIp4rLookupData class
		/// </summary>
		public SpamIp4rLookupData()
		{
		}

		/// <summary>
		/// The overloaded constructor for SpamIp4rLookupData class
		/// </summary>
		/// <param name="name">The name of the lookup class</param>
		/// <param name="description">The spam lookups description</param>
		/// <param name="domainLookup">The lookup</param>
		public SpamIp4rLookupData(string name, string description, string domainLookup)
		{
			// Values are stored as given; the default empty strings are replaced, so null
			// arguments are kept as null.
			this.name = name;
			this.description = description;
			this.domainLookup = domainLookup;
		}

		/// <summary>
		/// If the lookup is enabled or not
		/// </summary>
		public bool enabled;

		/// <summary>
		/// If the smtp lookup is enabled or not
		/// </summary>
		public bool smtpEnabled;

		/// <summary>
		/// If the smtpOut lookup is enabled or not
		/// </summary>
		public bool smtpEnabledOut;

		/// <summary>
		/// The name of the lookup class
		/// </summary>
		public string name
		{
			get
			{
				return _name;
			}

			set
			{
				_name = value;
			}
		}

		/// <summary>
		/// The description of this lookup class
		/// </summary>
		public string description
		{
			get
			{
				return _description;
			}

			set
			{
				_description = value;
			}
		}
		
		/// <summary>
		/// The lookup to be used
		/// </summary>
		public string domainLookup
		{
			get
			{
				return _domainLookup;
			}

			set
			{
				_domainLookup = value;
			}
		}
		
		/// <summary>
		/// Allows sorting by 'name'
		/// </summary>
		public int CompareTo(object obj)
		{
			// Sorts by name using the current culture; a null _name, or an argument that is not a
			// SpamIp4rLookupData, throws.
			return this._name.CompareTo(((SpamIp4rLookupData) obj).name);
		}
		
		/// <summary>
		/// The name of the lookup class
		/// </summary>
		protected string _name = "";

		/// <summary>
		/// The description of this lookup class
		/// </summary>
		protected string _description = "";

		/// <summary>
		/// The lookup to be used
		/// </summary>
		protected string _domainLookup = "";

		/// <summary>
		/// The weight to be applied if this lookup adds a weight
		/// </summary>
		public int weight = 10;

	}
}
