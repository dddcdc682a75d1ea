/*
 * Static helpers that copy array slices into object arrays, concatenate arrays and splice one
 * array into another; Insert builds its result from two Extract slices around the inserted array.
 */
using System.Collections;

namespace TcpServerLib.LDAP.Utilities
{
	internal class Arrays
	{
		private Arrays()
		{
		}

		public static object[] Extract(int indexFirst, int indexLast, System.Array array)
		{
			// Bounds are inclusive, so (2, 4) copies three elements.
			return Extract(array, indexFirst, indexLast - indexFirst + 1);
		}

		public static object[] Extract(System.Array array, int index, int length)
		{
			Contract.Object.RequireNotNull(array, "Array is null.");
			Contract.Array.RequireIndex(array, index);
			Contract.Object.Require(length >= 0, "Length cannot be negative.");
			// The last copied index, index + length - 1, must still fall inside the array.
			Contract.Object.Require(index + length - 1 < array.Length, "Array length is invalid.");

			object[] ret = new object[length];
			System.Array.Copy(array, index, ret, 0, length);
			return ret;
		}

		public static object[] Join(params System.Array[] arrays)
		{
			ArrayList al = new ArrayList();
			foreach (System.Array array in arrays)
				if (array != null)
					al.AddRange(array);
			return al.ToArray(typeof(object)) as object[];
		}

		public static object[] Insert(System.Array container, int index, System.Array array)
		{
			if (array == null)
			{
				// Returns the container itself rather than a copy, cast with "as", so the result
				// is null when the container is not an object[].
				return (container as object[]);
			}
			ArrayList l = new ArrayList();
			l.AddRange(Extract(container, 0, index));
			l.AddRange(array);
			l.AddRange(Extract(container, index, container.Length - index));
			return l.ToArray(typeof(object)) as object[];
		}
	}
}
