/*
 * Declares a three-value Status enum and a sealed PluginResult built from a status, optionally
 * with a message object.
 */
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace SoltaLix
{
    public enum Status
    {
        NO_RESULT,
        OK,
        ERROR,
    };

    public sealed class PluginResult
    {
        public PluginResult([In] Status status)
        {

        }

        public PluginResult([In] Status status, [In] object message)
        {

        }
    }
}
