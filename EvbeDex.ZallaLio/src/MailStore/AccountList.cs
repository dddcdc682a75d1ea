using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// List of all accounts
    /// </summary>
    public class AccountList
    {
        #region Local Variables
        // list of all accounts
        private object accountListFileLockObj = new object();

        /// <summary>
        /// Each account type has its own lock, list and hashtable; the hashtable is keyed by
        /// AccountItem.GetHashKey and the list keeps insertion order.
        /// </summary>
        private object aliasLockObj = new object();
        private ArrayList aliasList = new ArrayList();
        private Hashtable aliasHT = new Hashtable();

        private object listLockObj = new object();
        private ArrayList listList = new ArrayList();
        private Hashtable listHT = new Hashtable();

        private object userLockObj = new object();
        private ArrayList userList = new ArrayList();
        private Hashtable userHT = new Hashtable();
        /// <summary>
        /// Holds the lowercased user names as added and is not cleaned up by RemoveUser.
        /// </summary>
        public List<string> UserAccountList = new List<string>();

        #endregion

        #region Properties
        /// <summary>
        /// Copy of the user list
        /// </summary>
        public ArrayList UserList { get { return (ArrayList)this.userList.Clone(); } }
        /// <summary>
        /// Copy of the alias list
        /// </summary>
        public ArrayList AliasList { get { return (ArrayList)this.aliasList.Clone(); } }
        /// <summary>
        /// Copy of the list list
        /// </summary>
        public ArrayList ListList { get { return (ArrayList)this.listList.Clone();} }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Returns a string representation of the account list 
        /// </summary>
        /// <returns>The string representation</returns>
        public override string ToString()
        {
            StringBuilder retStr = new StringBuilder();
            foreach (AccountItem item in UserList)
            {
                retStr.AppendFormat("{0}\r\n", item.ToString());
            }
            foreach (AccountItem item in AliasList)
            {
                retStr.AppendFormat("{0}\r\n", item.ToString());
            }
            foreach (AccountItem item in ListList)
            {
                retStr.AppendFormat("{0}\r\n", item.ToString());
            }
            return retStr.ToString();
        }
        #endregion

        #region Management Methods
        /// <summary>
        /// Adds a user to the account list
        /// </summary>
        /// <param name="name">The name of the user</param>
        public void AddUser(string name)
        {
            this.AddAccount(name, AccountType.User);
        }

        /// <summary>
        /// Adds an alias to the account list
        /// </summary>
        /// <param name="name">The name of the alias</param>
        public void AddAlias(string name)
        {
            this.AddAccount(name, AccountType.Alias);
        }

        /// <summary>
        /// Adds a list to the account list
        /// </summary>
        /// <param name="name">The name of the list</param>
        public void AddList(string name)
        {
            this.AddAccount(name, AccountType.List);
        }

        /// <summary>
        /// Adds an account to the account list
        /// </summary>
        /// <param name="name">The name of the account</param>
        /// <param name="type">The type of account the name is for</param>
        public void AddAccount(string name, AccountType type)
        {
            this.AddAccount(new AccountItem(name, type));
        }

        /// <summary>
        /// Adds an account to the account list
        /// </summary>
        public void AddAccount(AccountItem accountItem)
        {
            string name = accountItem.GetHashKey();
            AccountType accountType = accountItem.type;
            switch (accountType)
            {
                case AccountType.User:
                    lock (this.userLockObj)
                    {
                        // A name is added only if no user, alias or list already has it, so one
                        // address has one type. Only the lock for the type being added is held
                        // while the other tables are checked.
                        if (!this.userHT.Contains(name) && !this.listHT.Contains(name) && !this.aliasHT.Contains(name))
                        {
                            this.UserAccountList.Add(accountItem.name.ToLowerInvariant());
                            this.userHT.Add(name, accountItem);
                            this.userList.Add(accountItem);
                        }
                    }
                    break;
                case AccountType.Alias:
                    lock (this.aliasLockObj)
                    {
                        if (!this.userHT.Contains(name) && !this.listHT.Contains(name) && !this.aliasHT.Contains(name))
                        {
                            this.aliasHT.Add(name, accountItem);
                            this.aliasList.Add(accountItem);
                        }
                    }
                    break;
                case AccountType.List:
                    lock (this.listLockObj)
                    {
                        if (!this.userHT.Contains(name) && !this.listHT.Contains(name) && !this.aliasHT.Contains(name))
                        {
                            this.listHT.Add(name, accountItem);
                            this.listList.Add(accountItem);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes a user from the account list
        /// </summary>
        /// <param name="name">The name of the account</param>
        public void RemoveUser(string name)
        {
            this.RemoveAccount(name, AccountType.User);
        }

        /// <summary>
        /// Removes an alias from the account list
        /// </summary>
        /// <param name="name">The name of the account</param>
        public void RemoveAlias(string name)
        {
            this.RemoveAccount(name, AccountType.Alias);
        }

        /// <summary>
        /// Removes a list from the account list
        /// </summary>
        /// <param name="name">The name of the account</param>
        public void RemoveList(string name)
        {
            this.RemoveAccount(name, AccountType.List);
        }

        /// <summary>
        /// Removes an account of the specificed type
        /// </summary>
        /// <param name="name">The name of the account</param>
        /// <param name="accountType">The account type</param>
        public void RemoveAccount(string name, AccountType accountType)
        {
            string hashKey = AccountItem.GetHashKey(name);
            switch (accountType)
            {
                case AccountType.User:
                    lock (this.userLockObj)
                    {
                        this.userHT.Remove(hashKey);
                        // Loops backwards so that RemoveAt does not skip the entry that follows a
                        // removed one.
                        for (int i = this.userList.Count - 1; i >= 0; i--)
                        {
                            AccountItem item = (AccountItem)this.userList[i];
                            if (item.GetHashKey() == hashKey)
                            {
                                this.userList.RemoveAt(i);
                            }
                        }
                    }
                    break;
                case AccountType.Alias:
                    lock (this.aliasLockObj)
                    {
                        this.aliasHT.Remove(hashKey);
                        for (int i = this.aliasList.Count - 1; i >= 0; i--)
                        {
                            AccountItem item = (AccountItem)this.aliasList[i];
                            if (item.GetHashKey() == hashKey)
                                this.aliasList.RemoveAt(i);
                        }
                    }
                    break;
                case AccountType.List:
                    lock (this.listLockObj)
                    {
                        this.listHT.Remove(hashKey);
                        for (int i = this.listList.Count - 1; i >= 0; i--)
                        {
                            AccountItem item = (AccountItem)this.listList[i];
                            if (item.GetHashKey() == hashKey)
                                this.listList.RemoveAt(i);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Searches the users for an account
        /// </summary>
        /// <param name="searchStr">The search string, can contain asterisk as wildcard</param>
        /// <returns>The users that match the search string</returns>
        public string[] SearchUsers(string searchStr)
        {
            return this.SearchAccountList(searchStr, this.UserList);
        }

        /// <summary>
        /// Searches the aliases for an account
        /// </summary>
        /// <param name="searchStr">The search string, can contain asterisk as wildcard</param>
        /// <returns>The aliases that match the search string</returns>
        public string[] SearchAliases(string searchStr)
        {
            return this.SearchAccountList(searchStr, this.AliasList);
        }

        /// <summary>
        /// Searches the lists for an account
        /// </summary>
        /// <param name="searchStr">The search string, can contain asterisk as wildcard</param>
        /// <returns>The lists that match the search string</returns>
        public string[] SearchLists(string searchStr)
        {
            return this.SearchAccountList(searchStr, this.ListList);
        }

        private string[] SearchAccountList(string searchStr, ArrayList accountListToSearch)
        {
            ArrayList matchedAccounts = new ArrayList();
            // Case-insensitive substring match; "*" on its own matches every entry, but a "*"
            // inside a longer pattern is only matched literally.
            string search = searchStr.Trim().ToLowerInvariant();
            foreach (AccountItem item in accountListToSearch)
            {
                string name = item.name.Trim().ToLowerInvariant();
                if (name.IndexOf(search) != -1 || search == "*")
                {
                    // Returns each name as it was stored, not in the lowercased form used for
                    // matching.
                    matchedAccounts.Add(item.name);
                }
            }
            return (string[])matchedAccounts.ToArray(typeof(string));
        }

        /// <summary>
        /// Checks to see if an account exists
        /// </summary>
        /// <param name="name">The name of the account</param>
        /// <returns>True if it exists, otherwise false</returns>
        public bool Exists(string name)
        {
            // Checks users, then aliases, then lists, holding each lock in turn.
            string search = AccountItem.GetHashKey(name);
            lock (this.userLockObj)
            {
                if (this.userHT.Contains(search)) return true;
            }
            lock (this.aliasLockObj)
            {
                if (this.aliasHT.Contains(search)) return true;
            }
            lock (this.listLockObj)
            {
                if (this.listHT.Contains(search)) return true;
            }
            return false;
        }
        #endregion

        #region Serialization Methods
        /// <summary>
        /// Loads an AccountList from the specified xml file
        /// </summary>
        /// <param name="accountListXmlPath">Path to xml file to load from</param>
        public void Load(string accountListXmlPath)
        {
            XmlTextReader xmlReader = null;
            try
            {
                xmlReader = new XmlTextReader(accountListXmlPath);
                // A null resolver stops external DTDs and entities from being fetched while the
                // file is read.
                xmlReader.XmlResolver = null;
                while (xmlReader.Read())
                {
                    if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToLowerInvariant() == "address")
                    {
                        string name = xmlReader.GetAttribute("name");
                        string accountType = xmlReader.GetAttribute("type");
                        // Falls back to the d2p1-prefixed attribute names when the plain
                        // attributes are missing.
                        if (name == null || accountType == null)
                        {
                            name = xmlReader.GetAttribute("d2p1:name");
                            accountType = xmlReader.GetAttribute("d2p1:type");                        
                        }
                        if (name != null && accountType != null)
                        {
                            switch (accountType.Trim().ToLowerInvariant())
                            {
                                case "user":
                                    this.AddUser(name);
                                    break;

                                // "mailbox" and "user" both load as users.
                                case "mailbox":
                                    this.AddUser(name); 
                                    break;

                                case "alias":
                                    this.AddAlias(name);
                                    break;
                                case "list":
                                    this.AddList(name);
                                    break;
                            }
                        }
                    }
                }
            }
            catch { }
            finally
            {
                if (xmlReader != null)
                    xmlReader.Close();
            }
        }

        /// <summary>
        /// Saves an AccountList to a specified xml file
        /// </summary>
        /// <param name="accountListXmlPath">Path to xml file to save account list to</param>
        public void Save(string accountListXmlPath)
        {
            ArrayList users = null;
            ArrayList aliases = null;
            ArrayList lists = null;
            XmlTextWriter xmlWriter;

            // create a lock so that no one can add to the lists while we are saving the data
            lock (this.userLockObj)
            {
                users = (ArrayList)this.userList.Clone();
            }
            lock (this.aliasLockObj)
            {
                aliases = (ArrayList)this.aliasList.Clone();
            }
            lock (this.listLockObj)
            {
                lists = (ArrayList)this.listList.Clone();
            }
            lock (this.accountListFileLockObj)
            {
                // Overwrites the file; the file lock keeps two saves from writing to it at the
                // same time.
                xmlWriter = new XmlTextWriter(accountListXmlPath, Encoding.UTF8);
                xmlWriter.Formatting = Formatting.Indented;
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteStartElement("AddressList");

                this.WriteAddressList(xmlWriter, users);
                this.WriteAddressList(xmlWriter, aliases);
                this.WriteAddressList(xmlWriter, lists);

                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
                xmlWriter.Flush();
                xmlWriter.Close();
                xmlWriter = null;
            }
        }

        private void WriteAddressList(XmlTextWriter writer, ArrayList addressList)
        {
            foreach (AccountItem item in addressList)
            {
                writer.WriteStartElement("Address");
                // Writes the AccountType name, e.g. "User", which Load matches case-insensitively.
                writer.WriteAttributeString("type", item.type.ToString());
                writer.WriteAttributeString("name", item.name);
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
