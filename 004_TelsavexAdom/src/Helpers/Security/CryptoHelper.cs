/*
 * Encrypts and decrypts Unicode strings with Rijndael and carries the ciphertext as Base64. Both
 * methods turn the text key into a key and IV through PasswordDeriveBytes, salted with the ASCII
 * digits of the key's length. Because of this, a string encrypted with one key decrypts only with
 * that same key. EncryptString throws on null input, while DecryptString returns null for null
 * input and logs any failure through LogHelper before returning null.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Telsavex.ADOM.Common.Helpers.Security
{
    public static class CryptoHelper
    {
        public static string EncryptString(string InputText, string key)
        {

            if (InputText == null) { throw new ArgumentNullException("InputText"); }

            string Password = key;

            // Set up the encryption objects
            RijndaelManaged RijndaelCipher = new RijndaelManaged();
            byte[] PlainText = Encoding.Unicode.GetBytes(InputText);
            // The salt is the key length written as decimal text, so a 12-character key gives the
            // ASCII bytes of "12"; a null key throws here.
            byte[] Salt = Encoding.ASCII.GetBytes(key.Length.ToString());

            PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
            // Key and IV come from successive GetBytes calls on one PasswordDeriveBytes: the first
            // 32 bytes become the key and the next 16 the IV, and DecryptString must request them
            // in the same order.
            ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));

            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(PlainText, 0, PlainText.Length);
            // FlushFinalBlock writes the padded last block, so the memory stream must be read only
            // after it.
            cryptoStream.FlushFinalBlock();
            byte[] CipherBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();

            string EncryptedData = Convert.ToBase64String(CipherBytes);
            return EncryptedData;
        }

        public static string DecryptString(string inputText, string key)
        {
            try
            {
                if (inputText == null) {return null; }

                string PassPhrase = key;

                RijndaelManaged RijndaelCipher = new RijndaelManaged();
                byte[] EncryptedData = Convert.FromBase64String(inputText);
                byte[] Salt = Encoding.ASCII.GetBytes(key.Length.ToString());
                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(PassPhrase, Salt);

                ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
                MemoryStream memoryStream = new MemoryStream(EncryptedData);
                CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);
                // A buffer as long as the ciphertext is enough, because the padded ciphertext is
                // never shorter than the plaintext it decodes to.
                byte[] plainText = new byte[EncryptedData.Length];

                int DecryptedCount = cryptoStream.Read(plainText, 0, plainText.Length);
                memoryStream.Close();
                cryptoStream.Close();

                // Only the first DecryptedCount bytes are decoded, which drops the unused tail of
                // the oversized buffer.
                string DecryptedData = Encoding.Unicode.GetString(plainText, 0, DecryptedCount);
                return DecryptedData;
            }
            catch (Exception e)
            {
                // Failures such as invalid Base64, a null key, or a padding error from a wrong key
                // are logged and reported as null.
                Telsavex.ADOM.Common.LogHelper.LogError(e);
                return null;
            }
        }
    }
}
