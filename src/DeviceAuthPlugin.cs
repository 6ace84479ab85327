using System;
using Windows.Foundation;
using Windows.Foundation.Metadata;
using System.Runtime.InteropServices;
using System.Net.Http;
using System.Net.Http.Headers;
using Windows.Web.Http;
using Windows.Security.Credentials;
using Windows.Security.Cryptography.Core;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;
using Windows.Web.Http.Filters;
using Windows.Web.Http.Headers;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Windows.Storage;
using Windows.Storage.Pickers;

namespace SoltaLix {
    [MarshalingBehavior(MarshalingType.Agile)]
    [Threading(ThreadingModel.Both)]
    [Static(typeof(IDeviceAuthPluginStatic), 0x1000000u)]
    [Version(0x1000000)]
    [Activatable(0x1000000)]
    public sealed class DeviceAuthPlugin : IDeviceAuthPluginClass, IStringable {
        public extern DeviceAuthPlugin();
        public static extern IAsyncOperation<PluginResult> clearDeviceCertCredentials([In] string provisioningEntity);
        public static extern IAsyncOperation<PluginResult> init();
        public static extern IAsyncOperation<PluginResult> isCertificateExists([In] string provisioningEntity);
        public static extern IAsyncOperation<PluginResult> saveCertificate([In] string provisioningEntity, [In] string certString, [In] string realm);
        public static extern IAsyncOperation<PluginResult> signCsr([In] string csrData, [In] string provisioningEntity);
        public static extern IAsyncOperation<PluginResult> signDeviceAuth([In] string payloadJSON, [In] string provisioningEntity, [In] string isProvisioningEnabled);
        extern string IStringable.ToString();

    }
}
