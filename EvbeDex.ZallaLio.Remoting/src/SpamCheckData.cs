using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Contains a spam rule within SmarterMail, that can be assigned a weight, name, and description.
	/// </summary>
	[Serializable]
	public class SpamCheckData : IComparable
	{
		/// <summary>
		/// The name of the rule.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		
		/// <summary>
		/// A description of the rule.
		/// </summary>
		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}
		
		/// <summary>
		/// The weight to apply of the rule.
		/// </summary>
		public int Weight
		{
			get
			{
				return weight;
			}
			set
			{
				weight = value;
			}
		}
		
		/// <summary>
		/// Protected name of the rule.
		/// </summary>
		protected string name = "";
		
		/// <summary>
		/// Protected description of the rule.
		/// </summary>
		protected string description = "";
		
		/// <summary>
		/// Protected weight for the rule.
		/// </summary>
		protected int weight = 0;

		/// <summary>
		/// Create a new SpamCheckData.
		/// </summary>
		public SpamCheckData() {}

		/// <summary>
		/// Constructor with known variables.
		/// </summary>
		/// <param name="name">The rule name.</param>
		/// <param name="weight">The rule weight.</param>
		public SpamCheckData(string name, int weight)
		{
			this.name = name;
			this.description = "";
			this.weight = weight;
		}


		/// <summary>
		/// Constructor with known variables.
		/// </summary>
		/// <param name="name">The rule name.</param>
		/// <param name="description">The rule description.</param>
		/// <param name="weight">The rule weight.</param>
		public SpamCheckData(string name, string description, int weight)
		{
			this.name = name;
			this.description = description;
			this.weight = weight;
		}

		/// <summary>
		/// Converts this object into a string containing the rule name and weight.
		/// </summary>
		/// <returns>A string containing the rule name and weight.</returns>
		public override string ToString()
		{
			// Sorting uses this text, so rules with the same name are ordered by weight as text,
			// not as a number.
			return string.Format("{0} [Weight={1}]", Name, Weight);
		}
		/// <summary>
		/// Sorts by an alphabetical string.
		/// </summary>
		/// <param name="obj">Object to compare against</param>
		/// <returns>An int with the alphabetical comparison.</returns>
		public int CompareTo(object obj)
		{
			// Because the comparison is on ToString text, a weight of "10" sorts before "9"; a
			// null obj throws.
			return this.ToString().CompareTo(obj.ToString());
		}
	}
}
