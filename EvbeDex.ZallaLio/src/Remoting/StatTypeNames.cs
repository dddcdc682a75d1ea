using System;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Converts a statistic type between the contract's enums and the store's by name (their numbers
    /// differ): the first of the value's names that the other enum holds. A value none of whose names
    /// the other enum holds becomes its zero value (the store's Nothing, which reads as zero).
    /// </summary>
    internal static class StatTypeNames
    {
        public static T Convert<T>(Enum value) where T : struct
        {
            Type src = value.GetType();
            long number = System.Convert.ToInt64(value);
            foreach (string name in Enum.GetNames(src))
            {
                if (System.Convert.ToInt64(Enum.Parse(src, name)) == number && Enum.IsDefined(typeof(T), name))
                    return (T)Enum.Parse(typeof(T), name);
            }
            return default(T);
        }
    }
}
