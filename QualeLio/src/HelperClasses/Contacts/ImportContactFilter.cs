namespace QualeLio.HelperClasses.Contacts
{
    using System.Collections;
    using EvbeDex.ZallaLio.Remoting;

    /// <summary>
    /// Helper class to perform operations on contacts during an import
    /// </summary>
    internal class ImportContactFilter
    {
        /// <summary>
        /// Saves the new contacts while detecting duplicates
        /// </summary>
        /// <param name="addressBook">Address book to store contacts in</param>
        /// <param name="newContacts">New contacts to import</param>
        /// <param name="conflicts">Sets the conflicts after processing</param>
        public static void ImportContacts(AddressBook addressBook, ContactData[] newContacts, out ImportContactConflict[] conflicts)
        {
            ArrayList conflictList = new ArrayList();
            ArrayList importedList = new ArrayList();

            foreach (ContactData contact in newContacts)
            {
                // See if conflicts exist
                ContactData[] similarContacts = addressBook.GetSimilarContacts(contact);
                if (similarContacts.Length > 0)
                {
                    ImportContactConflict conflict = new ImportContactConflict();
                    conflict.NewContact = contact;
                    conflict.ConflictingContacts = similarContacts;
                    conflictList.Add(conflict);
                }
                else
                {
                    // No conflicts, add the contact
                    if (SessionData.CurrentGroup != null)
                        SessionData.CurrentGroup.AddContact(contact);
                    addressBook.AddContact(contact);
                    importedList.Add(contact);
                }
            }

            // Save if anything was imported
            if (importedList.Count > 0)
                addressBook.Save();

            // Set the conflicts array
            conflicts = conflictList.ToArray(typeof(ImportContactConflict)) as ImportContactConflict[];
        }

        /// <summary>
        /// Recalculates all conflicts that exist in a set of contacts that were not imported yet
        /// </summary>
        /// <param name="addressBook">Address book to reference</param>
        /// <param name="newContacts">New contacts to compare</param>
        /// <param name="conflicts">Conflicts that were found</param>
        public static void RecalculateConflicts(AddressBook addressBook, ContactData[] newContacts, out ImportContactConflict[] conflicts)
        {
            ArrayList conflictList = new ArrayList();

            foreach (ContactData contact in newContacts)
            {
                // See if conflicts exist
                ContactData[] similarContacts = addressBook.GetSimilarContacts(contact);
                if (similarContacts.Length > 0)
                {
                    ImportContactConflict conflict = new ImportContactConflict();
                    conflict.NewContact = contact;
                    conflict.ConflictingContacts = similarContacts;
                    conflictList.Add(conflict);
                }
            }

            // Set the conflicts array
            conflicts = conflictList.ToArray(typeof(ImportContactConflict)) as ImportContactConflict[];
        }
    }
}
