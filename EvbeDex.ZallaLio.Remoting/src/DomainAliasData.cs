/*
 * Serializable record of one domain alias, exposing a fixed icon name and an edit link for the
 * aliases page.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;
    using System.Web;

    [Serializable]
    public class DomainAliasData {
        protected string name = "";
        protected string domainName = "";

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public string Img {
            get { return "Aliases.gif"; }
        }

        public string DomainName {
            get { return domainName; }
            set { domainName = value; }
        }

        public string Url {
            // Name is URL-encoded so spaces and reserved characters survive in the query string;
            // for example "a b" becomes "edit=a+b".
            get { return "frmDomainAliases.aspx?edit=" + HttpUtility.UrlEncode(Name); }
        }

        public DomainAliasData() {
        }
        public DomainAliasData(string name, string domainName) {
            this.name = name;
            this.domainName = domainName;
        }
    }
}
