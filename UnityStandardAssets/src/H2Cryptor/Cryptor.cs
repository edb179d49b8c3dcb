/*
 * Encrypts and decrypts only the leading 512 bytes of a byte buffer with Rijndael and copies the
 * remaining bytes unchanged after that block. SetPassword must run first, because EncryptByte and
 * DecryptByte both read the static algorithm it creates. The key and IV come only from the
 * password, so the same password gives the same key and IV again. Encrypt makes the buffer 16
 * bytes longer, and Decrypt expects that layout and removes those bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;


namespace H2Cryptor
{
    internal class Cryptor
    {
        private const int header_size = 512;
        /// <summary>
        /// This is 512 plaintext bytes plus a full 16-byte PKCS7 padding block, which is added
        /// because 512 is already a multiple of the block size.
        /// </summary>
        private const int encrypt_header_size = 528;

        private static Rijndael algorithm = null;

        public static void SetPassword(string strThePassword)
        {
            algorithm = Rijndael.Create();
            Rfc2898DeriveBytes rdb
                = new Rfc2898DeriveBytes(strThePassword, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });

            algorithm.Padding = PaddingMode.PKCS7;
            // The first 32 derived bytes form the key and the next 16 form the IV, so swapping
            // these two lines would change both values and leave earlier output undecryptable.
            algorithm.Key = rdb.GetBytes(32);
            algorithm.IV = rdb.GetBytes(16);
        }

        private static byte[] EncryptByte(byte[] input)
        {
            ICryptoTransform encryptor = algorithm.CreateEncryptor();

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    cs.Write(input, 0, input.Length);
                    // Close flushes the final padded block into ms, and calling ToArray before it
                    // would drop that block.
                    cs.Close();

                    return ms.ToArray();
                }
            }
        }
        private static byte[] DecryptByte(byte[] input)
        {
            ICryptoTransform decryptor = algorithm.CreateDecryptor();

            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                {
                    cs.Write(input, 0, input.Length);
                    cs.Close();

                    return ms.ToArray();
                }
            }
        }

        public static byte[] Encrypt(byte[] inputData)
        {
            // Inputs under 512 bytes make the copy below throw. For example, 1000 bytes give 528
            // encrypted bytes followed by the last 488 plain bytes, 1016 in total.
            byte[] fullData = new byte[inputData.Length + 16];
            byte[] copyHeader = new byte[header_size];

            Buffer.BlockCopy(inputData, 0, copyHeader, 0, header_size);
            byte[] encryptHeader = EncryptByte(copyHeader);

            Buffer.BlockCopy(encryptHeader, 0, fullData, 0, encryptHeader.Length);
            Buffer.BlockCopy(inputData, header_size, fullData, encryptHeader.Length, inputData.Length - header_size);

            return fullData;
        }

        public static byte[] Decrypt(byte[] inputData)
        {
            // Inputs under 528 bytes throw. This reverses the Encrypt example: 1016 bytes give 512
            // decrypted bytes plus 488 copied bytes, 1000 in total.
            byte[] decryptedData = new byte[inputData.Length - 16];
            byte[] copyHeader = new byte[encrypt_header_size];

            Buffer.BlockCopy(inputData, 0, copyHeader, 0, encrypt_header_size);
            byte[] decryptedHeader = DecryptByte(copyHeader);

            Buffer.BlockCopy(decryptedHeader, 0, decryptedData, 0, decryptedHeader.Length);
            Buffer.BlockCopy(inputData, encrypt_header_size, decryptedData, decryptedHeader.Length, inputData.Length - encrypt_header_size);

            return decryptedData;
        }
    }
}
