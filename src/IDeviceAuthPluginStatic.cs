/*
 * Windows Runtime interface declaring the static device-authentication operations that
 * DeviceAuthPlugin exposes. ExclusiveTo ties it to that class, and the Guid is its fixed interface
 * identity, so changing a signature or the Guid changes the contract that consumers bind to.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Foundation.Metadata;

namespace SoltaLix {
    [ExclusiveTo(typeof(DeviceAuthPlugin))]
    [Guid(0x1E144BD9u, 0x2A29, 0x55C1, 0x61, 0xA0, 0xDA, 0xF8, 0x85, 0xF6, 0x87, 0xBD)]
    [Version(0x1000000)]
    internal interface IDeviceAuthPluginStatic {
        IAsyncOperation<PluginResult> clearDeviceCertCredentials([In] string provisioningEntity);
        IAsyncOperation<PluginResult> init();
        IAsyncOperation<PluginResult> isCertificateExists([In] string provisioningEntity);
        IAsyncOperation<PluginResult> saveCertificate([In] string provisioningEntity, [In] string certString, [In] string realm);
        IAsyncOperation<PluginResult> signCsr([In] string csrData, [In] string provisioningEntity);
        IAsyncOperation<PluginResult> signDeviceAuth([In] string payloadJSON, [In] string provisioningEntity, [In] string isProvisioningEnabled);
    }
}
