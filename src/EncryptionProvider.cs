using System;
using Windows.Foundation;
using Windows.Foundation.Metadata;
using System.Runtime.InteropServices;

namespace SoltaLix {
    [MarshalingBehavior(MarshalingType.Agile)]
    [Threading(ThreadingModel.Both)]
    [Static(typeof(IEncryptionProviderStatic), 0x1000000u)]
    [Version(0x1000000)]
    public sealed class EncryptionProvider : IEncryptionProviderClass, IStringable {
        public static extern string Decrypt([In] string input, [In] string password);
        public static extern string Encrypt([In] string input, [In] string password);
        extern string IStringable.ToString();
    }
}
