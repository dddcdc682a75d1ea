/*
 * Pairs the name of a spam check with its result text, both set by the constructor.
 */
namespace EvbeDex.ZallaLio.MailStore.Spam1
{
  /// <summary>
  /// Contains the result of a spam check
  /// </summary>
  public class SpamCheckResult
  {
    public string name = "";
    public string result = "";

    public SpamCheckResult(string name, string result)
    {
      this.name = name;
      this.result = result;
    }
  }
}
