/*
 * Rewrites return paths when mail is forwarded and reverses them for bounces. WrapToForward turns
 * a plain address into an SRS0 form, or an SRS0 or SRS1 form into an SRS1 that keeps the first
 * hop's hash, timestamp and original sender and names this domain as sender. UnWrapToBounce parses
 * either form, checks its hash and timestamp age, and returns the previous hop's SRS0 form or the
 * original sender. SRS0 and SRS1 build their strings from public fields, filling the hash on
 * ToString, and Parse fills those fields from '='-separated parts.
 */
using System;
using System.Globalization;

namespace EvbeDex.ZallaLio.SPF
{
  /// <summary>
  /// implementation of Sender Rewriting Scheme
  /// </summary>
  public class SRS
  {
    /// <summary>
    /// Only the static methods and nested types are meant to be used.
    /// </summary>
    private SRS()
    {
    }

    public class Parts
    {
      public string user;
      public string server;

      // characters recognized as dividers
      private readonly char[] dividerChars = { '@', '%', '/' };
      // recent URD documentation mentions use of '+'
      // SRS does not think they are meant for SRS
      // the individual headers will likely not contain '+', but it will be allowed regardless

      public Parts(string s)
      {
        int dividerIndex = -1, i;
        // Dividers are tried in array order and the first one present wins, using its last
        // occurrence: "a%b@c" gives user "a%b" and server "c".
        for (i = 0; i < dividerChars.Length; i++)
        {
          dividerIndex = s.LastIndexOf(dividerChars[i]);
          if (dividerIndex != -1)
            break;
        }

        // With no divider both parts are empty, so ToString yields "@".
        if (dividerIndex == -1)
          user = server = "";
        else
        {
          user = s.Substring(0, dividerIndex);
          server = s.Substring(dividerIndex + 1);
        }
      }

      public override string ToString()
      {
        return user + "@" + server;
      }
    }

    private class TimeStamp
    {
      private static string Base32Vals = "0123456789ACDEFHJKLMNPQRSTUVWXYZ";

      private TimeStamp()
      {
        // prevent instantion
      }

      private static int GetCurrentTS()
      {
        DateTime n = DateTime.UtcNow;
        // The result is in 0 to 1023 and rises by one per UTC day within a year.
        return (n.Year * 366 + n.DayOfYear + 124) % 1024;
      }

      public static string Generate()
      {
        return ToBase32(GetCurrentTS());
      }

      public static bool Validate(string stamp)
      {
        int t = FromBase32(stamp);

        int c = GetCurrentTS();
        // Handles wraparound: a stamp of 1022 checked at counter 1 gives 1025 - 1022 = 3.
        if (c < t)
          c += 1024;

        // Valid only when the stamp is less than 4 counter units old; a stamp one unit in the
        // future counts as 1023 old and fails.
        return (c - t) < 4;
      }

      private static string ToBase32(int val)
      {
        val %= 1024;
        // Two characters carry the high and low 5 bits, so 100 becomes Base32Vals[3] then
        // Base32Vals[4], "34".
        return "" + Base32Vals[val / 32] + Base32Vals[val % 32];
      }

      private static int FromBase32(string val)
      {
        // A character outside the alphabet gives -1 from IndexOf, and a stamp shorter than two
        // characters throws.
        int val1 = Base32Vals.IndexOf(val[0]);
        int val2 = Base32Vals.IndexOf(val[1]);

        return (val1 * 32) + val2;
      }
    }

    public class SRS0
    {
      public string SRSVersion = "SRS0";
      /// <summary>
      /// The literal "HHH" marks a hash not yet computed, and ToString replaces it; TT defaults to
      /// the current stamp.
      /// </summary>
      public string HHH = "HHH";
      public string TT = TimeStamp.Generate();

      public string OriginalSenderServer;
      public string OriginalSenderUser;
      public string SendingServer;

      public string GenerateHash()
      {
        // The hash covers the timestamp, the original sender's server and user, and the sending
        // server, wrapped in fixed text.
        string hashVal = "sgh" + TT + "sg," + OriginalSenderServer + OriginalSenderUser + SendingServer + " kjhg ";
        int h = hashVal.GetHashCode();

        byte[] bytes = new byte[4];
        // The 32-bit hash is split big-endian into four bytes, which encode to eight base64
        // characters; only the first four are kept, which carry the first 24 bits, with '/' mapped
        // to 'B' and the result upper-cased.
        bytes[0] = (byte)((h & 0xFF000000) >> 24);
        bytes[1] = (byte)((h & 0xFF0000) >> 16);
        bytes[2] = (byte)((h & 0xFF00) >> 8);
        bytes[3] = (byte)(h & 0xFF);

        return Convert.ToBase64String(bytes).Substring(0, 4).Replace('=', 'A').Replace('/', 'B').ToUpper(CultureInfo.InvariantCulture);
      }

