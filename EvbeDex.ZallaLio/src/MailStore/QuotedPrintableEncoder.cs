using System.Collections.Generic;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Encodes strings into quoted printable format
    /// </summary>
    public class QuotedPrintableEncoder
    {
        //
        // Characters not to encode are as follows:
        //		0x21 - 0x3c
        //		0x3e - 0x7e
        //
        /// <summary>
        /// Encodes a string
        /// </summary>
        /// <param name="Input">Input string to encode</param>
        /// <returns>Encoded string</returns>
        public static string Encode(string Input)
        {
            // Capacity allows for about one sixteenth extra length from escapes.
            var sb = new StringBuilder(Input.Length + (Input.Length / 16));

            int i = 0, len = 0;
            bool check = false;
            for (i = 0; i < Input.Length; i++)
            {
                bool check2;
                char ch = Input[i];
                // The previous character was a CR; a following LF turns the pair into a CRLF line
                // break, and anything else writes the CR as =0A.
                if (check)
                {
                    if (ch == '\n')
                    {
                        // A space at the end of a line is written as =20 so that it is not lost as
                        // trailing whitespace.
                        if (sb.Length > 0 && sb[sb.Length - 1] == ' ')
                        {
                            sb.Remove(sb.Length - 1, 1);
                            sb.Append("=20");
                        }
                        sb.Append("\r\n");
                        len = 0;
                    }
                    else
                    {
                        if (len > 75)
                        {
                            sb.Append("=\n");
                            len = 0;
                        }
                        sb.Append("=0A");
                        len += 3;
                        i--;
                    }
                    check = false;
                }
                else if (!(check = ch == '\r'))
                {
                    // Printable ASCII from '!' to '~' except '=' is written as is.
                    check2 = ((ch >= '!') && (ch <= '<')) || ((ch >= '>') && ((ch <= '~')));
                    // Adds a soft break before column 75, or before 73 when a three-character
                    // escape may follow, to keep encoded lines short.
                    if ((len >= 75) || (!check2 && (len >= 73))) //if over our line idea or if non-special and over 73
                    {
                        sb.Append("=\r\n");
                        len = 0;
                    }
                    if (check2)
                    {
                        sb.Append(ch);
                        len++;
                    }
                    else
                    {
                        // Space and tab are written literally, except when at or past column 75,
                        // where they are escaped.
                        if (len < 75)
                        {
                            if ((ch == ' ') || (ch == '\t'))
                            {
                                sb.Append(ch);
                                len++;
                                continue;
                            }
                        }
                        // Each byte of the char in UTF-8 is encoded, e.g. 'é' becomes =C3=A9; a
                        // surrogate pair is encoded as the one character it stands for.
                        int count = char.IsSurrogatePair(Input, i) ? 2 : 1;
                        foreach (byte byte_ch in Encoding.UTF8.GetBytes(Input.ToCharArray(i, count)))
                        {
                            if (len >= 73)
                            {
                                sb.Append("=\r\n");
                                len = 0;
                            }
                            sb.Append('=');
                            sb.Append(base16[byte_ch >> 4]);
                            sb.Append(base16[byte_ch & 15]);
                            len += 3;
                        }
                        i += count - 1;
                    }
                }
            }

            // The output always ends with CRLF, including for empty input.
            sb.Append("\r\n");
            return sb.ToString();
        } 

        //
        // Maps 0-15 to their corresponding Hex representations
        //
        private static char[] base16 = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
    }
}
