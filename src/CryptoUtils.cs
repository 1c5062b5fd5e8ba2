using UnityEngine;
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

public class CryptoUtils
{
    public class Md5Hasher
    {
        public static readonly string ModuleName = "Utils.Crypto";

        /// <summary>
        /// Hashes the UTF-8 bytes of input and returns 32 lowercase hex characters, two per byte of
        /// the 16-byte digest. A null input throws from GetBytes.
        /// </summary>
        public static string ComputeMd5Hex(string input)
        {
            string alt = String.Empty;
            using (MD5 md5Hash = MD5.Create()) {
                // Convert the input string to a byte array and compute the hash.
                byte[] data = md5Hash.ComputeHash (System.Text.Encoding.UTF8.GetBytes (input));

                // Create a new Stringbuilder to collect the bytes
                // and create a string.
                StringBuilder sBuilder = new StringBuilder ();

                // Loop through each byte of the hashed data 
                // and format each one as a hexadecimal string.
                for (int i = 0; i < data.Length; i++) {
                    // x2 pads each byte to two lowercase digits, so 10 becomes 0a and the length
                    // stays fixed.
                    sBuilder.Append (data [i].ToString ("x2"));
                }

                // Return the hexadecimal string.
                alt = sBuilder.ToString ();
            }

            return alt;
        }
    }
}
