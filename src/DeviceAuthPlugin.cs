/*
 * Public Windows Runtime class that exposes the device-authentication operations to outside
 * callers. Each static method passes its arguments unchanged to the same-named method of
 * DeviceAuthPluginImpl and returns that method's IAsyncOperation as is. All threading and error
 * handling therefore happen in DeviceAuthPluginImpl, and this class holds no state.
 */
using System;
using Windows.Foundation;
using Windows.Foundation.Metadata;
using System.Runtime.InteropServices;
using System.Net.Http;
using System.Net.Http.Headers;
using Windows.Security.Cryptography.Core;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Windows.Storage;

namespace SoltaLix {
    /// <summary>
    /// Agile marshaling with the Both threading model lets the object be used from any thread
    /// without a proxy, and the Static attribute binds the static methods to
    /// IDeviceAuthPluginStatic.
    /// </summary>
    [MarshalingBehavior(MarshalingType.Agile)]
    [Threading(ThreadingModel.Both)]
    [Static(typeof(IDeviceAuthPluginStatic), 0x1000000u)]
    [Version(0x1000000)]
    [Activatable(0x1000000)]
    public sealed class DeviceAuthPlugin : IDeviceAuthPluginClass, IStringable {
        public DeviceAuthPlugin()
        {
        }

        public static IAsyncOperation<PluginResult2> clearDeviceCertCredentials([In] string provisioningEntity)
        {
            return DeviceAuthPluginImpl.clearDeviceCertCredentials(provisioningEntity);
        }

        public static IAsyncOperation<PluginResult2> init()
        {
            return DeviceAuthPluginImpl.init();
        }

        public static IAsyncOperation<PluginResult2> isCertificateExists([In] string provisioningEntity)
        {
            return DeviceAuthPluginImpl.isCertificateExists(provisioningEntity);
        }

        public static IAsyncOperation<PluginResult2> saveCertificate([In] string provisioningEntity, [In] string certString, [In] string realm)
        {
            return DeviceAuthPluginImpl.saveCertificate(provisioningEntity, certString, realm);
        }

        public static IAsyncOperation<PluginResult2> signCsr([In] string csrData, [In] string provisioningEntity)
        {
            return DeviceAuthPluginImpl.signCsr(csrData, provisioningEntity);
        }

        /// <summary>
        /// isProvisioningEnabled crosses the boundary as a string, and the implementation turns it
        /// into a Boolean.
        /// </summary>
        public static IAsyncOperation<PluginResult2> signDeviceAuth([In] string payloadJSON, [In] string provisioningEntity, [In] string isProvisioningEnabled)
        {
            return DeviceAuthPluginImpl.signDeviceAuth(payloadJSON, provisioningEntity, isProvisioningEnabled);
        }

        /// <summary>
        /// The class has no ToString override, so this returns the default object text, which is
        /// the type's full name.
        /// </summary>
        string IStringable.ToString()
        {
            return ToString();
        }

    }
}
