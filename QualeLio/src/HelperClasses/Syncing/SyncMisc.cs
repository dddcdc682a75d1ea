using System;
using System.Text;
using System.IO;
using System.Data;
using System.Collections;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using System.Web.Services;
using System.Security.Cryptography;

namespace QualeLio.HelperClasses.Syncing
{
    /// <summary>
    /// Holds misc syncing tools
    /// </summary>
    public class SyncMisc
    {
        public static string Decrypt(string text, string password)
        {
            byte[] cipherBytes = Convert.FromBase64String(text);
            byte[] saltBytes = new byte[8];

            System.Security.Cryptography.DES key = new System.Security.Cryptography.DESCryptoServiceProvider();
            key.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
            key.Mode = System.Security.Cryptography.CipherMode.ECB;

            PasswordDeriveBytes keyGenerator = new PasswordDeriveBytes(password, saltBytes);
            byte[] keyBytes = keyGenerator.CryptDeriveKey("DES", "MD5", 0, saltBytes);
            key.Key = keyBytes;

            ICryptoTransform decryptor = key.CreateDecryptor();

            byte[] plainBytes = PassThrough(cipherBytes, decryptor);

            return System.Text.Encoding.UTF8.GetString(plainBytes);
        }

        private static byte[] PassThrough(byte[] input, ICryptoTransform transformation)
        {
            CryptoStream cs;

            MemoryStream ms = new MemoryStream();
            cs = new CryptoStream(ms, transformation, CryptoStreamMode.Write);
            cs.Write(input, 0, input.Length);
            cs.FlushFinalBlock();
            ms.Seek(0, SeekOrigin.Begin);
            byte[] output = new byte[ms.Length];
            ms.Read(output, 0, (int)ms.Length);
            cs.Close();
            ms.Close();
            return output;
        }


        public static void UpdateCategories(UserData owner, string categories)
        {
            Hashtable ht = new Hashtable();

            //add existing
            string[] exist = RemoteWrapper.GetUsersCategories(owner, owner.EmailAddress);
            foreach (string cat in exist)
            {
                ht[cat.Trim().ToLowerInvariant()] = cat.Trim();
            }

            bool newCats = false;
            foreach (string cat in categories.Split(',', ';'))
            {
                if (cat.Trim().Length >= 1 && !ht.ContainsKey(cat.Trim().ToLowerInvariant()))
                {
                    newCats = true;
                    ht[cat.Trim().ToLowerInvariant()] = cat.Trim();
                }
            }

            if (newCats)
            {
                ArrayList list = new ArrayList(ht.Values);
                RemoteWrapper.SetUsersCategories(owner, owner.EmailAddress, list.ToArray(typeof(string)) as string[]);
            }
        }
    }
}
