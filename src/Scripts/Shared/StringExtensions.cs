/*
 * Provides the string check and keyed hashing used around registration. IsAlphaNum validates
 * names, and GenerateMD5Hash makes the checksums attached to requests and compared against server
 * replies.
 */
using System.Security.Cryptography;
using System.Linq;
using System;
using System.Text;

public static class StringExtensions
{
        //------------------------
        // Checks if a given string is contains only alphanumerical characters
        //------------------------
        public static bool IsAlphaNum(this string str)
        {
                if (string.IsNullOrEmpty(str))
                {
                        return false;
                }

                // char.IsLetter and char.IsNumber accept any Unicode letter or number, so a name
                // such as é1ab passes too.
                return str.ToCharArray().All(c => char.IsLetter(c) || char.IsNumber(c));
        }
        
        //------------------------
        // Creates a keyed MD5 (HMAC) hash
        //------------------------
        public static string GenerateMD5Hash(this string value, string key)
        {
                var encoding = new UTF8Encoding();
                var valueBytes = encoding.GetBytes(value);
                var keyBytes = encoding.GetBytes(key);

                var hmac = new HMACMD5(keyBytes);
                var hash = hmac.ComputeHash(valueBytes);
                // The 16-byte MD5 digest always becomes a 24-character Base64 string.
                var hashString = Convert.ToBase64String(hash);
                return hashString;
        }
}
