/*
 * Holds a fixed table of LDAP attribute names in a lazily created single instance that is reached
 * only through static members. The private constructor fills the Hashtable once, mapping a lookup
 * key to the name returned to callers. Contain lowercases its argument before checking the keys,
 * while GetAll returns the mapped values, some of them in mixed case such as objectClass.
 */
using System;
using System.Collections;

namespace TcpServerLib.LDAP.ClientApplications.Common
{
    /// <summary>
    /// Manages the list of supported attributes (at the moment static)
    /// </summary>
    internal class SupportedAttributes
    {
        #region Variables



        private static SupportedAttributes _instance;
        private Hashtable _attributes;



        #endregion // Variables

        #region Constructors



        private SupportedAttributes()
        {
            this._attributes = new Hashtable();
            this.Fill();
        }



        #endregion // Constructors

        #region Private Methods



        private void Fill()
        {
            this._attributes.Add("cn", "cn");
            this._attributes.Add("commonName", "commonName");
           
            this._attributes.Add("display-name", "display-name");
            this._attributes.Add("displayname", "displayname");
            this._attributes.Add("sn", "sn");
            this._attributes.Add("surname", "surname");
            this._attributes.Add("givenname", "givenname");

			this._attributes.Add("mail", "mail");
			// Key and value differ in case here, so a lowercase query matches and callers get the
			// mixed-case name.
			this._attributes.Add("othermailbox", "otherMailbox"); 

			this._attributes.Add("objectclass", "objectClass");
			this._attributes.Add("defaultnamingcontext", "defaultNamingContext"); 
        }



        #endregion // Private Methods



        #region Properties



        private static SupportedAttributes Instance
        {
            get
            {
                // Created on the first access by any static member; later calls reuse the same
                // table.
                if(_instance == null)
                {
                    _instance = new SupportedAttributes();
                }
                return _instance;
            }
        }

        private static Hashtable Attributes
        {
            get
            {
                return Instance._attributes;
            }
        }



        #endregion // Properties

        #region Methods



        public static bool Contain(string attribute)
        {
            // A null argument throws from ToLowerInvariant before the lookup.
            return Instance._attributes.Contains(attribute.ToLowerInvariant());
        }

        public static IEnumerator GetEnumerator()
        {
            // Enumerates DictionaryEntry pairs of key and value.
            return Instance._attributes.GetEnumerator();
        }

        public static string[] GetAll()
        {
            ArrayList values = new ArrayList();

            // Hashtable order is unspecified, so the returned array has no fixed order.
            foreach(string key in Attributes.Keys)
            {
                values.Add(Attributes[key]);
            }

            return values.ToArray(typeof(string)) as string[];
        }



        #endregion // Methods
    }
}