      public bool ValidateHash()
      {
        string hashVal = GenerateHash();
        // The comparison ignores case, matching the upper-casing in GenerateHash.
        if (String.Compare(hashVal, HHH, true, CultureInfo.InvariantCulture) == 0)
          return true;
        else
          return false;
      }

      // returns false if it fails to parse
      public bool Parse(string email)
      {
        if (email.StartsWith("SRS0="))
        {
          // Expected form is SRS0=hash=stamp=server=user@sender; the split limit of 5 leaves any
          // further '=' inside the last part.
          string[] parts = email.Split(new char[] { '=' }, 5); // allow up to 5 parts

          // strictly, there shouldn't be a + either, but will just give it a pass anyway

          if (parts.Length != 5)
            return false;

          SRSVersion = parts[0];
          HHH = parts[1];
          TT = parts[2];
          OriginalSenderServer = parts[3];
          // Parts splits the last part at its divider into the original user and the sending
          // domain.
          OriginalSenderUser = new SRS.Parts(parts[4]).user;
          SendingServer = new SRS.Parts(parts[4]).server;

          return true;
        }

        return false;
      }

      public override string ToString()
      {
        // The hash is computed once and stored, so fields changed afterwards do not refresh it.
        if (HHH == "HHH")
          HHH = GenerateHash();
        return String.Format("{0}={1}={2}={3}={4}@{5}", SRSVersion, HHH, TT, OriginalSenderServer, OriginalSenderUser, SendingServer);
      }

      public Parts GetParts()
      {
        return new Parts(this.ToString());
      }
    }

    public class SRS1
    {
      public string SRSVersion = "SRS1";
      public string HHH = "HHH";
      public string bForwardingDomain = "";
      public string bHHH = "";
      public string bTT = TimeStamp.Generate();
      public string OriginalSenderServer;
      public string OriginalSenderUser;
      public string SendingServer;

      public string GenerateHash()
      {
        // Covers bTT, the forwarding domain, the original sender and the sending server, but not
        // bHHH.
        string hashVal = "skjyh" + bTT + "sg," + bForwardingDomain + OriginalSenderServer + OriginalSenderUser + SendingServer + " kjhg ";
        int h = hashVal.GetHashCode();

        byte[] bytes = new byte[4];
        bytes[0] = (byte)((h & 0xFF000000) >> 24);
        bytes[1] = (byte)((h & 0xFF0000) >> 16);
        bytes[2] = (byte)((h & 0xFF00) >> 8);
        bytes[3] = (byte)(h & 0xFF);

        return Convert.ToBase64String(bytes).Substring(0, 4).Replace('=', 'A').Replace('/', 'B').ToUpper(CultureInfo.InvariantCulture);
      }

      public bool ValidateHash()
      {
        string hashVal = GenerateHash();
        if (String.Compare(hashVal, HHH, true, CultureInfo.InvariantCulture) == 0)
          return true;
        else
          return false;
      }

      // returns false if it fails to parse
      public bool Parse(string email)
      {
        if (email.StartsWith("SRS1="))
        {
          // Expected form is SRS1=hash=fwd==bHHH=bTT=server=user@sender; the doubled '=' leaves
          // parts[3] empty, and it is skipped.
          string[] parts = email.Split(new char[] { '=' }, 8); // allow up to 8 parts

          // strictly, there shouldn't be a + either, but will just give it a pass anyway

          if (parts.Length != 8)
            return false;

          SRSVersion = parts[0];
          HHH = parts[1];
          bForwardingDomain = parts[2];
          bHHH = parts[4];
          bTT = parts[5];
          OriginalSenderServer = parts[6];
          OriginalSenderUser = new SRS.Parts(parts[7]).user;
          SendingServer = new SRS.Parts(parts[7]).server;

          return true;
        }

        return false;
      }

