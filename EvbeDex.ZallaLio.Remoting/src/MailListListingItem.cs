/*
 * Serializable row describing one mailing list in listings; the constructor sets name,
 * description, moderator and the disabled flag together.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    [Serializable]
    public class MailListListingItem {
        public string name = "";
        public string description = "";
        public string moderator = "";
        public bool disabled = false;

        public MailListListingItem(string name, string description, string moderator, bool disabled) {
            this.name = name;
            this.description = description;
            this.moderator = moderator;
            this.disabled = disabled;
        }
    }
}
