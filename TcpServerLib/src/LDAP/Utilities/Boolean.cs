/*
 * Maps a string to an And, Or or Not operator, and folds a list of booleans from left to right
 * with one operator.
 */
using System;

namespace TcpServerLib.LDAP.Utilities
{
    class Boolean
    {
        private Boolean()
        { }

        public enum Operator
        {
            And, Or, Not
        }

        public static Operator ToBooleanOperator(string operatorValue, Operator defaultValue)
        {
            // Enum.IsDefined is case-sensitive, so only the exact names "And", "Or" and "Not"
            // pass; "and" returns defaultValue even though Parse ignores case.
            if (Enum.IsDefined(typeof(Operator), operatorValue))
            {
                return (Operator) Enum.Parse(typeof(Operator), operatorValue, true);
            }
            return defaultValue;
        }

        /// <summary>
        /// The first value is taken as it is, and an empty list returns false. Not keeps the first
        /// value and requires every later one to be false: (true, false, false) gives true, while
        /// (true, true) gives false.
        /// </summary>
        public static bool Evaluate(Operator operation, params bool[] values)
        {
            bool returnValue = false;
            bool previous = false;
            foreach (bool value in values)
            {
                if (!previous)
                {
                    previous = true;
                    returnValue = value;
                    continue;
                }
                switch (operation)
                {
                    case Operator.And:
                        returnValue = returnValue && value;
                        break;
                    case Operator.Or:
                        returnValue = returnValue || value;
                        break;
                    case Operator.Not:
                        returnValue = returnValue && (!value);
                        break;
                }
            }
            return returnValue;
        }
    }
}
