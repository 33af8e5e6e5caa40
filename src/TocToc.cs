/*
 * Builds the same key suffix on every call from SafeInt arithmetic, hashes UTF-8 text to lowercase
 * hex MD5, and compares two hash strings with ordinal equality. SecurePlayerPrefs uses all three.
 */
using System.Text;
using System.Security.Cryptography;

using System;

public class TocToc
{
   
   static readonly SafeInt toc = new SafeInt( 530582921 );

   public static string GetToc()
   {     
      return "1)_3a" + toc/4756 + "w" + (toc - 1093432) + "(*^&";
   }

   public static string Md5Sum(string strToEncrypt)
   {
      UTF8Encoding ue = new UTF8Encoding();
      byte[] bytes = ue.GetBytes(strToEncrypt);
      
      using MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
      byte[] hashBytes = md5.ComputeHash(bytes);

      string hashString = string.Empty;

      for (int i = 0; i < hashBytes.Length; i++)
      {
         // Each byte becomes two hex digits, so 16 bytes give 32 characters.
         hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
      }
            
      return hashString.PadLeft(32, '0');
   }

   public static bool CompareHashes(string a, string b)
   {
      return a.Equals(b);
   }
}