      public override string ToString()
      {
        if (HHH == "HHH")
          HHH = GenerateHash();
        // The empty field between the doubled '=' matches the parts[3] slot that Parse skips.
        return String.Format("{0}={1}={2}=={3}={4}={5}={6}@{7}", SRSVersion, HHH, bForwardingDomain, bHHH, bTT, OriginalSenderServer, OriginalSenderUser, SendingServer);
      }

      public Parts GetParts()
      {
        return new Parts(this.ToString());
      }
    }

    public static string WrapToForward(string returnPath, string thisDomainName)
    {
      string newEnvelope = "";
      // SRS0 is tried first; each Parse requires its own prefix, so at most one of them matches.
      SRS0 oldSRS0 = new SRS0();
      SRS1 oldSRS1 = new SRS1();
      // wrap a message for forwarding
      if (oldSRS0.Parse(returnPath))
      {
        // it's an SRS0 that we created, so increment it to SRS1
        SRS1 newSRS1 = new SRS1();
        // copied from old SRS0
        newSRS1.bForwardingDomain = oldSRS0.SendingServer;
        // The previous hop's sender becomes the forwarding domain, and its hash and stamp move
        // into bHHH and bTT so UnWrapToBounce can rebuild that SRS0.
        newSRS1.bHHH = oldSRS0.HHH;
        newSRS1.bTT = oldSRS0.TT;
        newSRS1.OriginalSenderServer = oldSRS0.OriginalSenderServer;
        newSRS1.OriginalSenderUser = oldSRS0.OriginalSenderUser;
        // new value
        newSRS1.SendingServer = thisDomainName;
        newEnvelope = newSRS1.ToString();
      }
      else if (oldSRS1.Parse(returnPath))
      {
        // it's an SRS1 that we created, just alter the last part
        SRS1 newSRS1 = new SRS1();

        // copied from old SRS1
        newSRS1.bForwardingDomain = oldSRS1.bForwardingDomain;
        // Re-forwarding an SRS1 keeps the first hop's data and only replaces the sender, so the
        // form never nests beyond SRS1.
        newSRS1.bHHH = oldSRS1.bHHH;
        newSRS1.bTT = oldSRS1.bTT;
        newSRS1.OriginalSenderServer = oldSRS1.OriginalSenderServer;
        newSRS1.OriginalSenderUser = oldSRS1.OriginalSenderUser;
        // new value
        newSRS1.SendingServer = thisDomainName;
        newEnvelope = newSRS1.ToString();
      }
      else if (returnPath.IndexOf("@") != -1)
      {
        // not in SRS form yet - create one
        SRS0 newSRS0 = new SRS0();
        // A plain address is split at its divider; input without '@' falls through to an empty
        // result.
        newSRS0.OriginalSenderServer = new Parts(returnPath).server;
        newSRS0.OriginalSenderUser = new Parts(returnPath).user;
        newSRS0.SendingServer = thisDomainName;
        newEnvelope = newSRS0.ToString();
      }
      else
        newEnvelope = "";
      
      return newEnvelope;
    }

    public static string UnWrapToBounce(string email, string thisDomainName)
    {
      SRS0 s0 = new SRS0();
      SRS1 s1 = new SRS1();

      // An SRS1 unwraps to the first hop's SRS0 form, and an SRS0 unwraps to the original address;
      // any other input returns an empty string.
      if (s1.Parse(email))
      {
        // A bad hash or an expired stamp throws instead of returning an empty string.
        if (!s1.ValidateHash() || !TimeStamp.Validate(s1.bTT))
        {
          throw (new System.Exception("BOUNCE FAILED VALIDATION on " + thisDomainName));
        }
        // Setting HHH to the saved hash keeps ToString from recomputing it, so the rebuilt SRS0
        // carries its original hash.
        s0.HHH = s1.bHHH;
        s0.OriginalSenderServer = s1.OriginalSenderServer;
        s0.OriginalSenderUser = s1.OriginalSenderUser;
        s0.SendingServer = s1.bForwardingDomain;
        s0.TT = s1.bTT;
        return s0.ToString();
      }
      else if (s0.Parse(email))
      {
        // The same checks as for SRS1, applied to the SRS0 hash and stamp.
        if (!s0.ValidateHash() || !TimeStamp.Validate(s0.TT))
        {
          throw (new System.Exception("BOUNCE FAILED VALIDATION on " + thisDomainName));
        }
        // Rebuilt as user@server from the fields taken from the SRS0 form.
        return s0.OriginalSenderUser + "@" + s0.OriginalSenderServer;
      }
      else
        return "";
    }
  }
}
