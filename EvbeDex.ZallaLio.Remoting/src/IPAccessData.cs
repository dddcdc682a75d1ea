using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents whether this access rule is to allow or deny access
	/// </summary>
	[Serializable]
	public class IPAccessData
	{
		/// <summary>
		/// The ip address that this rule applies to, or blank if it is global.
		/// </summary>
		protected string _address = "";
		/// <summary>
		/// The <see cref="IPAccessDataType">access rule type</see> of this rule
		/// </summary>
		protected IPAccessDataType _type = IPAccessDataType.BlackList;
		/// <summary>
		/// The description of this access rule
		/// </summary>
		protected string _description = "";
		
		/// <summary>
		/// Constructor with specified variables
		/// </summary>
		/// <param name="Address">The ip address that this rule applies to</param>
		/// <param name="Description">The description of this rule</param>
		/// <param name="Type">The rule type</param>
		public IPAccessData(string Address, string Description, IPAccessDataType Type)
		{
			// No checks are made here, so a null address would make ToString print only the rule
			// suffix.
			_address = Address;
			_description = Description;
			_type = Type;
		}

		/// <summary>
		/// Create a new IPAccessData
		/// </summary>
		public IPAccessData(){}

		/// <summary>
		/// The ip address that this rule applies to, or blank if it is global.
		/// </summary>
		public string address
		{
			get
			{
				return _address;
			}
			set
			{
				_address = value;
			}
		}

		/// <summary>
		/// The <see cref="IPAccessDataType">access rule type</see> of this rule
		/// </summary>
		public IPAccessDataType type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		/// <summary>
		/// The description of this access rule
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
		/// Formats this access rule into a readable string with the ip address and rule type in parenthesis.
		/// </summary>
		/// <returns>The formatted string</returns>
		public override string ToString()
		{
			// Every type other than BlackList is shown as allow, so a new enum value would also
			// read as allow.
			if(type == IPAccessDataType.BlackList)
				return address + " (deny)";
			else
				return address + " (allow)";
		}
	}
}
