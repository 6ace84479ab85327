/*
 * Encrypts and decrypts text with a password; WLDeviceAuthManager uses it to protect the RSA keys
 * it stores. Encrypt and Decrypt derive the same AES key from the password through createKey. The
 * IV travels at the front of the output, so Decrypt needs only the base64 text and the same
 * password.
 */
using System;
using Windows.Foundation;
using Windows.Foundation.Metadata;
using System.Linq;
using System.Runtime.InteropServices;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;

namespace SoltaLix {
    [MarshalingBehavior(MarshalingType.Agile)]
    [Threading(ThreadingModel.Both)]
    [Static(typeof(IEncryptionProviderStatic), 0x1000000u)]
    [Version(0x1000000)]
    public sealed class EncryptionProvider : IEncryptionProviderClass, IStringable {
        /// <summary>
        /// Reverses Encrypt: takes the IV from the front of the decoded input. Another password
        /// fails on the padding or on the text's UTF-8.
        /// </summary>
        public static string Decrypt([In] string input, [In] string password)
        {
            SymmetricKeyAlgorithmProvider aes = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmNames.AesCbcPkcs7);
            byte[] data;
            CryptographicBuffer.CopyToByteArray(CryptographicBuffer.DecodeFromBase64String(input), out data);
            // The AES block length is 16 bytes, so the first 16 decoded bytes are the IV and the
            // rest is ciphertext; text that decodes to 16 bytes or fewer leaves no ciphertext and
            // cannot be decrypted.
            IBuffer iv = CryptographicBuffer.CreateFromByteArray(data.Take((int)aes.BlockLength).ToArray());
            IBuffer encrypted = CryptographicBuffer.CreateFromByteArray(data.Skip((int)aes.BlockLength).ToArray());
            IBuffer decrypted = CryptographicEngine.Decrypt(createKey(aes, password), encrypted, iv);
            return CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, decrypted);
        }

        /// <summary>
        /// AES-CBC with PKCS#7 padding under the SHA-256 of the password, with a random IV; gives
        /// base64 of the IV followed by the ciphertext.
        /// </summary>
        public static string Encrypt([In] string input, [In] string password)
        {
            SymmetricKeyAlgorithmProvider aes = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmNames.AesCbcPkcs7);
            // A fresh random IV on each call means the same input and password give different
            // output every time.
            IBuffer iv = CryptographicBuffer.GenerateRandom(aes.BlockLength);
            // Example: "hi" is 2 UTF-8 bytes, which PKCS#7 pads to one 16-byte block, so IV plus
            // ciphertext is 32 bytes and the base64 output is 44 characters.
            IBuffer plain = CryptographicBuffer.ConvertStringToBinary(input, BinaryStringEncoding.Utf8);
            byte[] ivBytes, encryptedBytes;
            CryptographicBuffer.CopyToByteArray(iv, out ivBytes);
            CryptographicBuffer.CopyToByteArray(CryptographicEngine.Encrypt(createKey(aes, password), plain, iv), out encryptedBytes);
            return CryptographicBuffer.EncodeToBase64String(CryptographicBuffer.CreateFromByteArray(ivBytes.Concat(encryptedBytes).ToArray()));
        }

        private static CryptographicKey createKey(SymmetricKeyAlgorithmProvider aes, string password)
        {
            HashAlgorithmProvider sha256 = HashAlgorithmProvider.OpenAlgorithm(HashAlgorithmNames.Sha256);
            // SHA-256 always yields 32 bytes, so a password of any length gives an AES-256 key,
            // and equal passwords give equal keys.
            return aes.CreateSymmetricKey(sha256.HashData(CryptographicBuffer.ConvertStringToBinary(password, BinaryStringEncoding.Utf8)));
        }

        /// <summary>
        /// Returns the default object text, which is the type's full name.
        /// </summary>
        string IStringable.ToString()
        {
            return ToString();
        }
    }
}
