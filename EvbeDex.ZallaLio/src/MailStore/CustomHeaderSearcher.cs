/*
 * Scores one stored message file against header rules. Process reads only the header block,
 * unfolds continuation lines and builds a map from lowercase header name to lowercase value. It
 * then adds the Weight of each rule whose header is present and whose value contains the rule's
 * value, ignoring case. Each match is also recorded in a text that GetSpamString returns, so that
 * text reflects the last Process call. Any exception makes the score 0.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
  public class CustomHeaderSearcher
  {
    public string emlFile = "";
    private string spamString = "";
    public List<CustomHeaderRule> rules = new List<CustomHeaderRule>();

    public CustomHeaderSearcher(string emlFile, List<CustomHeaderRule> rules)
    {
      try
      {
        this.emlFile = emlFile;
        this.rules = rules;
      }
      catch { }
    }

    /// <summary>
    /// This function will add up the scores associated with the matched custom headers and return the total.
    /// </summary>
    /// <returns></returns>
    public int Process()
    {
      try
      {
        int score = 0;
        Dictionary<string,string> customHeaders = new Dictionary<string,string>();
        using(StreamReader reader = new StreamReader(emlFile))
        {
          string emlLine = reader.ReadLine();
          string savedHeaderLine = "";
          while (emlLine != null)
          {
            // The first empty line ends the header block, so the message body is never read.
            if (emlLine.Length == 0)
              break;

            // A line starting with a space or tab continues the saved header; any other line first
            // stores the previous header in the map.
            if (emlLine[0] != ' ' && emlLine[0] != '\t')
            {
              if (savedHeaderLine.Length > 0)
              {
                int coloncharpos = savedHeaderLine.IndexOf(':');
                if (coloncharpos != -1)
                {
                  string headerName = savedHeaderLine.Substring(0, coloncharpos).Trim();
                  string headerValue = savedHeaderLine.Substring(coloncharpos + 1).Trim();
                  // A later header with the same name overwrites an earlier one, so only its last
                  // occurrence can match a rule.
                  customHeaders[headerName] = headerValue.ToLowerInvariant();
                }
              }
              savedHeaderLine = "";
            }
            // Continuation lines are appended without the line break but keep their leading
            // whitespace: "Subject: a" followed by " b" gives the value "a b".
            savedHeaderLine += emlLine.ToLowerInvariant();
            
            emlLine = reader.ReadLine();
          }

          // Stores the last header, which is still pending when the loop stops at the blank line
          // or at end of file.
          if (savedHeaderLine.Length > 0)
          {
            int coloncharpos = savedHeaderLine.IndexOf(':');
            if (coloncharpos != -1)
            {
              string headerName = savedHeaderLine.Substring(0, coloncharpos).Trim();
              string headerValue = savedHeaderLine.Substring(coloncharpos + 1).Trim();
              customHeaders[headerName] = headerValue.ToLowerInvariant();
            }
          }
        }
        
        spamString = "";
        foreach(CustomHeaderRule rule in rules)
        {
          string ruleHeaderName = rule.Header.ToLowerInvariant();
          if (customHeaders.ContainsKey(ruleHeaderName))
          {
            string headerValue = customHeaders[ruleHeaderName];
            if (headerValue.IndexOf(rule.Value.ToLowerInvariant()) != -1)
            {
              score += rule.Weight;
              // Entries read "value in Header:weight; " and use the rule's own casing.
              spamString += rule.Value + " in " + rule.Header + ":" + rule.Weight.ToString() + "; ";
            }
          }
        }

        return score;
      }
      catch
      {
        // Failures such as a missing file give a score of 0 instead of propagating.
        return 0;
      }
    }

    public string GetSpamString()
    {
      // Only commas and spaces are trimmed, so "x in H:5; " becomes "x in H:5;" and keeps its
      // final semicolon.
      return spamString.Trim(new char[] { ',', ' ' });
    }
  }
}
