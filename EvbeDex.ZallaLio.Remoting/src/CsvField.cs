/*
 * Carries one uploaded CSV column's name, value, mapped target field and ID, each defaulting to an
 * empty string.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class CsvField
	{
		public string uploadedField = string.Empty;

		public string value = string.Empty;

		public string mappedField = string.Empty;

		public string guid = string.Empty;
	}
}
