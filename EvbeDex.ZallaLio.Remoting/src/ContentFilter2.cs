/*
 * Serializable content filter condition built from strings: the constructor parses the field name
 * and the comparison name into enum values, ignoring case, and stores the search strings array as
 * given.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    // ContentFilter
    [Serializable]

    public class ContentFilter2 {
        // Which field to search
        public ContentFilterFieldType2 field;
        // Type of comparison on the field
        public ContentFilterType2 type;
        // Strings to search for
        public string[] searchArguments;
        public int idGroup;
        public bool wildcard;

        public bool ApplyLogicalNot;

        /// <summary>
        /// Enum.Parse throws ArgumentException when field or type names no member, and
        /// ArgumentNullException on null, so a bad name fails construction. idGroup, wildcard and
        /// ApplyLogicalNot keep their default values.
        /// </summary>
        public ContentFilter2(string[] searchArguments, string field, string type) {
            this.searchArguments = searchArguments;
            this.field = GetField(field);
            this.type = GetContentType(type);
        }

        private ContentFilterFieldType2 GetField(string field) {
            return (ContentFilterFieldType2)Enum.Parse(typeof(ContentFilterFieldType2), field, true);
        }

        private ContentFilterType2 GetContentType(string type) {
            return (ContentFilterType2)Enum.Parse(typeof(ContentFilterType2), type, true);
        }

    }
}
