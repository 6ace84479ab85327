/*
 * Windows Runtime interface, exclusive to EncryptionProvider, that declares its static Encrypt and
 * Decrypt, each taking text and a password.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Foundation;
using Windows.Foundation.Metadata;

namespace SoltaLix {
    [ExclusiveTo(typeof(EncryptionProvider))]
    [Guid(0x94AAC5B3u, 0x6674, 0x5391, 0x65, 0x02, 0xCC, 0x85, 0x27, 0x47, 0x49, 0xDE)]
    [Version(0x1000000)]
    internal interface IEncryptionProviderStatic {
        string Decrypt([In] string input, [In] string password);
        string Encrypt([In] string input, [In] string password);
    }
}
