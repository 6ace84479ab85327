/*
 * Thin public wrapper over global header management: each instance method forwards to
 * NativeXHRSender.getInstance(). Header state lives there, not in WLNativeXHRSender objects.
 */
using System.Runtime.InteropServices;
using System.Net.Http;
using Windows.Foundation;
using Newtonsoft.Json.Linq;

namespace SoltaLix
{
    public sealed partial class WLNativeXHRSender
    {
        public static WLNativeXHRSender getInstance()
        {
            // Creates a new stateless wrapper per call, so two results share state only through
            // NativeXHRSender.
            return new WLNativeXHRSender();
        }

        public static void resetInstance()
        {
            // Static, and delegates the reset entirely to NativeXHRSender.
            NativeXHRSender.resetInstance();
        }

        public void addGlobalHeader([In] string headerString)
        {
            NativeXHRSender.getInstance().addGlobalHeader(headerString);
        }

        public string getGlobalHeaders()
        {
            return NativeXHRSender.getInstance().getGlobalHeaders();
        }

        public void removeGlobalHeader([In] string headerString)
        {
            NativeXHRSender.getInstance().removeGlobalHeader(headerString);
        }
    }
}
