/*
 * Keeps the device's RSA key pair and each entity's certificate in the app's local settings, and
 * builds signed tokens from them. The key pair is generated once, encrypted with
 * EncryptionProvider, and stored under fixed names shared by all provisioning entities. Each
 * certificate is stored under an alias derived from its entity. signCsr and signDeviceAuth both
 * return header.payload.signature, with each part passed through Base64.encodeUrlSafe and an RSA
 * PKCS#1 SHA-256 signature over the first two parts joined by the dot. Signing needs
 * generateKeyPair to have run, and signDeviceAuth with provisioning on also needs a saved
 * certificate.
 */
using System;
using Windows.Security.Cryptography.Core;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;
using Windows.Storage;
using System.Text;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SoltaLix
{
    class WLDeviceAuthManager
    {
        # region static variables
        protected static readonly string ALG = "alg";

        protected static readonly string JPK = "jpk";

        protected static readonly string X5C = "x5c";

        protected static readonly string MOD = "mod";

        protected static readonly string EXP = "exp";

        protected static readonly String RSA = "RSA";

        /// <summary>
        /// Settings keys for the encrypted key pair; they must equal the names DeviceAuthPluginImpl
        /// checks before it generates keys.
        /// </summary>
        protected static readonly string PUBLIC_KEY = "publicKey";

        protected static readonly string PRIVATE_KEY = "privateKey";

        
        #endregion 

        #region private variables
        /// <summary>
        /// getInstance creates this on its first call and shares it afterward.
        /// </summary>
        private static WLDeviceAuthManager instance = null;
        /// <summary>
        /// The app's local settings, where keys and certificates persist between runs.
        /// </summary>
        protected ApplicationDataContainer localSettings = Windows.Storage.ApplicationData.Current.LocalSettings;

        #endregion

        #region static and public methods
        /// <summary>
        /// The header is {"alg":"RS256","jpk":{"alg":"RSA","mod":…,"exp":…}} and carries the public
        /// key's modulus and exponent. The payload is the CSR JSON re-serialized by
        /// JObject.ToString, so its formatting can differ from the csrData the caller passed.
        /// </summary>
        public String signCsr(JObject csrJson, string provisioningEntity)
        {

            try
            {
                UTF8Encoding encoding = new UTF8Encoding();

                string jpkString = "";
                JObject jpkJson = new JObject();
                jpkJson.Add(ALG, "RS256");

                JObject jwk = new JObject();


                String alias = getAlias(provisioningEntity);
                jwk.Add(ALG, RSA);

                JObject modulusAndExponent = WLUtils.getModulusAndExponent(getPublicKey());// you get modulus and exponent as a Json object 
                // Modulus and exponent are converted from the standard to the URL-safe base64
                // alphabet before they go into the header.
                var encodedMod = __getBase64EncodedString(modulusAndExponent["modulus"].ToString());
                var encodedExp = __getBase64EncodedString(modulusAndExponent["exponent"].ToString());
                jwk.Add(MOD, encodedMod);
                jwk.Add(EXP, encodedExp);
                jpkJson.Add(JPK, jwk);

                jpkString = jpkJson.ToString();

                string jsonCsrString = csrJson.ToString();
                //Encoding client state
                var encodedKey = Base64.encodeUrlSafe(encoding.GetBytes(jpkString));

                // Encoding Csr-Data
                var encodedCsr = Base64.encodeUrlSafe(encoding.GetBytes(jsonCsrString));

                var JPK_CSR = encodedKey + "." + encodedCsr;
                string signature = null;

                // Signs the exact string "header.payload", so a verifier must rebuild it byte for
                // byte from the first two parts.
                var signedCsrData = signCsrData(JPK_CSR, getPrivateKey());

                byte[] bytes;
                CryptographicBuffer.CopyToByteArray(signedCsrData, out bytes);

                // Signing CSR
                signature = Base64.encodeUrlSafe(bytes);
                var JPK_CSR_SIGNED = JPK_CSR + "." + signature;

                return JPK_CSR_SIGNED;
            }
            catch
            {
                // Rethrows unchanged, and DeviceAuthPluginImpl turns the exception into an ERROR
                // result.
                throw;
            }
        }


        /// <summary>
        /// Maps '+' to '-' and '/' to '_' but keeps any '=' padding; for example "ab+/cd==" becomes
        /// "ab-_cd==".
        /// </summary>
        private String __getBase64EncodedString(String data)
        {
            return data.Replace('+', '-').Replace('/', '_');
        }

        protected IBuffer signCsrData(string csrJSONData, IBuffer privateKey)
        {
            IBuffer buffToBeSigned = CryptographicBuffer.ConvertStringToBinary(csrJSONData, BinaryStringEncoding.Utf8);

            // RsaSignPkcs1Sha256 hashes the UTF-8 bytes with SHA-256 and signs with PKCS#1 v1.5
            // padding; the imported blob must be the full pair exported by generateKeyPair.
            AsymmetricKeyAlgorithmProvider asymKeyProvider = AsymmetricKeyAlgorithmProvider.OpenAlgorithm(AsymmetricAlgorithmNames.RsaSignPkcs1Sha256);
            CryptographicKey signkey = asymKeyProvider.ImportKeyPair(privateKey);
            IBuffer signedResult = CryptographicEngine.Sign(signkey, buffToBeSigned);

            return signedResult;
        }


        /// <summary>
        /// This method generates an RSA key pair of at least 2048 bits.
        /// </summary>
        ///             
        public void generateKeyPair(String provisioningEntity, int rsaKeySize)
        {
            AsymmetricKeyAlgorithmProvider provider = AsymmetricKeyAlgorithmProvider.OpenAlgorithm(AsymmetricAlgorithmNames.RsaSignPkcs1Sha256);
            // Math.Max raises a request below 2048 bits to 2048: 1024 gives 2048, while 4096 stays
            // 4096.
            CryptographicKey key = provider.CreateKeyPair((uint)Math.Max(rsaKeySize, 2048));
            // Export gives the full key-pair blob and ExportPublicKey the public part; each is
            // base64-encoded, then encrypted under WLConsts.PASSWORD before it is stored.
            String privateKey = CryptographicBuffer.EncodeToBase64String(key.Export());
            String publicKey = CryptographicBuffer.EncodeToBase64String(key.ExportPublicKey());
            String encryptedPrivateKey = EncryptionProvider.Encrypt(privateKey, WLConsts.PASSWORD);
            String encryptedPublicKey = EncryptionProvider.Encrypt(publicKey, WLConsts.PASSWORD);
            // DeviceAuthPluginImpl calls this only when neither key is stored, and
            // clearDeviceCertCredentials removes both, so a new pair is made after a clear.
            __storeInAppSetting(PUBLIC_KEY, encryptedPublicKey);
            __storeInAppSetting(PRIVATE_KEY, encryptedPrivateKey);

        }
        private void __storeInAppSetting(String name, String value)
        {
            localSettings.Values.Add(name, value);
        }
        private String __getFromAppSetting(String name)
        {
            return (String)localSettings.Values[name];
        }
        /// <summary>
        /// Undoes generateKeyPair's storage: decrypts the stored text, then base64-decodes it back
        /// to the key-pair blob used for signing.
        /// </summary>
        protected IBuffer getPrivateKey()
        {
            String data = __getFromAppSetting(PRIVATE_KEY);
            String decryptedData = EncryptionProvider.Decrypt(data, WLConsts.PASSWORD);
            IBuffer privateKey = CryptographicBuffer.DecodeFromBase64String(decryptedData);
            return privateKey;
        }

        /// <summary>
        /// Same steps for the public key blob, which WLUtils.getModulusAndExponent reads in
        /// signCsr.
        /// </summary>
        protected IBuffer getPublicKey()
        {

            String data = __getFromAppSetting(PUBLIC_KEY);
            String decryptedData = EncryptionProvider.Decrypt(data, WLConsts.PASSWORD);
            IBuffer publicKey = CryptographicBuffer.DecodeFromBase64String(decryptedData);
            return publicKey;
        }

        /// <summary>
        /// The first write wins: when the alias already holds a certificate, the new certString is
        /// dropped without an error.
        /// </summary>
        public void saveCertificate(string provisioningEntity, String certString, String realm)
        {

            try
            {
                String alias = getAlias(provisioningEntity);


                if (!localSettings.Values.ContainsKey(alias))
                {

                    __storeInAppSetting(alias, certString);
                }
                WLUtils.LOG("Certificate saved.");

            }
            catch
            {
                throw;
            }
        }

        //Save Certificate
        private void saveCertificate(String provisioningEntity, byte[] certData, String realm)
        {
            String alias = getAlias(provisioningEntity);
            // Decodes the bytes as UTF-8 text, then follows the same first-write-wins rule as the
            // public overload.
            String certStr = Encoding.UTF8.GetString(certData, 0, certData.Length);

            if (!localSettings.Values.ContainsKey(alias))
            {
                __storeInAppSetting(alias, certStr);
            }
            WLUtils.LOG("Certificate saved.");
        }


        //Check certificate exist
        public Boolean isCertificateExists(string provisioningEntity)
        {

            try
            {
                // True once any value is stored under the entity's alias; the value itself is not
                // checked.
                if (localSettings.Values.ContainsKey(getAlias(provisioningEntity)))
                {
                    return true;
                }

                return false;
            }
            catch
            {
                WLUtils.LOG("Failed to determine the existence of certificate for device authentication with ");
                throw;
            }
        }

        public void clearDeviceCertCredentials(string provisioningEntity)
        {
            // remove certificate for this provisioning entity from apssetting
            // remove public private key
            try
            {
                if (localSettings.Values.ContainsKey(getAlias(provisioningEntity)))
                {
                    localSettings.Values.Remove(getAlias(provisioningEntity));
                }

                // The key pair is shared by all entities, so clearing one entity's credentials
                // also removes the keys the others sign with. The next signCsr then generates a
                // new pair.
                if (localSettings.Values.ContainsKey(PUBLIC_KEY) && localSettings.Values.ContainsKey(PRIVATE_KEY))
                {
                    localSettings.Values.Remove(PUBLIC_KEY);
                    localSettings.Values.Remove(PRIVATE_KEY);
                }


            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Every caller gets the same object, and so the same localSettings.
        /// </summary>
        public static WLDeviceAuthManager getInstance()
        {
            if (instance == null)
            {
                instance = new WLDeviceAuthManager();
            }
            return instance;
        }

        /// <summary>
        /// "application" maps to "app" followed by the configured app id, and any other entity is
        /// its own alias. A null entity throws NullReferenceException at Equals.
        /// </summary>
        protected String getAlias(String provisioningEntity)
        {
            if (provisioningEntity.Equals("application"))
            {
                return "app" + WLConfig2.getWLConfig().getAppId();
            }
            else
            {

                return provisioningEntity;
            }
        }

        public string signDeviceAuth(string payloadJSON, string provisioningEntity, Boolean isProvisioningEnabled) {
            try
            {
                UTF8Encoding encoding = new UTF8Encoding();
                // support case where developer can decide to not add certificate to the request    
                string x5cJson = "";
                string SIGNED_PAYLOAD = "";
                if (isProvisioningEnabled)
                {
                    // The header is {"alg":"RS256","x5c":certificate}; unlike signCsr, the payload
                    // is payloadJSON exactly as passed, not re-serialized.
                    JObject x5cJsonObj = new JObject();
                    x5cJsonObj.Add(ALG, "RS256");

                    String alias = getAlias(provisioningEntity);
                    // The header carries the certificate stored under the entity's alias as its
                    // x5c value, so a certificate must have been saved first.
                    x5cJsonObj.Add(X5C, localSettings.Values[alias].ToString());
                    x5cJson = x5cJsonObj.ToString();
                    //Encoding client state
                    var encodedKey = Base64.encodeUrlSafe(encoding.GetBytes(x5cJson));

                    //Encoding payload
                    var encodedCsr = Base64.encodeUrlSafe(encoding.GetBytes(payloadJSON));

                    var X5C_CSR = encodedKey + "." + encodedCsr;
                    string signature = "";
                    var signedCsrData = signCsrData(X5C_CSR, getPrivateKey());

                    byte[] bytes;
                    CryptographicBuffer.CopyToByteArray(signedCsrData, out bytes);

                    // Signing CSR
                    signature = Base64.encodeUrlSafe(bytes);
                    SIGNED_PAYLOAD = X5C_CSR + "." + signature;

                    return SIGNED_PAYLOAD;
                }
                
                // With provisioning disabled the raw payload is returned, neither encoded nor
                // signed.
                return payloadJSON;
                
            }
            catch {
                throw;
            }
        }
        #endregion
    }
}
