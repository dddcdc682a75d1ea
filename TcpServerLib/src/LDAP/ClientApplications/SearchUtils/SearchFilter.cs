/*
 * Parses an LDAP search filter starting at an index in a byte container. The identifier byte
 * decides the filter type. And, Or and Not parse nested SearchFilter objects recursively, each
 * bounded by the parent's span. Substrings, Present and EqualityMatch parse SearchString elements
 * instead. The four remaining known types are passed to Debugging.BreakOrThrow. Each filter fills
 * at most one of InnerFilters and SearchStrings.
 */
using System.Collections;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
    internal class SearchFilter : BasicType
    {
        private FilterIdentifier _identifier;
        /// <summary>
        /// Filled only for And, Or and Not.
        /// </summary>
        private SearchFilter[] _innerFilters;
        /// <summary>
        /// Filled only for Substrings, Present and EqualityMatch.
        /// </summary>
        private SearchString[] _searchStrings;

        public SearchFilter(byte[] container, int index)
        {
            // The identifier byte must exist before it is read; the filter's total size is checked
            // later, once the length is known.
            TcpServerLib.LDAP.Contract.Object.Require(index >= 0 && index < container.Length, "Filter starts outside of message.");
            _identifier = new FilterIdentifier(container[index]);
            // Present is the only type for which this returns false. For Present, i starts at the
            // identifier itself, so after the length-octet count is added, i points at the last
            // length octet rather than past it. For example, with index 20 and a one-byte length,
            // i is 21 for Present and 22 for every other type.
            bool accountForContentTypeDefinition = this.ShouldAccountForContentTypeDefinition(_identifier.Type);

            int i;
            if (accountForContentTypeDefinition)
            {
                i = index + 1;
            }
            else
            {
                i = index;
            }

            // Fills AllBytes and DataLength. It must run before the size check and before i is
            // advanced by the length-octet count.
            BuildBasicType(container, index, true);
            TcpServerLib.LDAP.Contract.Object.Require((long)index + AllBytes.Length <= container.Length, "Filter length exceeds message size.");
            i += this.DataLength.Bytes.Length;

            switch (_identifier.Type)
            {
                case FilterType.And:
                case FilterType.Or:
                case FilterType.Not:
                    {
                        ArrayList filters = new ArrayList();
                        // The loop runs until i passes the filter's last byte. Nesting depth
                        // follows the input, since each child is a new SearchFilter parsed the
                        // same way.
                        while (i <= index + AllBytes.Length - 1)
                        {
                            SearchFilter filter = new SearchFilter(container, i);
                            RequireWithinFilter(index, i, filter.AllBytes.Length);
                            i += filter.AllBytes.Length;
                            filters.Add(filter);
                        }
                        _innerFilters = filters.ToArray(typeof (SearchFilter)) as SearchFilter[];
                    }
                    break;
                case FilterType.Substrings:
                    {
                        ArrayList searchStrings = new ArrayList();
                        while (i <= index + AllBytes.Length - 1)
                        {
                            SearchString searchString = new SearchString(container, i, accountForContentTypeDefinition, true);
                            RequireWithinFilter(index, i, searchString.Length);
                            searchStrings.Add(searchString);
                            i += searchString.Length;
                        }
                        _searchStrings = searchStrings.ToArray(typeof (SearchString)) as SearchString[];
                    }
                    break;
                case FilterType.Present:
                    {
                        ArrayList searchStrings = new ArrayList();
                        // The do-while parses at least one SearchString even when no content bytes
                        // remain.
                        do
                        {
                            SearchString searchString = new SearchString(container, i, accountForContentTypeDefinition, false);
                            RequireWithinFilter(index, i, searchString.Length);
                            searchStrings.Add(searchString);
                            i += searchString.Length;
                        } while (i <= index + AllBytes.Length - 1);
                        _searchStrings = searchStrings.ToArray(typeof (SearchString)) as SearchString[];
                    }
                    break;
                case FilterType.EqualityMatch:
                    {
                        ArrayList searchStrings = new ArrayList();
                        while (i <= index + AllBytes.Length - 1)
                        {
                            // EqualityMatch uses the constructor that takes
                            // SearchString.Type.ExactMatch rather than the two flags used by the
                            // Substrings and Present cases.
                            SearchString searchString = new SearchString(container, i, SearchString.Type.ExactMatch);
                            RequireWithinFilter(index, i, searchString.Length);
                            searchStrings.Add(searchString);
                            i += searchString.Length;
                        }
                        _searchStrings = searchStrings.ToArray(typeof (SearchString)) as SearchString[];
                    }
                    break;
                case FilterType.GreaterOrEqual:
                    // These types aren't parsed. If BreakOrThrow returns, both arrays stay null,
                    // just as they do for a type that matches no case.
                    Debugging.BreakOrThrow(new System.NotSupportedException("FilterType.GreaterOrEqual"));
                    break;
                case FilterType.LessOrEqual:
                    Debugging.BreakOrThrow(new System.NotSupportedException("FilterType.LessOrEqual"));
                    break;
                case FilterType.ApproxMatch:
                    Debugging.BreakOrThrow(new System.NotSupportedException("FilterType.ApproxMatch"));
                    break;
                case FilterType.ExtensibleMatch:
                    Debugging.BreakOrThrow(new System.NotSupportedException("FilterType.ExtensibleMatch"));
                    break;
            }
        }

        /// <summary>
        /// Requires each child to have positive length, so the loops always advance, and to end
        /// within this filter. The sum is computed in long so a large length can't wrap around.
        /// </summary>
        private void RequireWithinFilter(int index, int start, int length)
        {
            TcpServerLib.LDAP.Contract.Object.Require(length > 0 && (long)start + length <= (long)index + AllBytes.Length,
                "Filter element length exceeds filter size.");
        }

        private bool ShouldAccountForContentTypeDefinition(FilterType type)
        {
            switch (type)
            {
                case FilterType.And:
                case FilterType.Or:
                case FilterType.Not:
                case FilterType.Substrings:
                    return true;
                case FilterType.EqualityMatch:
                case FilterType.GreaterOrEqual:
                case FilterType.LessOrEqual:
                case FilterType.ApproxMatch:
                case FilterType.ExtensibleMatch:
                    return true;
                case FilterType.Present:
                    return false;
                default:
                    return true;
            }
        }

        public FilterType Type { get { return _identifier.Type; } }


        public FilterIdentifier Identifier { get { return _identifier; } }

        public SearchFilter[] InnerFilters { get { return _innerFilters; } }

        public SearchString[] SearchStrings { get { return _searchStrings; } }
    }
}
