/*
 * Encrypts and decrypts strings with TripleDES, using the MD5 hash of a fixed string literal as
 * the key so that both methods use the same key; ciphertext is carried as Base64.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace JallaTia.Classes
{
    public class BackupManagerMD5
    {
        public static string EncryptString(string Message)
        {
            //****** Encrypt With TripleDES Using An MD5-Derived Key *******//

            byte[] Results;
            System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();
            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
            // MD5 yields 16 bytes, which TripleDES accepts as a two-part key.
            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes("YOUR_ENCRYPTION_KEY"));

            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();

            TDESAlgorithm.Key = TDESKey;
            // ECB with PKCS7 padding needs no IV, so the output depends only on the key and the
            // message: equal inputs give equal Base64 strings.
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;


            byte[] DataToEncrypt = UTF8.GetBytes(Message);

            try
            {
                ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                Results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
            }
            finally
            {
                // Clear runs in finally, so the key material is released even if the transform
                // throws.
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }
            return Convert.ToBase64String(Results);
        }

        public static string DecryptString(string Message)
        {
            //*****Decryption With TripleDES Using An MD5-Derived Key****//

            byte[] Results;
            System.Text.UTF8Encoding UTF8 = new System.Text.UTF8Encoding();
            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes("YOUR_ENCRYPTION_KEY"));

            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();
            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;

            // Base64 decoding runs before the try, so malformed input throws FormatException here.
            // A well-formed string not produced by EncryptString usually fails in
            // TransformFinalBlock with a CryptographicException when the padding check fails.
            byte[] DataToDecrypt = Convert.FromBase64String(Message);
            try
            {
                ICryptoTransform Decryptor = TDESAlgorithm.CreateDecryptor();
                Results = Decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }
            return UTF8.GetString(Results);
        }
    }
}
