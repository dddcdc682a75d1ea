/*
 * Serializable summary of one domain with its counters, whose identity is its name alone. Equals,
 * ==, GetHashCode and CompareTo all look only at name. Two instances with the same name but
 * different paths, flags or counts are equal and hash alike, so they count as the same key in a
 * dictionary.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    [Serializable]
    public class DomainData : IComparable {
        protected string _name = "";
        /// <summary>
        /// Stays "Default" when the one-argument constructor is used.
        /// </summary>
        protected string _path = "Default";
        protected bool _isEnabled = true;

        public int UserCount = 0;
        public int AliasCount = 0;
        public int ListCount = 0;
        public long Size = 0;

        public string name {
            get { return _name; }
            set { _name = value; }
        }

        public string path {
            get { return _path; }
            set { _path = value; }
        }

        public bool IsEnabled {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }

        public DomainData(string name) {
            _name = name;
        }

        public DomainData(string name, string path) {
            _name = name;
            _path = path;
        }

        public override bool Equals(object obj) {
            // Any object that is not a DomainData, and null, returns false.
            DomainData testObj = obj as DomainData;
            // This calls the overloaded ==, whose reference check returns true when testObj is
            // null, so null input ends in false.
            if (testObj == (DomainData)null) {
                return false;
            }
            if (testObj.name == name) {
                return true;
            }
            return false;
        }

        public override int GetHashCode() {
            // Throws NullReferenceException once name has been set to null.
            return name.GetHashCode();
        }

        public int CompareTo(object b) {
            // A b that is not a DomainData throws InvalidCastException, and a null b throws
            // NullReferenceException. The comparison is culture-sensitive.
            return string.Compare(name, ((DomainData)b).name);
        }

        /// <summary>
        /// A null on one side with a non-null other side returns false.
        /// </summary>
        public static bool operator ==(DomainData lhs, DomainData rhs) {
            if (System.Object.ReferenceEquals(rhs, lhs)) {
                return true;
            }
            if ((System.Object)rhs == null || (System.Object)lhs == null) {
                return false;
            }
            if (lhs.name == rhs.name) {
                return true;
            }
            return false;
        }

        public static bool operator !=(DomainData lhs, DomainData rhs) {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Sentinel instance compared by name, so any domain named "**Empty**" is equal to it.
        /// </summary>
        public static DomainData Empty = new DomainData("**Empty**");
    }
}
