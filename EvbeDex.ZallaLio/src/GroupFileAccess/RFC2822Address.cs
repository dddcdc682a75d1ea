/*
 * Holds an address's display name, local part and domain, each defaulting to the literal "NIL",
 * and renders them as a parenthesized list.
 */
namespace EvbeDex.ZallaLio.GroupFileAccess
{
  /// <summary>
  /// Organizes the values for a RFC2822 address
  /// </summary>
  public class RFC2822Address
  {
    public string displayName = "NIL", localPart = "NIL", domain = "NIL";

    public string ToParenthesizedList()
    {
      if (this.localPart == "NIL" || this.domain == "NIL")
        return "NIL";

      if (this.displayName == "NIL")
        return string.Format("(NIL NIL \"{0}\" \"{1}\")", this.localPart, this.domain);
      // The display name is sent unquoted after a {length} prefix and CRLF, so "Ann B" becomes
      // {5}, CRLF, then Ann B.
      return string.Format(
"({{{0}}}\r\n{1} NIL \"{2}\" \"{3}\")", this.displayName.Length, this.displayName, this.localPart, this.domain);
    }
  }
}
