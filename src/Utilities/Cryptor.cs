/*
 * Encrypts short strings for the local date and version files with Rijndael. The key is derived
 * through Rfc2898DeriveBytes from GLB.SharedSecret and GLB.Salt. The output is Base64 of a 4-byte
 * IV length, the IV, then the ciphertext, and DecryptString reads it back with ReadByteArray.
 * Because the key depends on the processor ID, a file written where that ID differs fails to
 * decrypt, and Load then deletes it.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace MelroLia.Utilities
{
    public static class Cryptor
    {
        #region Methods
        public static string EncryptString(string plainText)
        {
            // Empty input throws, so seeded values like FirstDate must be non-empty.
            if (String.IsNullOrEmpty(plainText))
                throw new Exception("1");

            ICryptoTransform encryptor;
            CryptoStreamMode mode = CryptoStreamMode.Write;

            Rfc2898DeriveBytes pdb;

            MemoryStream memoryStream = new MemoryStream();
            RijndaelManaged rm = new RijndaelManaged();

            try
            {
                byte[] salt = GLB.Salt;

                string secret = GLB.SharedSecret;
                pdb = new Rfc2898DeriveBytes(secret, salt);

                //Create Rijndael alg. and set IV and key
                rm.Key = pdb.GetBytes(rm.KeySize / 8);
                // The key length is KeySize / 8, which is 32 bytes at the default 256 bits. The IV
                // is the random one RijndaelManaged generates, so the same text encrypts
                // differently each time.
                encryptor = rm.CreateEncryptor(rm.Key, rm.IV);

                //byte array is needed to store IV size
                byte[] ivLength = BitConverter.GetBytes(rm.IV.Length);

                // BitConverter uses machine byte order; a 16-byte IV gives 10 00 00 00 on
                // little-endian hardware.
                memoryStream.Write(ivLength, 0, 4);
                memoryStream.Write(rm.IV, 0, rm.IV.Length);

                CryptoStream cryptoStream =
                    new CryptoStream(memoryStream, encryptor, mode);

                StreamWriter writer = new StreamWriter(cryptoStream);
                writer.Write(plainText);

                // Closing the writer flushes the final padded block and closes the MemoryStream.
                // ToArray still works on a closed MemoryStream.
                writer.Close();
                cryptoStream.Close();

                return Convert.ToBase64String(memoryStream.ToArray());
            }
            finally
            {
                //free resources from RijndaelManaged object
                if (rm != null)
                    rm.Clear();
            }
        }

        public static string DecryptString(string cipherText)
        {
            if (String.IsNullOrEmpty(cipherText))
                throw new Exception("2");

            RijndaelManaged rm = new RijndaelManaged();

            ICryptoTransform decryptor;
            CryptoStreamMode mode = CryptoStreamMode.Read;

            Rfc2898DeriveBytes pdb;

            StreamReader reader;

            CryptoStream cryptoStream;
            MemoryStream memoryStream = new MemoryStream();
            try
            {
                byte[] salt = GLB.Salt;

                string secret = GLB.SharedSecret;
                pdb = new Rfc2898DeriveBytes(secret, salt);

                // Text that is not valid Base64 throws a FormatException here.
                byte[] encryptedData = Convert.FromBase64String(cipherText);
                memoryStream = new MemoryStream(encryptedData);

                //Create RijndaelManaged and bind IV and key
                rm.Key = pdb.GetBytes(rm.KeySize / 8);
                // The IV prefix must be consumed first so that the CryptoStream starts reading at
                // the ciphertext.
                rm.IV = ReadByteArray(memoryStream);
                decryptor = rm.CreateDecryptor(rm.Key, rm.IV);

                cryptoStream = new CryptoStream(memoryStream, decryptor, mode);
                reader = new StreamReader(cryptoStream);

                string decryptedData = reader.ReadToEnd();

                reader.Close();
                cryptoStream.Close();

                return decryptedData;
            }
            finally
            {
                //free resources from RijndaelManaged object
                if (rm != null)
                    rm.Clear();
            }
        }
        /// <summary>
        /// Reads the 4-byte length, then exactly that many bytes; a short read at either step
        /// throws. For example, a prefix of 16 reads a 16-byte IV.
        /// </summary>
        private static byte[] ReadByteArray(System.IO.Stream s)
        {
            byte[] lengthBuffer = new byte[4];
            byte[] outBuffer;

            int tempRead = s.Read(lengthBuffer, 0, 4);
            if (tempRead != lengthBuffer.Length)
                throw new Exception("3");

            outBuffer = new byte[BitConverter.ToInt32(lengthBuffer, 0)];
            int bytesRead = s.Read(outBuffer, 0, outBuffer.Length);

            if (bytesRead != outBuffer.Length)
                throw new Exception("4");

            return outBuffer;
        }
        public static string GetSharedSecret()
        {
            return LocalInfo.ProcessorID();
        }
        /// <summary>
        /// Returns lowercase hex without dashes, 96 characters for SHA-384's 48 bytes. Empty input
        /// gives null.
        /// </summary>
        public static string GetSHA384Hash(string textToHash)
        {
            if (textToHash == "" || textToHash.Length == 0)
                return null;

            SHA384 hasher = new SHA384CryptoServiceProvider();

            byte[] bytesToHash = Converter.GetBytes(textToHash);
            byte[] hash = hasher.ComputeHash(bytesToHash);

            string output = BitConverter.ToString(hash);
            return output.ToLower().Replace("-", null);
        }
        /// <summary>
        /// The salt is the hex digest of the shared secret; GLB stores its 96 characters as UTF-8
        /// bytes.
        /// </summary>
        public static string GetSalt()
        {
            string textToHash = GetSharedSecret();

            string hash = GetSHA384Hash(textToHash);
            return hash;
        }
        #endregion
    }
}
