using System.Collections;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.ClientApplications.Common;
using TcpServerLib.LDAP.ClientApplications.SearchUtils;
using TcpServerLib.LDAP.Utilities;
using TcpServerLib.LDAP.ZallaLio;

namespace TcpServerLib.LDAP.ClientApplications
{
	/// <summary>
	/// Searches the address book of the bound user's domain (RFC 4511, 4.5): one SearchResultEntry
	/// per matching entry with the attributes asked for, then SearchResultDone. A base search of the
	/// empty DN gives the root entry.
	/// </summary>
	internal class SearchRequest : LdapProcess
	{
		private string _emailAddress;

		public SearchRequest(string emailAddress)
		{
			_emailAddress = emailAddress;
		}

		public override ServerMessage Process(ClientMessage message)
		{
			byte[] content = message.Content;
			int index = message.LdapDataIndex;
			Utf8String baseObject = new Utf8String(content, index, true);
			index += baseObject.AllBytes.Length;
			Integer scope = new Integer(content, index, true);
			index += scope.AllBytes.Length;
			Integer derefAliases = new Integer(content, index, true);
			index += derefAliases.AllBytes.Length;
			Integer sizeLimit = new Integer(content, index, true);
			index += sizeLimit.AllBytes.Length;
			Integer timeLimit = new Integer(content, index, true);
			index += timeLimit.AllBytes.Length;
			Bool typesOnly = new Bool(content, index, true);
			index += typesOnly.AllBytes.Length;
			SearchFilter filter = new SearchFilter(content, index);
			index += filter.AllBytes.Length;
			AttributeList attributes = new AttributeList(content, index, true);

			ArrayList wanted = new ArrayList();
			foreach (Utf8String attribute in attributes)
				if (attribute.Value != "*")
					wanted.Add(attribute.Value);
			if (wanted.Count == 0)
				wanted.AddRange(SupportedAttributes.GetAll());

			DirectoryEntry[] entries;
			if (baseObject.Value.Length == 0 && scope.Value == 0)
			{
				DirectoryEntry root = new DirectoryEntry("");
				root.Set("objectclass", "top");
				int at = _emailAddress.IndexOf('@');
				root.Set("defaultnamingcontext", "dc=" + _emailAddress.Substring(at + 1));
				entries = new DirectoryEntry[] { root };
			}
			else
				entries = DataProvider.GetEntries(_emailAddress);

			ApplicationIdentifier entryID = new ApplicationIdentifier(Class.Application, Encoding.Constructed, LdapApplication.SearchResultEntry);
			byte[] data = null;
			int count = 0;
			ResultCode result = ResultCode.Success;
			foreach (DirectoryEntry entry in entries)
			{
				if (!Matches(filter, entry))
					continue;
				if (sizeLimit.Value > 0 && count >= sizeLimit.Value)
				{
					result = ResultCode.SizeLimitExceeded;
					break;
				}
				LdapAttributeCollection found = new LdapAttributeCollection();
				foreach (string name in wanted)
				{
					string value = entry.Get(name);
					if (value != null)
						found.Add(typesOnly.Value ? new LdapAttribute(name) : new LdapAttribute(name, value));
				}
				byte[] attributeBytes = found.GetBytes();
				if (attributeBytes.Length == 0)
					attributeBytes = new byte[] { 0x30, 0x00 };
				data = Bytes.Join(data, ResponseHelper.BuildMessage(message, entryID,
					Bytes.Join(new Utf8String(entry.DN).AllBytes, attributeBytes)));
				count++;
			}

			ApplicationIdentifier doneID = new ApplicationIdentifier(Class.Application, Encoding.Constructed, LdapApplication.SearchResultDone);
			data = Bytes.Join(data, ResponseHelper.BuildBasicResponse(message, doneID, result));
			return ResponseHelper.BuildServerMessage(message, LdapApplication.SearchResultDone, data);
		}

		private static bool Matches(SearchFilter filter, DirectoryEntry entry)
		{
			switch (filter.Type)
			{
				case FilterType.And:
					foreach (SearchFilter inner in filter.InnerFilters)
						if (!Matches(inner, entry))
							return false;
					return true;
				case FilterType.Or:
					foreach (SearchFilter inner in filter.InnerFilters)
						if (Matches(inner, entry))
							return true;
					return false;
				case FilterType.Not:
					return !Matches(filter.InnerFilters[0], entry);
				case FilterType.Present:
					return entry.Get(filter.SearchStrings[0].Value) != null;
				case FilterType.EqualityMatch:
				{
					string value = entry.Get(filter.SearchStrings[0].Value);
					return value != null && string.Compare(value, filter.SearchStrings[1].Value, true) == 0;
				}
				case FilterType.Substrings:
				{
					string value = entry.Get(filter.SearchStrings[0].Value);
					if (value == null)
						return false;
					value = value.ToLowerInvariant();
					int position = 0;
					foreach (SearchString part in filter.SearchStrings[1].Parts)
					{
						string text = part.Value.ToLowerInvariant();
						if (part.Kind == SearchString.Type.Initial)
						{
							if (!value.StartsWith(text))
								return false;
							position = text.Length;
						}
						else if (part.Kind == SearchString.Type.Final)
						{
							if (!value.EndsWith(text) || value.Length - text.Length < position)
								return false;
						}
						else
						{
							int found = value.IndexOf(text, position);
							if (found == -1)
								return false;
							position = found + text.Length;
						}
					}
					return true;
				}
				default:
					return false;
			}
		}
	}
}
