/*
 * Serializable filter action whose type is parsed from a string, ignoring case, and paired with a
 * free-form argument.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    // ContentFilterAction
    [Serializable]

    public class ContentFilterAction2 {
        // ContentFilterAction Type
        public ContentFilterActionType type;
        // argument
        public String argument = "";

        public ContentFilterAction2(String type, String argument) {
            this.type = GetContentFilterActionType(type);
            this.argument = argument;
        }

        /// <summary>
        /// Throws from Enum.Parse when typeStr names no member; the spam settings classes build
        /// their actions by parsing "None".
        /// </summary>
        public static ContentFilterActionType GetContentFilterActionType(String typeStr) {
            return (ContentFilterActionType)Enum.Parse(typeof(ContentFilterActionType), typeStr, true);
        }


    }
}
