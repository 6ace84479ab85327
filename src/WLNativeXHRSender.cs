using System.Runtime.InteropServices;
using System.Net.Http;
using Windows.Foundation;
using Newtonsoft.Json.Linq;
using AuthWin;

namespace SoltaLix
{
    public sealed partial class WLNativeXHRSender
    {
        public static WLNativeXHRSender getInstance()
        {
            return new WLNativeXHRSender();
        }

        public static void resetInstance()
        {
        }

        public void addGlobalHeader([In] string headerString)
        {
        }

        public string getGlobalHeaders()
        {
            return WLUtils.GLOBAL_HEADERS;
        }

        public void removeGlobalHeader([In] string headerString)
        {
            if (WLUtils.removeHeader(headerString))
            {
            }
        }
    }
}
