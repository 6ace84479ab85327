// Stand-in for the Windows Runtime (see README.md): buffers in base64, hex and text, hashing, RSA
// PKCS#1 v1.5 signatures with SHA-256 and AES-CBC with PKCS#7 padding, done by .NET's own crypto.
using System;
using System.Security.Cryptography;
using System.Text;
using Windows.Storage.Streams;
using Buffer = Windows.Storage.Streams.Buffer;

namespace Windows.Security.Cryptography
{
    /// <summary>
    /// Only Utf8 is defined here; Windows also has Utf16LE and Utf16BE.
    /// </summary>
    public enum BinaryStringEncoding
    {
        Utf8
    }

    public static class CryptographicBuffer
    {
        private static readonly Encoding STRICT_UTF8 = new UTF8Encoding(false, true);

        public static IBuffer DecodeFromBase64String(string value)
        {
            return new Buffer(Convert.FromBase64String(value));
        }

        public static string EncodeToBase64String(IBuffer buffer)
        {
            return Convert.ToBase64String(Buffer.ToArray(buffer));
        }

        public static string EncodeToHexString(IBuffer buffer)
        {
            return Convert.ToHexStringLower(Buffer.ToArray(buffer));
        }

        public static IBuffer GenerateRandom(uint length)
        {
            return new Buffer(RandomNumberGenerator.GetBytes((int)length));
        }

        /// <summary>
        /// The encoding argument is ignored and UTF-8 is always used.
        /// </summary>
        public static IBuffer ConvertStringToBinary(string value, BinaryStringEncoding encoding)
        {
            return new Buffer(STRICT_UTF8.GetBytes(value));
        }

        public static string ConvertBinaryToString(BinaryStringEncoding encoding, IBuffer buffer)
        {
            return STRICT_UTF8.GetString(Buffer.ToArray(buffer));
        }

        public static IBuffer CreateFromByteArray(byte[] value)
        {
            return new Buffer((byte[])value.Clone());
        }

        public static void CopyToByteArray(IBuffer buffer, out byte[] value)
        {
            value = Buffer.ToArray(buffer);
        }
    }
}

namespace Windows.Security.Cryptography.Core
{
    /// <summary>
    /// Only Sha256 is named here; Windows also names Md5, Sha1, Sha384 and Sha512.
    /// </summary>
    public static class HashAlgorithmNames
    {
        public static string Sha256
        {
            get { return "SHA256"; }
        }
    }

    public sealed class HashAlgorithmProvider
    {
        private readonly HashAlgorithmName name;

        private HashAlgorithmProvider(HashAlgorithmName name)
        {
            this.name = name;
        }

        /// <summary>
        /// An unknown name is accepted here and only fails once CreateHash runs, while Windows
        /// rejects it in OpenAlgorithm.
        /// </summary>
        public static HashAlgorithmProvider OpenAlgorithm(string algorithm)
        {
            return new HashAlgorithmProvider(new HashAlgorithmName(algorithm.ToUpperInvariant()));
        }

        public CryptographicHash CreateHash()
        {
            return new CryptographicHash(IncrementalHash.CreateHash(name));
        }

        public IBuffer HashData(IBuffer data)
        {
            CryptographicHash hash = CreateHash();
            hash.Append(data);
            return hash.GetValueAndReset();
        }
    }

    public sealed class CryptographicHash
    {
        private readonly IncrementalHash hash;

        internal CryptographicHash(IncrementalHash hash)
        {
            this.hash = hash;
        }

        public void Append(IBuffer data)
        {
            lock (hash) { hash.AppendData(Buffer.ToArray(data)); }
        }

        public IBuffer GetValueAndReset()
        {
            lock (hash) { return new Buffer(hash.GetHashAndReset()); }
        }
    }

    public static class AsymmetricAlgorithmNames
    {
        public static string RsaSignPkcs1Sha256
        {
            get { return "RSASIGN_PKCS1_SHA256"; }
        }
    }

    public sealed class AsymmetricKeyAlgorithmProvider
    {
        private AsymmetricKeyAlgorithmProvider()
        {
        }

        /// <summary>
        /// Only RSASIGN_PKCS1_SHA256 opens here; any other name throws NotSupportedException,
        /// though Windows supports many RSA and ECDSA algorithms.
        /// </summary>
        public static AsymmetricKeyAlgorithmProvider OpenAlgorithm(string algorithm)
        {
            if (algorithm != AsymmetricAlgorithmNames.RsaSignPkcs1Sha256)
            {
                throw new NotSupportedException(algorithm);
            }
            return new AsymmetricKeyAlgorithmProvider();
        }

        public CryptographicKey CreateKeyPair(uint keySize)
        {
            return new CryptographicKey(RSA.Create((int)keySize), null);
        }

        // The key blob is a PKCS#8 private key, as CryptographicKey.Export gives it.
        public CryptographicKey ImportKeyPair(IBuffer keyBlob)
        {
            RSA rsa = RSA.Create();
            rsa.ImportPkcs8PrivateKey(Buffer.ToArray(keyBlob), out _);
            return new CryptographicKey(rsa, null);
        }
    }

    public static class SymmetricAlgorithmNames
    {
        public static string AesCbcPkcs7
        {
            get { return "AES_CBC_PKCS7"; }
        }
    }

    public sealed class SymmetricKeyAlgorithmProvider
    {
        private SymmetricKeyAlgorithmProvider()
        {
        }

        /// <summary>
        /// Only AES_CBC_PKCS7 opens here; other names, such as the ECB or GCM modes Windows offers,
        /// throw NotSupportedException.
        /// </summary>
        public static SymmetricKeyAlgorithmProvider OpenAlgorithm(string algorithm)
        {
            if (algorithm != SymmetricAlgorithmNames.AesCbcPkcs7)
            {
                throw new NotSupportedException(algorithm);
            }
            return new SymmetricKeyAlgorithmProvider();
        }

        public uint BlockLength
        {
            get { return 16; }
        }

        public CryptographicKey CreateSymmetricKey(IBuffer keyMaterial)
        {
            return new CryptographicKey(null, Buffer.ToArray(keyMaterial));
        }
    }

    public sealed class CryptographicKey
    {
        internal CryptographicKey(RSA rsa, byte[] secret)
        {
            Rsa = rsa;
            Secret = secret;
        }

        internal RSA Rsa { get; }

        internal byte[] Secret { get; }

        public IBuffer Export()
        {
            return new Buffer(Rsa.ExportPkcs8PrivateKey());
        }

        // An X.509 SubjectPublicKeyInfo in DER.
        public IBuffer ExportPublicKey()
        {
            return new Buffer(Rsa.ExportSubjectPublicKeyInfo());
        }
    }

    public static class CryptographicEngine
    {
        public static IBuffer Sign(CryptographicKey key, IBuffer data)
        {
            return new Buffer(key.Rsa.SignData(Buffer.ToArray(data), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        public static IBuffer Encrypt(CryptographicKey key, IBuffer data, IBuffer iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key.Secret;
                return new Buffer(aes.EncryptCbc(Buffer.ToArray(data), Buffer.ToArray(iv), PaddingMode.PKCS7));
            }
        }

        public static IBuffer Decrypt(CryptographicKey key, IBuffer data, IBuffer iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key.Secret;
                return new Buffer(aes.DecryptCbc(Buffer.ToArray(data), Buffer.ToArray(iv), PaddingMode.PKCS7));
            }
        }
    }
}
