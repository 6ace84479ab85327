/*
 * Exercises the device-authentication plugin in this process. Key pairs made by signCsr are kept
 * encrypted in LocalSettings, and certificates are saved per alias. Signed output is checked by
 * splitting the dot-separated JWS and verifying its RS256 signature with .NET's RSA. The helpers
 * decode base64url segments, read the public key a CSR carries in its header, and check a
 * signature against that key.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.Storage;
using Xunit;

namespace SoltaLix.Tests
{
    /// <summary>
    /// Jobs 5 to 9: the RSA key's modulus and exponent, the device's keys, CSR, certificate and
    /// signed payloads, and the password encryption that keeps the keys.
    /// </summary>
    public sealed class DeviceAuthTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts after
        /// clearDeviceCertCredentials and never sees a certificate saved by an earlier test.
        /// </summary>
        public DeviceAuthTests()
        {
            TestHost.wait(DeviceAuthPlugin.clearDeviceCertCredentials("application"));
        }

        /// <summary>
        /// Plugin values are JSON text, so a string result arrives quoted and is decoded here once
        /// the status is checked.
        /// </summary>
        private static string valueOf(PluginResult2 result)
        {
            Assert.Equal(ResultCode.OK, result.statusCode);
            return JsonConvert.DeserializeObject<string>(result.value);
        }

        private static byte[] fromUrlSafe(string text)
        {
            // Maps the base64url alphabet back to standard base64. No '=' padding is added, so
            // Convert.FromBase64String only accepts segments that already carry it.
            return Convert.FromBase64String(text.Replace('-', '+').Replace('_', '/'));
        }

        private static JObject headerOf(string jws)
        {
            return JObject.Parse(Encoding.UTF8.GetString(fromUrlSafe(jws.Split('.')[0])));
        }

        private static bool verifies(string jws, RSAParameters key)
        {
            string[] parts = jws.Split('.');
            Assert.Equal(3, parts.Length);
            // RS256 means SHA-256 with PKCS#1 v1.5 padding, signed over the exact text of header,
            // dot and payload as they appear in the token.
            using (RSA rsa = RSA.Create(key))
            {
                return rsa.VerifyData(Encoding.UTF8.GetBytes(parts[0] + "." + parts[1]), fromUrlSafe(parts[2]),
                    HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }

        private static RSAParameters keyOfCsr(string csr)
        {
            // The key comes from the token's own jpk header field, so a passing check shows the
            // CSR is signed by the key it announces.
            JObject jpk = (JObject)headerOf(csr)["jpk"];
            return new RSAParameters { Modulus = fromUrlSafe((string)jpk["mod"]), Exponent = fromUrlSafe((string)jpk["exp"]) };
        }

        [Fact]
        public void modulusAndExponentComeFromThePublicKeyAndNotBase64IsAnError()
        {
            using (RSA rsa = RSA.Create(2048))
            {
                PluginResult2 result = TestHost.wait(OAuthUtilsPlugin.getModulusAndExponent(Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo())));
                JObject modAndExp = JsonConvert.DeserializeObject<JObject>(result.value);
                RSAParameters key = rsa.ExportParameters(false);

                // The plugin answers with standard base64, not base64url, of the big-endian bytes
                // that ExportParameters gives.
                Assert.Equal(Convert.ToBase64String(key.Modulus), (string)modAndExp["modulus"]);
                Assert.Equal(Convert.ToBase64String(key.Exponent), (string)modAndExp["exponent"]);
            }
            Assert.Equal(ResultCode.ERROR, TestHost.wait(OAuthUtilsPlugin.getModulusAndExponent("not base64!")).statusCode);
        }

        [Fact]
        public void signCsrStoresEncryptedKeysAndSignsWithTheKeyInItsHeader()
        {
            Assert.Equal(ResultCode.OK, TestHost.wait(DeviceAuthPlugin.init()).statusCode);
            string csr = valueOf(TestHost.wait(DeviceAuthPlugin.signCsr("{\"cn\":\"dev1\"}", "application")));

            Assert.Equal("RS256", (string)headerOf(csr)["alg"]);
            Assert.Equal("dev1", (string)JObject.Parse(Encoding.UTF8.GetString(fromUrlSafe(csr.Split('.')[1])))["cn"]);
            Assert.True(verifies(csr, keyOfCsr(csr)));

            string storedPublicKey = (string)ApplicationData.Current.LocalSettings.Values["publicKey"];
            using (RSA rsa = RSA.Create())
            {
                // The stored value is ciphertext under WLConsts.PASSWORD. Its plaintext is base64
                // SubjectPublicKeyInfo, whose modulus must match the key in the CSR header.
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(EncryptionProvider.Decrypt(storedPublicKey, WLConsts.PASSWORD)), out _);
                Assert.Equal(keyOfCsr(csr).Modulus, rsa.ExportParameters(false).Modulus);
            }

            string again = valueOf(TestHost.wait(DeviceAuthPlugin.signCsr("{\"cn\":\"dev1\"}", "application")));
            // A second signCsr reuses the stored key pair rather than making a new one, so the
            // modulus stays the same.
            Assert.Equal(keyOfCsr(csr).Modulus, keyOfCsr(again).Modulus);

            PluginResult2 bad = TestHost.wait(DeviceAuthPlugin.signCsr("not json", "application"));
            Assert.Equal(ResultCode.ERROR, bad.statusCode);
        }

        [Fact]
        public void certificateIsSavedUnderTheAppAliasAndCleared()
        {
            Assert.Equal(ResultCode.OK, TestHost.wait(DeviceAuthPlugin.saveCertificate("application", "CERT", "realm")).statusCode);

            Assert.Equal("true", valueOf(TestHost.wait(DeviceAuthPlugin.isCertificateExists("application"))));
            // The certificate text is kept unchanged under "app" plus the configured app id.
            Assert.Equal("CERT", ApplicationData.Current.LocalSettings.Values["app" + WLConfig2.getWLConfig().getAppId()]);
            Assert.Equal("false", valueOf(TestHost.wait(DeviceAuthPlugin.isCertificateExists("other"))));

            TestHost.wait(DeviceAuthPlugin.clearDeviceCertCredentials("application"));
            Assert.Equal("false", valueOf(TestHost.wait(DeviceAuthPlugin.isCertificateExists("application"))));
        }

        [Fact]
        public void signDeviceAuthSignsWithX5cWhenProvisioningIsOnAndGivesThePayloadWhenOff()
        {
            RSAParameters key = keyOfCsr(valueOf(TestHost.wait(DeviceAuthPlugin.signCsr("{}", "application"))));
            TestHost.wait(DeviceAuthPlugin.saveCertificate("application", "CERT", "realm"));

            // With the flag "true", the payload is wrapped in a JWS whose x5c header holds the
            // saved certificate and whose signature verifies with the CSR's key.
            string signed = valueOf(TestHost.wait(DeviceAuthPlugin.signDeviceAuth("{\"a\":1}", "application", "true")));
            Assert.Equal("CERT", (string)headerOf(signed)["x5c"]);
            Assert.True(verifies(signed, key));

            // With "false", the payload comes back exactly as given, unsigned.
            Assert.Equal("{\"a\":1}", valueOf(TestHost.wait(DeviceAuthPlugin.signDeviceAuth("{\"a\":1}", "application", "false"))));
        }

        [Fact]
        public void signDeviceAuthWithoutCertificateOrWithANonBooleanFlagIsAnError()
        {
            TestHost.wait(DeviceAuthPlugin.signCsr("{}", "application"));
            // The constructor has cleared the certificate, so this call has keys but no
            // certificate.
            PluginResult2 noCertificate = TestHost.wait(DeviceAuthPlugin.signDeviceAuth("{}", "application", "true"));
            TestHost.wait(DeviceAuthPlugin.saveCertificate("application", "CERT", "realm"));
            PluginResult2 notBoolean = TestHost.wait(DeviceAuthPlugin.signDeviceAuth("{}", "application", "yes"));

            foreach (PluginResult2 result in new[] { noCertificate, notBoolean })
            {
                Assert.Equal(ResultCode.ERROR, result.statusCode);
                // Both failures give the same fixed value, so a caller cannot tell them apart.
                Assert.Equal("result:error", JsonConvert.DeserializeObject<string>(result.value));
            }
        }

        [Fact]
        public void decryptGivesTheTextBackOnlyWithThePassword()
        {
            string encrypted = EncryptionProvider.Encrypt("secret text", "pw");

            // Encrypting the same text twice gives different output, so ciphertexts cannot be
            // compared for equality.
            Assert.NotEqual(encrypted, EncryptionProvider.Encrypt("secret text", "pw"));
            Assert.Equal("secret text", EncryptionProvider.Decrypt(encrypted, "pw"));
            Assert.ThrowsAny<Exception>(() => EncryptionProvider.Decrypt(encrypted, "other"));
        }
    }
}
