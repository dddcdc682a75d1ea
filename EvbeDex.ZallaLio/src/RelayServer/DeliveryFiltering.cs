/*
 * Decides whether a spool message, as seen by one local recipient, matches content filters.
 * CheckGroup combines a group's filters by calling CheckFilter for each one. CheckFilter picks the
 * header to read, then switches on the filter's field type and hands off to helpers for header
 * text, recipient lists, priority and address stripping. Attachment criteria go through the nested
 * AttachmentAnalyzer, which is set up first and then walks the MIME tree once. Domain, user and
 * alias lookups all go through one lazily fetched Mailman.
 */
using System;
using System.Collections.Generic;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.RelayServer
{
/// <summary>
/// All members are static; the only shared state is the cached Mailman.
/// </summary>
public class DeliveryFiltering
{
private static Mailman mailman;
/// <summary>
/// Fetched through Mailman.Get() on first access and reused by every later call.
/// </summary>
private static Mailman Mailman
{
get
{
if (mailman == null)
{
mailman = Mailman.Get();
}
return mailman;
}
}
/// <summary>
/// In All (or And) mode the first failing filter returns false and an empty group returns true; in any other
/// mode the first passing filter returns true and an empty group returns false.
/// </summary>
public static bool CheckGroup(ContentFilterGroup group, SpoolMessage spoolMessage, LocalRecipient recipient)
{
bool all = group.matchType == ContentFilterGroupMatchType.All || group.matchType == ContentFilterGroupMatchType.And;
foreach (ContentFilter2 filter in group.filters)
{
if (CheckFilter(filter, spoolMessage, recipient))
{
if (!all)
{
return true;
}
}
else if (all)
{
return false;
}
}
return all;
}
public static bool CheckFilter(ContentFilter2 filter, SpoolMessage spoolMessage, LocalRecipient recipient)
{
RFC2822Header header = spoolMessage.Message.Header;

// A recipient-specific header, when present, replaces the message header for every header-based
// check below, but the Whitelisted and body checks still read the message itself.
if (recipient.customHeader != null)
{
header = recipient.customHeader;
}
// Holds the spam verdict as a lowercased pseudo header line so header-text searches can match it;
// it stays empty when the message has no spam value.
string spamLine = "";
if (spoolMessage.SpamHeaderValue.Trim().Length > 0)
{
spamLine = "x-smartermail-spam: " + spoolMessage.SpamHeaderValue.Trim().ToLowerInvariant();
}
switch (filter.field)
{
case ContentFilterFieldType2.AttExtension:
case ContentFilterFieldType2.HasAttachmentExtension:
// The analyzer is given the wanted extensions and the wildcard mode before Check walks the MIME
// parts.
AttachmentAnalyzer attachmentAnalyzer = new AttachmentAnalyzer(spoolMessage);
attachmentAnalyzer.HasExtension(filter.searchArguments);
attachmentAnalyzer.DoWildCardSearch = filter.wildCard;
if (!filter.ApplyLogicalNot)
{
return attachmentAnalyzer.Check();
}
return !attachmentAnalyzer.Check();
case ContentFilterFieldType2.AttFilename:
case ContentFilterFieldType2.HasAttachmentFilename:
attachmentAnalyzer = new AttachmentAnalyzer(spoolMessage);
attachmentAnalyzer.HasFilename(filter.searchArguments);
attachmentAnalyzer.DoWildCardSearch = filter.wildCard;
if (!filter.ApplyLogicalNot)
{
return attachmentAnalyzer.Check();
}
return !attachmentAnalyzer.Check();
case ContentFilterFieldType2.AttHas:
case ContentFilterFieldType2.HasAttachment:
attachmentAnalyzer = new AttachmentAnalyzer(spoolMessage);
attachmentAnalyzer.HasAttachment();
return attachmentAnalyzer.Check();
case ContentFilterFieldType2.AttSize:
case ContentFilterFieldType2.HasAttachmentSize:
int size;
try
{
// The first argument is the size limit; a missing or non-numeric argument breaks out of the switch
// and falls through to the final false. Example: "abc" makes Convert.ToInt32 throw, so the filter
// is false.
if (filter.searchArguments.Length > 0)
{
size = Convert.ToInt32(filter.searchArguments[0]);
}
else
{
break;
}
}
catch
{
break;
}
attachmentAnalyzer = new AttachmentAnalyzer(spoolMessage);
attachmentAnalyzer.HasAttachmentSize(size);
return attachmentAnalyzer.Check();
case ContentFilterFieldType2.HeaderMissingFrom:
// True when the From value has no @ character at all.
return header["from"].IndexOf("@") == -1;
case ContentFilterFieldType2.TimeOfDay:
// DateTime.Parse gives a time-only value such as 08:00 today's date, so arguments 08:00 and 17:00
// match a check at 12:30 but not one at exactly 08:00, because both comparisons are strict; any
// count other than two arguments gives false.
DateTime currentTime = DateTime.Now;

if (filter.searchArguments.Length != 2)
{
return false;
}

DateTime startTime;
DateTime endTime;
try
{
startTime = DateTime.Parse(filter.searchArguments[0]);
endTime = DateTime.Parse(filter.searchArguments[1]);
}
catch
{
break;
}
return ((currentTime > startTime) && (currentTime < endTime));
case ContentFilterFieldType2.EmailAddress:
// From is reduced to a lowercased bare address; plain arguments are trimmed and lowercased before
// the equality test, while wildcard patterns are used as given.
string from = StripAddress(header["from"]);
bool match = false;
if (filter.wildCard)
{
foreach (WildCard wc in GetWildCards(filter.searchArguments))
{
if (wc.Match(ref from))
{
match = true;
break;
}
}
}
else
{
foreach (string s in filter.searchArguments)
{
if (from == s.Trim().ToLowerInvariant())
{
match = true;
break;
}
}
}
if (!filter.ApplyLogicalNot)
{
return match;
}
return !match;
case ContentFilterFieldType2.EmailUsername:
// Same as EmailAddress, but the compared value is the bare From address after Parser.StripDomain.
string username = StripAddress(header["from"]);
username = Parser.StripDomain(username);
bool isMatch = false;
if (filter.wildCard)
{
foreach (WildCard wc in GetWildCards(filter.searchArguments))
{
if (wc.Match(ref username))
{
isMatch = true;
break;
}
}
}
else
{
foreach (string s in filter.searchArguments)
{
if (username == s.Trim().ToLowerInvariant())
{
isMatch = true;
break;
}
}
}
if (!filter.ApplyLogicalNot)
{
return isMatch;
}
return !isMatch;
case ContentFilterFieldType2.Whitelisted:
// Return path, From and Reply-To, all taken from the message itself, are the candidates; the first
// argument picks the domain or the user whitelist, and the first whitelisted candidate makes the
// filter true. Any other argument, or a failed domain or user lookup, gives false.
List<string> addresses = new List<string>();
addresses.Add(spoolMessage.HeaderFile.ReturnPath.Trim().ToLowerInvariant());
addresses.Add(Parser.StripAddress(spoolMessage.Message.Header["from"]));
addresses.Add(Parser.StripAddress(spoolMessage.Message.Header["reply-to"]));
if (filter.searchArguments[0] == "domain")
{
Domain domain;
if (Mailman.GetDomain(recipient.DomainName, out domain))
{
foreach (string address in addresses)
{
if (domain.settings.emailWhitelist.IsWhitelisted(address))
{
match = true;
return match;
}
}
}
}
else if (filter.searchArguments[0] == "user")
{
User user = null;
if (Mailman.GetUser(recipient.DomainName, recipient.User.UserName, ref user))
{
foreach (string address in addresses)
{
if (user.Settings.emailWhitelist.IsWhitelisted(address))
{
match = true;
return match;
}
}
}
}

return false;
case ContentFilterFieldType2.MessageSizeOver:
case ContentFilterFieldType2.MessageSizeGreaterThan:
// Exactly one numeric argument is required; a wrong count returns false and a parse failure breaks
// out to the final false. Example: argument 1000 matches a message of Size 1001 but not one of
// 1000.
if (filter.searchArguments.Length != 1)
{
return false;
}
try
{
size = Convert.ToInt32(filter.searchArguments[0]);
}
catch
{
break;
}
return (spoolMessage.Message.Size > size);
case ContentFilterFieldType2.MessageSizeUnder:
case ContentFilterFieldType2.MessageSizeLessThan:
// Mirror of the check above with a strict less-than.
if (filter.searchArguments.Length != 1)
{
return false;
}
try
{
size = Convert.ToInt32(filter.searchArguments[0]);
}
catch
{
break;
}
return (spoolMessage.Message.Size < size);
case ContentFilterFieldType2.ToOrCC:
// To and Cc are both read; the second flag adds Cc.
string[] toAndCCRecipients = GetRecipients(header, true, false);
// Matches when any To or Cc address equals the recipient's own address or one of its alias forms.
string[] toAndCCUserAddresses = GetUserAddresses(recipient);
foreach (string toAndCCRecipient in toAndCCRecipients)
{
foreach (string toAndCCUserAddress in toAndCCUserAddresses)
{
if (toAndCCRecipient == toAndCCUserAddress)
{
return true;
}
}
}
return false;
case ContentFilterFieldType2.TOCCOrBCC:
// Reads the same To and Cc list as ToOrCC.
string[] toCCBCCRecipients = GetRecipients(header, true, false);
string[] toCCBCCUserAddresses = GetUserAddresses(recipient);
foreach (string toCCBCCRecipient in toCCBCCRecipients)
{
foreach (string toCCBCCUserAddress in toCCBCCUserAddresses)
{
if (toCCBCCRecipient == toCCBCCUserAddress)
{
return true;
}
}
}
return false;
case ContentFilterFieldType2.ToCCOrBCC:
// Reads To only and returns false as soon as one To address belongs to the recipient, true
// otherwise.
string[] toCCRecipients = GetRecipients(header, false, false);
string[] toCCUserAddresses = GetUserAddresses(recipient);
foreach (string toCCRecipient in toCCRecipients)
{
foreach (string toCCUserAddress in toCCUserAddresses)
{
if (toCCRecipient == toCCUserAddress)
{
return false;
}
}
}
return true;
case ContentFilterFieldType2.PriorityHigh:
// GetPriority reduces the various priority headers to high, low or normal.
return (GetPriority(header) == "high");
case ContentFilterFieldType2.PriorityLow:
return (GetPriority(header) == "low");
case ContentFilterFieldType2.PriorityNormal:

return (GetPriority(header) == "normal");
case ContentFilterFieldType2.SendingServerIP:
case ContentFilterFieldType2.SendersIP:
foreach (string searchArgument in filter.searchArguments)
{
if (searchArgument.IndexOf("-") != -1)
{
string[] ipRange = searchArgument.Split('-');
try
{
IPRange range = new IPRange(ipRange[0], ipRange[1]);
if (range.CheckIP(header.SendersIP))
{
return true;
}
}
catch
{
}
}
else if (searchArgument.Trim() == header.SendersIP)
{
return true;
}
}

return false;
case ContentFilterFieldType2.SpamWeight:
case ContentFilterFieldType2.SpamRating:
bool isProbablyTooLarge = false;
string ruleMatchDescription;
// The weight is computed for this recipient and compared with the recipient domain's threshold
// named by the first argument; reaching the threshold counts. Example: with a medium threshold of
// 20, a weight of 20 or more matches "medium"; no argument or an unknown name gives false.
int spamWeight = SpamAnalyzer.GetSpamWeight(spoolMessage, recipient, out isProbablyTooLarge, out ruleMatchDescription);
int spamThresholdHigh = 0;
int spamThresholdMedium = 0;
int spamThresholdLow = 0;
Spam.GetSpamThresholds(recipient.Domain, out spamThresholdHigh, out spamThresholdMedium, out spamThresholdLow);
if (filter.searchArguments.Length > 0)
{
switch (filter.searchArguments[0].ToLowerInvariant())
{
case "high":
return (spamWeight >= spamThresholdHigh);
case "medium":
return (spamWeight >= spamThresholdMedium);
case "low":
return (spamWeight >= spamThresholdLow);
default:
return false;
}
}
return false;
case ContentFilterFieldType2.To:
string[] recipients = GetRecipients(header, false, false);
// The filter's stored arguments are trimmed and lowercased in place, so the filter object keeps
// the normalized values after this call.
for (int fixCounter = 0; fixCounter < filter.searchArguments.Length; fixCounter++)
{
filter.searchArguments[fixCounter] = filter.searchArguments[fixCounter].Trim().ToLowerInvariant();
}
bool condition;
if (filter.wildCard)
{
WildCard[] searchWildCards = GetWildCards(filter.searchArguments);
condition = CheckMultipleItems(searchWildCards, recipients);
}
else
{
condition = CheckMultipleItems(filter.searchArguments, recipients);
}
if (!filter.ApplyLogicalNot)
{
return condition;
}
return !condition;
case ContentFilterFieldType2.ToUserName:
string[] toUsernames = GetRecipients(header, false, false);
// Each To address is reduced with Parser.StripDomain before comparison.
string[] toUsernames2 = new string[toUsernames.Length];
for (int count = 0; count < toUsernames2.Length; count++)
{
toUsernames2[count] = Parser.StripDomain(toUsernames[count]);
}
for (int fixCounter = 0; fixCounter < filter.searchArguments.Length; fixCounter++)
{
filter.searchArguments[fixCounter] = filter.searchArguments[fixCounter].Trim().ToLowerInvariant();
}
bool condition2;
if (filter.wildCard)
{
WildCard[] searchWildCards = GetWildCards(filter.searchArguments);
condition2 = CheckMultipleItems(searchWildCards, toUsernames2);
}
else
{
condition2 = CheckMultipleItems(filter.searchArguments, toUsernames2);
}
if (!filter.ApplyLogicalNot)
{
return condition2;
}
return !condition2;
case ContentFilterFieldType2.ToCC:
// Reads To and Cc and matches them against the recipient's own and alias addresses.
string[] recipients2 = GetRecipients(header, true, true);
string[] userAddresses = GetUserAddresses(recipient);
foreach (string recipient2 in recipients2)
{
foreach (string userAddress in userAddresses)
{
if (recipient2 == userAddress)
{
return true;
}
}
}
return false;
case ContentFilterFieldType2.WordsInBody:
case ContentFilterFieldType2.BodyText:
// Body search is left to the message, with the wildcard mode passed through.
bool bodyText = spoolMessage.Message.ContainsText(filter.searchArguments, filter.wildCard);
if (!filter.ApplyLogicalNot)
{
return bodyText;
}
return !bodyText;
case ContentFilterFieldType2.WordsInFrom:
case ContentFilterFieldType2.FromEmailText:
bool fromEmailText = CheckHeaderFieldText(filter.searchArguments, "from", header, filter.wildCard);
if (!filter.ApplyLogicalNot)
{
return fromEmailText;
}
return !fromEmailText;
case ContentFilterFieldType2.WordsInHeaders:
case ContentFilterFieldType2.HeaderText:
// Header searches also see the spam line built above.
bool headerText = CheckHeaderText(filter.searchArguments, header, spamLine, filter.wildCard);
if (!filter.ApplyLogicalNot)
{
return headerText;
}
return !headerText;
case ContentFilterFieldType2.WordsInMessage:
case ContentFilterFieldType2.HeaderAndBodyText:
// The header is searched first; the body is only searched when that fails, because ||
// short-circuits.
bool headerAndBodyText = CheckHeaderText(filter.searchArguments, header, spamLine, filter.wildCard) || spoolMessage.Message.ContainsText(filter.searchArguments, filter.wildCard);
if (!filter.ApplyLogicalNot)
{
return headerAndBodyText;
}
return !headerAndBodyText;
case ContentFilterFieldType2.WordsInSubject:
case ContentFilterFieldType2.SubjectText:
bool subjectText = CheckHeaderFieldText(filter.searchArguments, "subject", header, filter.wildCard);
if (!filter.ApplyLogicalNot)
{
return subjectText;
}
return !subjectText;
case ContentFilterFieldType2.WordsInSubjectOrBody:
case ContentFilterFieldType2.SubjectAndBodyText:
bool subjectAndBodyText = CheckHeaderFieldText(filter.searchArguments, "subject", header, filter.wildCard) || spoolMessage.Message.ContainsText(filter.searchArguments, filter.wildCard);
if (!filter.ApplyLogicalNot)
{
return subjectAndBodyText;
}
return !subjectAndBodyText;
case ContentFilterFieldType2.WordsInTo:
case ContentFilterFieldType2.ToText:
bool toText = CheckHeaderFieldText(filter.searchArguments, "to", header, filter.wildCard);
if (!filter.ApplyLogicalNot)
{
return toText;
}
return !toText;
}
// Unknown field types and the parse failures that break out of the switch end here as no match.
return false;
}
private static bool CheckHeaderText(string[] searchArgs, RFC2822Header header, string spamLine, bool wildcardSearch)
{
// The whole header is lowercased and split into lines with CR removed, so a plain term must appear
// within one header line; the search arguments are lowercased in place, changing the caller's
// array.
string processedHeader = header.ToString().ToLowerInvariant();
string processedHeader2 = processedHeader.Replace("\r", "");
string[] headerLines = processedHeader2.Split('\n');
WildCard[] wildCards = new WildCard[0];
for (int i = 0; i < searchArgs.Length; i++)
{
searchArgs[i] = searchArgs[i].ToLowerInvariant();
}
if (wildcardSearch)
{
wildCards = GetWildCards(searchArgs);
}
// The spam line is tested before any real header line.
if (wildcardSearch)
{
for (int i = 0; i < wildCards.Length; i++)
{
if (wildCards[i].Match(ref spamLine))
{
return true;
}
}
}
else
{
for (int i = 0; i < searchArgs.Length; i++)
{
if (spamLine.IndexOf(searchArgs[i]) != -1)
{
return true;
}
}
}
for (int headLineIndex = 0; headLineIndex < headerLines.Length; headLineIndex++)
{
if (wildcardSearch)
{
for (int i = 0; i < wildCards.Length; i++)
{
if (wildCards[i].Match(ref headerLines[headLineIndex]))
{
return true;
}
}
}
else
{
for (int i = 0; i < searchArgs.Length; i++)
{
if (headerLines[headLineIndex].IndexOf(searchArgs[i]) != -1)
{
return true;
}
}
}
}
return false;
}
private static WildCard[] GetWildCards(string[] searchArgs)
{
// One pattern per argument, in the same order.
WildCard[] wildCards = new WildCard[searchArgs.Length];
for (int i = 0; i < wildCards.Length; i++)
{
wildCards[i] = new WildCard(searchArgs[i]);
}
return wildCards;
}
private static bool CheckMultipleItems(string[] searchArgs, string[] items)
{
// Arguments are trimmed and lowercased per comparison while items are compared as given, so
// callers pass already normalized addresses.
foreach (string item in items)
{
foreach (string searchArg in searchArgs)
{
if (item == searchArg.Trim().ToLowerInvariant())
{
return true;
}
}
}
return false;
}
private static bool CheckMultipleItems(WildCard[] wildcards, string[] items)
{
// The first item that matches any pattern ends the search.
for (int itemCounter = 0; itemCounter < items.Length; itemCounter++)
{
WildCard wc;
for (int wcCounter = 0; wcCounter < wildcards.Length; wcCounter++)
{
wc = wildcards[wcCounter];
if (wc.Match(ref items[itemCounter]))
{
return true;
}
}
}
return false;
}
private static bool CheckHeaderFieldText(string[] searchArgs, string headerField, RFC2822Header header, bool wildcard)
{
// Iterate the header decoding any encoding and getting rid of any encoded words
string textToCheck = CommonTextConverter.FindAndDecodeWords(header[headerField]).ToLowerInvariant();
// Plain arguments match as substrings. Example: Invoice matches a subject of "Re: Invoice 42" once
// it is decoded and lowercased.
if (wildcard)
{
foreach (WildCard wc in GetWildCards(searchArgs))
{
if (wc.Match(ref textToCheck))
{
return true;
}
}
}
else
{
for (int i = 0; i < searchArgs.Length; i++)
{
if (textToCheck.IndexOf(searchArgs[i].Trim().ToLowerInvariant()) != -1)
{
return true;
}
}
}
return false;
}
private static string GetPriority(RFC2822Header header)
{
// Importance, X-Priority and X-MSMail-Priority are read in that order; the first non-empty one
// decides and an unrecognized value means normal. Example: X-Priority "1 (Highest)" gives high,
// "3" gives normal, and no priority header at all gives normal.
string priority = header["importance"].Trim().ToLowerInvariant();
if (priority.Length > 0)
{
if (priority == "high")
{
return "high";
}
if (priority == "low")
{
return "low";
}
return "normal";
}
priority = header["x-priority"].Trim().ToLowerInvariant();
if (priority.Length > 0)
{
if (priority.StartsWith("1"))
{
return "high";
}
if (priority.StartsWith("5"))
{
return "low";
}
return "normal";
}
priority = header["x-msmail-priority"].Trim().ToLowerInvariant();
if (priority.Length > 0)
{
if (priority == "high")
{
return "high";
}
if (priority == "low")
{
return "low";
}

return "normal";
}
return "normal";
}
private static string[] GetRecipients(RFC2822Header header, bool cc, bool bcc)
{
// Parse each one stripping out the email addresses in each line
string msgTo = header["to"];
if (cc)
{
// To and Cc are joined with a comma so one split covers both; an empty Cc adds one empty entry.
msgTo = string.Format("{0},{1}", msgTo, header["cc"]);
}
string[] addresses = msgTo.Split(',');
string[] addresses2 = new string[addresses.Length];
for (int i = 0; i < addresses2.Length; i++)
{
addresses2[i] = StripAddress(addresses[i]);
}
return addresses2;
}
private static string StripAddress(string address)
{
int stripPos = address.IndexOf("<");
if (stripPos != -1)
{
// We found a "name <email address>" format so strip out just the email address
address = address.Substring(stripPos + 1);
stripPos = address.IndexOf(">");
if (stripPos != -1)
{
address = address.Substring(0, stripPos);
}
}
return address.Trim().ToLowerInvariant();
}
private static string[] GetUserAddresses(LocalRecipient recipient)
{
string userAddress = recipient.RecipientAddress.Trim().ToLowerInvariant();
DomainAlias[] aliases = Mailman.GetDomainAliases(recipient.DomainName);
if (aliases.Length > 0)
{
// Don't forget about aliases
string username = Parser.StripUserName(userAddress);
string[] aliases2 = new string[aliases.Length + 1];
aliases2[0] = userAddress;
for (int count = 1; count < aliases2.Length; count++)
{
aliases2[count] = string.Format("{0}@{1}", username, aliases[count - 1].name);
}
return aliases2;
}
else
{
string[] aliases2 = new string[1];
aliases2[0] = userAddress;
return aliases2;
}
}

// This class will analyze the mime info of a spool message to determine which attachments exist
private class AttachmentAnalyzer
{
private SpoolMessage spoolMessage;
private string[] extensions = new string[0];
private string[] fileNames = new string[0];
private bool checkHasAttachment;
private bool checkSize;
private int size;
/// <summary>
/// Latches true at the first matching part and cuts short the rest of the walk.
/// </summary>
private bool result;
public bool DoWildCardSearch;
/// <summary>
/// Counts parts visited during one Check; once it passes maxRecursiveCalls the walk stops, which
/// bounds the work on deeply nested or very large MIME trees.
/// </summary>
private int recursiveCallCount;
private int maxRecursiveCalls = 100;

public bool Result
{
get
{
return result;
}
}
public AttachmentAnalyzer(SpoolMessage spoolMessage)
{
this.spoolMessage = spoolMessage;
}
public void HasExtension(string[] extensions)
{
this.extensions = extensions;
}
public void HasFilename(string[] fileNames)
{
this.fileNames = fileNames;
}
public void HasAttachment()
{
checkHasAttachment = true;
}
public void HasAttachmentSize(int size)
{
checkSize = true;
this.size = size;
}
public void Reset()
{
extensions = new string[0];
fileNames = new string[0];
checkHasAttachment = false;
checkSize = false;
size = 0;
result = false;
}
/// <summary>
/// Call the Has* setters first; Check walks from the main part and clears the visit counter
/// afterwards, but result and the criteria stay set.
/// </summary>
public bool Check()
{
CheckAttachments(spoolMessage.Message.MainPart);
recursiveCallCount = 0;
return result;
}

private void CheckAttachments(MimePart mimePart)
{
// Stops once a match is found or after 100 parts, counting this one.
if (result || (++recursiveCallCount > maxRecursiveCalls))
{
return;
}
bool isAttachment = false;
// Check whether content-disposition is "attachment"
string fileName = "";
string contentType = "";
MimeHeaderField contentDisposition = mimePart.Header["content-disposition"];
// A part counts as an attachment if its disposition is attachment or its content type is image,
// audio, video or application; the file name comes from the disposition's filename, else from the
// content type's name parameter.
if (contentDisposition != null && contentDisposition.PrimaryValue.ToUpperInvariant() == "ATTACHMENT")
{
isAttachment = true;
fileName = contentDisposition["filename"].Trim().ToLowerInvariant();
}
// Treat image, audio, video and application content types as attachments too
if (fileName.Length == 0)
{
MimeHeaderField contentTypeHeader = mimePart.Header["content-type"];
if (contentTypeHeader != null)
{
contentType = contentTypeHeader.PrimaryValue.ToLowerInvariant();
if (contentType.StartsWith("image") || contentType.StartsWith("audio") || contentType.StartsWith("video") || contentType.StartsWith("application"))
{
isAttachment = true;
}
fileName = contentTypeHeader["name"].Trim().ToLowerInvariant();
}
}
if (isAttachment)
{
// Exclude winmail.dat because Outlook's are of type ms rich text format and cannot be filtered for effectively
if (fileName == "winmail.dat")
{
// Returning here also skips every sub-part of winmail.dat.
return;
}
if (checkHasAttachment)
{
result = true;
return;
}
// Extensions match as name suffixes and filenames as whole names, both ignoring case, unless
// wildcard mode applies patterns to the lowercased name instead. Example: extension .exe matches
// setup.exe.
if (extensions.Length > 0 || fileNames.Length > 0)
{
WildCard[] wildCards = null;
for (int i = 0; i < extensions.Length; i++)
{
if (DoWildCardSearch)
{
if (wildCards == null)
{
wildCards = GetWildCards(extensions);
}
for (int count = 0; count < wildCards.Length; count++)
{
if (wildCards[count].Match(ref fileName))
{
result = true;
return;
}

}
}
else
{
if (fileName.EndsWith(extensions[i].ToLowerInvariant()))
{
result = true;
return;
}
}
}
for (int i = 0; i < fileNames.Length; i++)
{
if (DoWildCardSearch)
{
if (wildCards == null)
{
wildCards = GetWildCards(fileNames);
}
for (int count = 0; count < wildCards.Length; count++)
{
if (wildCards[count].Match(ref fileName))
{
result = true;
return;
}

}
}
else
{
if (fileName == fileNames[i].ToLowerInvariant())
{
result = true;
return;
}
}
}
}
// Size is checked only for parts that count as attachments, and only a size strictly over the
// limit matches.
if (checkSize && mimePart.Size > size)
{
result = true;
return;
}
}

// Parts that are not attachments, and attachments that did not match, still have their sub-parts
// searched depth-first.
foreach (MimePart mimeSubPart in mimePart.Parts)
{
CheckAttachments(mimeSubPart);
}
}
}
}
}
