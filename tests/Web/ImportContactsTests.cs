using System;
using System.Reflection;
using EvbeDex.Standards.Contacts;
using EvbeDex.ZallaLio.Remoting;
using Xunit;

namespace Tests.Web
{
	public class ImportContactsTests
	{
		/// <summary>
		/// Importing vCards: a card whose address matches a contact already in the address book (case and
		/// spaces aside) is a conflict for the user to settle; a card sharing only blank fields is not.
		/// </summary>
		[Fact]
		public void AnImportedCardLikeAStoredContactIsAConflict()
		{
			Assembly web = Assembly.Load("QualeLio");
			Type bookType = web.GetType("QualeLio.HelperClasses.Contacts.AddressBook");
			object book = Activator.CreateInstance(bookType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { "ann@example.com", true }, null);
			ContactData stored = new ContactData();
			stored.DisplayAs = "Bob Stone";
			stored.email = "bob@example.com";
			bookType.GetMethod("AddContact", new Type[] { typeof(ContactData) }).Invoke(book, new object[] { stored });

			ContactData same = ContactData.FromVCard(VCard.Parse("BEGIN:VCARD\r\nVERSION:2.1\r\nFN:Robert\r\nEMAIL;INTERNET: BOB@Example.com\r\nEND:VCARD\r\n"));
			ContactData other = ContactData.FromVCard(VCard.Parse("BEGIN:VCARD\r\nVERSION:2.1\r\nFN:Carol\r\nEND:VCARD\r\n"));

			object[] args = { book, new ContactData[] { same, other }, null };
			web.GetType("QualeLio.HelperClasses.Contacts.ImportContactFilter").GetMethod("RecalculateConflicts").Invoke(null, args);

			Array conflicts = (Array)args[2];
			Assert.Equal(1, conflicts.Length);
			Type conflictType = conflicts.GetType().GetElementType();
			Assert.Same(same, conflictType.GetField("NewContact").GetValue(conflicts.GetValue(0)));
			Assert.Same(stored, ((ContactData[])conflictType.GetField("ConflictingContacts").GetValue(conflicts.GetValue(0)))[0]);
		}
	}
}
