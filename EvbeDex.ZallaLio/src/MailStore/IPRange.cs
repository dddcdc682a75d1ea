/*
 * Holds an inclusive IPv4 range, given as two dotted strings, and tests addresses against it. The
 * constructor splits each bound into four integers and throws if either bound cannot be parsed.
 * CheckIP turns each address into one long number so that it can compare a whole address with a
 * single pair of comparisons.
 */
using System;

namespace EvbeDex.ZallaLio.MailStore
{
    public class IPRange
    {
        private int[] ipLowArr = new int[4];
        private string ipLow = "";
        private int[] ipHighArr = new int[4];
        private string ipHigh = "";

        /// <summary>
        /// Each bound must split into exactly four dot-separated parts, and each part must parse
        /// with Convert.ToInt32. Any other input throws a plain Exception, and a conversion failure
        /// is rethrown as the same message.
        /// </summary>
        public IPRange(string ipLow, string ipHigh)
        {
            this.ipLow = ipLow;
            this.ipHigh = ipHigh;

            string[] ipLowCheckArr = ipLow.Split('.');
            string[] ipHighCheckArr = ipHigh.Split('.');
            if (ipLowCheckArr.Length != 4 || ipHighCheckArr.Length != 4)
                throw new Exception("Invalid ip address");
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    ipLowArr[i] = Convert.ToInt32(ipLowCheckArr[i]);
                    ipHighArr[i] = Convert.ToInt32(ipHighCheckArr[i]);
                }
            }
            catch
            {
                throw new Exception("Invalid ip address");
            }
        }

        public override string ToString()
        {
            return ipLow + " to " + ipHigh;
        }

        /// <summary>
        /// Unlike the constructor, this overload reports bad input by returning false and never
        /// throws on a wrong part count or a non-numeric part.
        /// </summary>
        public bool CheckIP(string ip)
        {
            string[] ipCheckArr = ip.Split('.');
            int[] ipCheck = new int[4];
            if (ipCheckArr.Length != 4)
                return false;
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    ipCheck[i] = Convert.ToInt32(ipCheckArr[i]);
                }
            }
            catch
            {
                return false;
            }
            return CheckIP(ipCheck);
        }

        public bool CheckIP(int[] ipCheckArr)
        {
            if (ipCheckArr.Length != 4)
                return false;
            long num1 = ipLowArr[0];
            long num2 = ipHighArr[0];
            long num3 = ipCheckArr[0];
            for (int i = 1; i < 4; i++)
            {
                num1 = num1 * 1000 + ipLowArr[i];
                num2 = num2 * 1000 + ipHighArr[i];
                num3 = num3 * 1000 + ipCheckArr[i];
            }
            // Both ends are inclusive, so an address equal to either bound returns true.
            if (num3 >= num1 && num3 <= num2)
                return true;
            return false;
        }
    }
}
