/*
 * Static-only index guard: RequireIndex fails through the Contract.Object checks when the array is
 * null or the index lies outside 0 to Length-1.
 */
namespace TcpServerLib.LDAP.Contract
{
	internal class Array
	{
		private Array()
		{}

		public static void RequireIndex(System.Array array, int index)
		{
			RequireIndex(array,index,"Index out of bounds of the array.");
		}

		public static void RequireIndex(System.Array array, int index, string description)
		{
			Object.RequireNotNull(array,"Array is null. "+description);
			Object.Require(index>=0 && index<array.Length,description);
		}
	}
}
