using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace MelroLia.FileSecurity.Networking
{
    class Crypto
    {
        #region Encrypt

        /// <param name="clearData">Array that contain data to be encrypted</param>
        /// <param name="Key">Key to be used while encrypting</param>
        public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            // Rijndael.Create() defaults to a 128-bit block, CBC mode and PKCS7 padding, so IV
            // must be 16 bytes and Key 16, 24 or 32 bytes.
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();

            //Include key For encrypt
            alg.Key = Key;

            //Include IV For encrypt
            alg.IV = IV;

            //Make the data that encrypted
            CryptoStream cs = new CryptoStream
                (ms, alg.CreateEncryptor(), CryptoStreamMode.Write);

            //Write the data
            cs.Write(clearData, 0, clearData.Length);

            //Close the write
            cs.Close();

            //Convert the encrypted value into the array
            byte[] encryptedData = ms.ToArray();
            return (encryptedData);
        }

        /// <param name="clearText">String that contain the data to be encrypted</param>
        /// <param name="Password">Password to the encrypted</param>
        public static string Encrypt(string clearText, string Password)
        {
            // Encoding.Unicode is UTF-16LE at two bytes per char; the string Decrypt must decode
            // with the same encoding.
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);

            // Every overload uses the same salt bytes, so the same password always yields the same
            // key and IV; these bytes must match across all overloads and both peers.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password,
                 new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06,
                              0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });

            // The two GetBytes calls read one derived stream in turn: the first 32 bytes are the
            // key and the next 16 the IV. Swapping or resizing them changes both values and breaks
            // compatibility with existing ciphertext.
            byte[] encryptedData =
                Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            // Base64 makes the result text-safe; 32 cipher bytes become 44 characters.
            return Convert.ToBase64String(encryptedData);

        }

        /// <param name="clearData">Array that contain the data to be encrypted</param>
        /// <param name="Password">Password to the encrypted</param>
        public static byte[] Encrypt(byte[] clearData, string Password)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password,
                    new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06,
                                0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });

            //Make the key and ivVector that encrypted
            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        /// <summary>
        /// Make the encrypted file
        /// </summary>
        /// <param name="fileIn">File that want to encrypt</param>
        /// <param name="fileOut">Path for save encrypted file</param>
        /// <param name="Password">Password used for encryption</param>
        public static void Encrypt(string fileIn, string fileOut, string Password)
        {
            // fsOut is opened with Create, so an existing output file is truncated, even when
            // fileIn and fileOut name the same path.
            FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);

            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password,
                new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06,
                             0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });

            //Declare variable for Rijndael
            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);

            CryptoStream cs = new CryptoStream
                (fsOut, alg.CreateEncryptor(), CryptoStreamMode.Write);

            int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];
            int bytesRead;

            // The final pass reads 0 bytes and writes nothing, which ends the loop.
            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);


            } while (bytesRead != 0);

            //Close CryptoStream
            cs.Close();

            //Close FileStream
            fsIn.Close();
        }

        #endregion

        #region Decrypt
        /// <summary>
        /// Decrypt data
        /// </summary>
        /// <param name="cipherData">Data to be decrypted</param>
        /// <param name="Key">Key used for decrypting</param>
        /// <param name="IV">IV used for decrypting</param>
        public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            // Decrypt takes the same Rijndael defaults, so Key and IV must equal those used to
            // encrypt.
            MemoryStream ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();

            //Include key For decrypt
            alg.Key = Key;

            //Include IV for decrypt
            alg.IV = IV;

            //Make the data that decrypted
            CryptoStream cs = new CryptoStream
                (ms, alg.CreateDecryptor(), CryptoStreamMode.Write);

            //Write the data
            cs.Write(cipherData, 0, cipherData.Length);

            //Close the write
            cs.Close();
            byte[] decryptedData = ms.ToArray();
            return decryptedData;
        }

        /// <param name="cipherText">String that want decrypt</param>
        /// <param name="Password">String password that want decrypted</param>
        public static string Decrypt(string cipherText, string Password)
        {
            //Convert the data into the array
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            //Declare variable for key derivation
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password,
                new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06,
                             0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });

            byte[] decryptedData =
                Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));

            // Must mirror Encoding.Unicode in the string Encrypt overload.
            return Encoding.Unicode.GetString(decryptedData);

        }

        /// <param name="cipherData">Array that contain data that want to decrypt</param>
        /// <param name="Password">Password used for decrypting</param>
        public static byte[] Decrypt(byte[] cipherData, string Password)
        {
            //Declare variable for key derivation
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password,
                new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06,
                             0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });

            //Make Key, IV
            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        /// <param name="fileIn">File that want to decrypt</param>
        /// <param name="fileOut">Path for place the decrypted file</param>
        /// <param name="Password">Password used for decrypting file</param>
        public static void Decrypt(string fileIn, string fileOut, string Password)
        {
            FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);

            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password,
                new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06,
                             0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });

            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);

            CryptoStream cs = new CryptoStream
                (fsOut, alg.CreateDecryptor(), CryptoStreamMode.Write);

            // Ciphertext length is a multiple of 16, so chunks of 4096 split only on block
            // boundaries.
            int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];
            int bytesRead;

            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);

                cs.Write(buffer, 0, bytesRead);

            } while (bytesRead != 0);


            // Padding is checked on Close, so a wrong password throws here after most of fileOut
            // has already been written.
            cs.Close();

            fsIn.Close();
        }
        #endregion

    }
}
