/*
 * Static helpers for scanning RFC 2822 text: they dequote and enquote strings and find where a
 * quoted string, atom, angle address or comment ends. Each scanner takes the index of the
 * construct's first character and returns the index of its last character, inclusive, so a caller
 * resumes at the returned index plus one. GetCommentEndIndex calls GetQuotedStringEndIndex to jump
 * over quoted strings, so parentheses inside them are not counted. Bad input and unterminated
 * constructs throw a plain Exception instead of returning a sentinel.
 */
using System;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
  /// <summary>
  /// Contains static methods that will parse and retrieve information from a RFC2822 string
  /// </summary>
  public class RFC2822Helper
  {
    /// <summary>
    /// Removes the quote character at the beginning and end of a string and escaped characters within the string
    /// </summary>
    /// <param name="quotedString">String to dequote</param>
    /// <returns>Dequoted string</returns>
    public static string DeQuote(string quotedString)
    {
      // Strings shorter than two characters, or not both starting and ending with a double quote,
      // come back unchanged, so a lone '"' is returned as is.
      if (quotedString.Length < 2 || quotedString[0] != '"' || quotedString[quotedString.Length - 1] != '"')
      {
        return quotedString;
      }
      quotedString = quotedString.Substring(1, quotedString.Length - 2);
      // Escaped backslashes are collapsed before escaped quotes, so the content a\\b becomes a\b.
      return quotedString.Replace("\\\\", "\\").Replace("\\\"", "\"");
    }

    /// <summary>
    /// Quotes a string and escapes existing quote characters
    /// </summary>
    /// <param name="text">String to enquote</param>
    /// <returns>Equoted string</returns>
    public static string EnQuote(string text)
    {
      // Text already wrapped in quotes is returned untouched, and any quotes or backslashes inside
      // it are not escaped.
      if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
      {
        return text;
      }
      // Backslashes are escaped before quotes so that the backslashes added for quotes are not
      // doubled again; a"b becomes "a\"b".
      text = text.Replace("\\", "\\\\").Replace("\"", "\\\"");
      return string.Format("\"{0}\"", text);
    }

    /// <summary>
    /// Returns the index in the text string where the quoted string of characters ends ('"' char)
    /// </summary>
    /// <param name="text">String to search for the end of a quoted string</param>
    /// <param name="startIndex">Index at which the quoted string begins ('"' char)</param>
    /// <returns>Index in the text string where the quoted string of characters ends ('"' char)</returns>
    public static int GetQuotedStringEndIndex(string text, int startIndex)
    {
      int currentIndex = startIndex;
      if (text[startIndex] != '"')
      {
        throw new Exception("startIndex does not reference a double quote char in the text string.");
      }
      else
      {
        // The pre-increment makes scanning start one character past the opening quote.
        while ((currentIndex = currentIndex + 1) < text.Length)
        {
          char c = text[currentIndex];
          switch (c)
          {
            case '"': return currentIndex;
            // A backslash skips the character after it, so an escaped quote does not end the
            // string; for "a\"b" scanned from 0, the result is 5.
            case '\\': currentIndex++; break;
          }
        }
        // Reached when no closing quote follows, including when the text ends in a backslash.
        throw new Exception("quoted string does not end");
      }
    }

    /// <summary>
    /// Returns the index in the text string where the atom of characters ends (' ', or '\t' character)
    /// </summary>
    /// <param name="text">String to search for the end of an atom</param>
    /// <param name="startIndex">Index at which the atom begins</param>
    /// <returns>Index in the text string where the atom of characters ends (' ', or '\t' character)</returns>
    public static int GetAtomEndIndex(string text, int startIndex)
    {
      // Scanning starts at startIndex itself, and a space, tab or comma ends the atom at the
      // character before it. For "abc def" from 0 the result is 2, a delimiter at startIndex gives
      // startIndex - 1, and with no delimiter the last index of the text is returned.
      for (int marker = startIndex; marker < text.Length; marker++)
      {
        switch (text[marker])
        {
          case ' ':
          case '\t':
          case ',':
            return marker - 1;
        }
      }
      return text.Length - 1;
    }

    /// <summary>
    /// Returns the index in the text string where the angle address ends ('>' char)
    /// </summary>
    /// <param name="text">String to search for the end of an angle address</param>
    /// <param name="startIndex">Index at which the angle address begins ('<' char)</param>
    /// <returns>Index in the text string where the angle address ends ('>' char)</returns>
    public static int GetAngledAddressEndIndex(string text, int startIndex)
    {
      if (text[startIndex] != '<')
      {
        throw new Exception("startIndex does not reference an angle char in the text string.");
      }
      else
      {
        // Returns the first '>' after the '<', with no nesting or quote handling, so "<a>" from 0
        // gives 2.
        for (int marker = startIndex; marker < text.Length; marker++)
        {
          if (text[marker] == '>')
          {
            return marker;
          }
        }
        throw new Exception("angled address does not end.");
      }
    }

    /// <summary>
    /// Returns the index in the text string where the comment ends (')' char)
    /// </summary>
    /// <param name="text">String to search for the end of a comment</param>
    /// <param name="startIndex">Index at which the comment begins ('(' char)</param>
    /// <returns>Index in the text string where the comment ends (')' char)</returns>
    public static int GetCommentEndIndex(string text, int startIndex)
    {
      if (text[startIndex] != '(')
      {
        throw new Exception("startIndex does not reference a comment start character '('.");
      }
      else
      {
        // Depth counter: each '(' raises it, and the ')' that brings it back to zero ends the
        // comment, so "(a(b)c)" from 0 gives 6.
        int unmatchedCommentStartChars = 1;
        for (int marker = startIndex + 1; marker < text.Length; marker++)
        {
          switch (text[marker])
          {
            case '(': unmatchedCommentStartChars++; break;
            case ')': if (--unmatchedCommentStartChars == 0) { return marker; } break;
            // The marker jumps to the closing quote, so parentheses inside quotes leave the depth
            // unchanged; an unterminated quote throws from GetQuotedStringEndIndex.
            case '"': int newEndIndex = GetQuotedStringEndIndex(text, marker); marker = newEndIndex; break;
          }
        }
        throw new Exception("comment does not end.");
      }
    }
  }
}
