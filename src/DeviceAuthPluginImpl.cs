/*
 * Runs each device-authentication operation on a thread-pool task and wraps it as a Windows
 * Runtime IAsyncOperation. Every method catches any exception inside the task and returns a
 * PluginResult2 with ERROR instead of letting it escape. Most of them also log the exception
 * through WLUtils. The work itself goes to the single shared WLDeviceAuthManager instance. signCsr
 * also reads the same local settings container as the manager to decide whether a key pair must be
 * created first, so the key names here must match the manager's.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Metadata;
using Windows.Security.Cryptography;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Security.Cryptography.Core;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace SoltaLix
{
    [MarshalingBehavior(MarshalingType.Agile)]
    [Threading(ThreadingModel.Both)]
    [Static(typeof(IDeviceAuthPluginStatic), 0x1000000u)]
    [Version(0x1000000)]
    [Activatable(0x1000000)]
    internal sealed class DeviceAuthPluginImpl : IDeviceAuthPluginClass
    {

        /// <summary>
        /// Requested RSA modulus size in bits for a new key pair; generateKeyPair raises anything
        /// below 2048 to 2048.
        /// </summary>
        private static int RSA_KEY_SIZE = 2048;
        /// <summary>
        /// These are the settings keys under which WLDeviceAuthManager stores the encrypted public
        /// and private keys; signCsr only tests whether they are present.
        /// </summary>
        protected static readonly string PUBLIC_KEY = "publicKey";
        protected static readonly string PRIVATE_KEY = "privateKey";
        /// <summary>
        /// Read once when the type initializes, so ApplicationData.Current must be available by the
        /// first use of this class.
        /// </summary>
        protected static ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;

        #region public methods
        /// <summary>
        /// Performs no setup, and the result is always OK with an empty message.
        /// </summary>
        public static IAsyncOperation<PluginResult2> init()
        {
            // The token goes to Task.Run, so cancellation only stops a task that has not started
            // yet; the work inside never checks it.
            return AsyncInfo.Run<PluginResult2>(token => Task.Run(() =>
            {
                try
                {
                    return new PluginResult2(ResultCode.OK, "");

                }
                catch (Exception )
                {
                    
                    return new PluginResult2(ResultCode.ERROR);
                }
            }, token));
        }

        public static IAsyncOperation<PluginResult2> signDeviceAuth([In]string payloadJSON, [In]string provisioningEntity, [In]string isProvisioningEnabled)
        {
            return AsyncInfo.Run<PluginResult2>(token => Task.Run(() =>
            {
                PluginResult2 result;
                try
                {
                    // Convert.ToBoolean accepts "true" or "false" in any letter case, with
                    // surrounding spaces, and maps null to false. Any other text throws
                    // FormatException, which ends as an ERROR result.
                    Boolean isEnabled = Convert.ToBoolean(isProvisioningEnabled);
                    // When provisioning is disabled the manager returns payloadJSON unchanged;
                    // otherwise it returns a signed three-part token.
                    string signedPayloadData = WLDeviceAuthManager.getInstance().signDeviceAuth(payloadJSON, provisioningEntity, isEnabled);
                      result = new PluginResult2(ResultCode.OK, signedPayloadData);
                }
                catch (Exception ex)
                {
                    WLUtils.LOG("Authentication with Northwind Gateway server failed, because device provisioning is unable to sign with current certificate with ", ex);
                     result = new PluginResult2(ResultCode.ERROR, "result:error");
                }

                return result;
            }, token));
        }

        public static IAsyncOperation<PluginResult2> signCsr([In]string csrData, [In]string provisioningEntity)
        {
            return AsyncInfo.Run<PluginResult2>(token => Task.Run(() =>
            {
                JObject csrJson;
                string signedResult;
                
                try
                {
                    csrJson = JObject.Parse(csrData);
                    // A key pair is generated only when neither key is stored, so one pair is
                    // created once and reused by later CSRs for every provisioning entity.
                    if (!localSettings.Values.ContainsKey(PUBLIC_KEY) && !localSettings.Values.ContainsKey(PRIVATE_KEY))
                    {
                        WLDeviceAuthManager.getInstance().generateKeyPair(provisioningEntity, RSA_KEY_SIZE);
                    }
                    signedResult = WLDeviceAuthManager.getInstance().signCsr(csrJson, provisioningEntity);
                    return new PluginResult2(ResultCode.OK, signedResult);
                }
                catch (Exception ex)
                {
                    WLUtils.LOG("Authentication with Northwind Gateway server failed, because device provisioning is unable sign CSR with ", ex);
                    // Unlike the other methods, the error result carries the exception's message
                    // instead of the fixed "result:error".
                    return new PluginResult2(ResultCode.ERROR, ex.Message);
                }
            }, token));
        }

        public static IAsyncOperation<PluginResult2> saveCertificate([In]string provisioningEntity, [In]string certString, [In]string realm)
        {
            return AsyncInfo.Run<PluginResult2>(token => Task.Run(() =>
            {
                try
                {
                    // The manager keeps the first certificate stored under an alias, so saving
                    // again for the same entity leaves the old one in place and still returns OK.
                    WLDeviceAuthManager.getInstance().saveCertificate(provisioningEntity, certString, realm);
                    return new PluginResult2(ResultCode.OK);

                }
                catch (Exception ex)
                {
                    WLUtils.LOG("Authentication with Northwind Gateway server failed, because device provisioning is unable to save " +
                            "required certificate with ", ex);
                    return new PluginResult2(ResultCode.ERROR, "result:error");
                }
            }, token));
        }

        public static IAsyncOperation<PluginResult2> isCertificateExists([In]string provisioningEntity)
        {
            return AsyncInfo.Run<PluginResult2>(token => Task.Run(() =>
            {
                PluginResult2 result;
                try
                {
                    // Boolean.ToString gives "True" or "False", so after lower-casing the message
                    // is "true" or "false".
                    string isCertExists = WLDeviceAuthManager.getInstance().isCertificateExists(provisioningEntity).ToString();
                    result = new PluginResult2(ResultCode.OK, isCertExists.ToLower());

                }
                catch (Exception e)
                {
                    WLUtils.LOG("Failed to determine the existence of certificate for device authentication with ", e);
                    result = new PluginResult2(ResultCode.ERROR, "result:error");
                    
                }
                return result;
            }, token));
        }

        public static IAsyncOperation<PluginResult2> clearDeviceCertCredentials([In]string provisioningEntity)
        {

            return AsyncInfo.Run<PluginResult2>(token => Task.Run(() =>
            {
                try
                {
                    // Removes the entity's certificate and, when both keys are present, the shared
                    // key pair; a failure gives ERROR without being logged.
                    WLDeviceAuthManager.getInstance().clearDeviceCertCredentials(provisioningEntity);
                    return new PluginResult2(ResultCode.OK, "");
                }
                catch (Exception )
                {
                    return new PluginResult2(ResultCode.ERROR, "result:error");

                }
            }, token));
        }
        #endregion
    }
}
