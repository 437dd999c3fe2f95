using System;
using System.Security.Cryptography;
using System.Text;

namespace Ixvalia.Pni.Utilities
{
    public static class PersisenceUtils
    {
        /// <summary>
        /// Returns Base64 of SHA-256 over the password bytes then the salt bytes, with the salt
        /// appended again. A 16-byte salt gives 32+16=48 bytes, which is 64 characters. A null
        /// argument throws ArgumentNullException.
        /// </summary>
        public static string CalculateHash(string passwordPlainText, string saltString)
        {
            // Convert salt string into a byte array
            byte[] saltInBytes = Encoding.UTF8.GetBytes(saltString);

            // Convert our plaintext string into a byte array
            byte[] messageInBytes = Encoding.UTF8.GetBytes(passwordPlainText);

            // Array to hold the byte input to hash
            byte[] unhashedCombined = new byte[messageInBytes.Length + saltInBytes.Length];

            // Password first, then salt. Swapping the order changes every stored hash.
            for (int i = 0; i < messageInBytes.Length; i++)
                unhashedCombined[i] = messageInBytes[i];

            for (int i = 0; i < saltInBytes.Length; i++)
                unhashedCombined[messageInBytes.Length + i] = saltInBytes[i];

            // The returned result
            string hashedResultBase64 = string.Empty;

            // Use SHA256 to create the hash from unhashed SHA256Managed
            using (var hasher = new SHA256Managed())
            {
                // Create the hashed byte array from the plaintext and its salt
                byte[] hashedResult = hasher.ComputeHash(unhashedCombined);

                // Appending the salt keeps it alongside the hash. Comparisons must rebuild the
                // same hash-then-salt layout.
                byte[] doubleHash = new byte[hashedResult.Length + saltInBytes.Length];

                for (int i = 0; i < hashedResult.Length; i++)
                    doubleHash[i] = hashedResult[i];

                for (int i = 0; i < saltInBytes.Length; i++)
                    doubleHash[hashedResult.Length + i] = saltInBytes[i];

                hashedResultBase64 = Convert.ToBase64String(doubleHash);
            }

            return hashedResultBase64;
        }
    }
}
