namespace QualeLio.HelperClasses.Contacts
{
    using EvbeDex.ZallaLio.Remoting;

    /// <summary>
    /// A contact being imported and the contacts of the address book that look like it
    /// </summary>
    internal class ImportContactConflict
    {
        public ContactData NewContact;
        public ContactData[] ConflictingContacts;
    }
}
