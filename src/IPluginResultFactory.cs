/*
 * Windows Runtime factory that builds a PluginResult from a Status, with or without a message; the
 * Overload attribute gives the two same-named methods distinct ABI names.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Foundation.Metadata;

namespace SoltaLix {
    [ExclusiveTo(typeof(PluginResult))]
    [Guid(0xAB24BA29u, 0x0BD8, 0x50C2, 0x42, 0x18, 0xC7, 0x0D, 0xC2, 0xF6, 0xED, 0x7A)]
    [Version(0x1000000)]
    internal interface IPluginResultFactory {
        [Overload("CreatePluginResult1")]
        PluginResult CreatePluginResult([In] Status status);
        [Overload("CreatePluginResult2")]
        PluginResult CreatePluginResult([In] Status status, [In] object message);
    }
}
