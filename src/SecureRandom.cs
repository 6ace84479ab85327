/*
 * Produces a lowercase hex string from cryptographically random bytes, two characters per byte, on
 * a thread-pool task.
 */
using Windows.Foundation.Metadata;
using Windows.Foundation;

using System;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Security.Cryptography;

using Newtonsoft.Json;

namespace SoltaLix
{
    internal sealed class SecureRandom : ISecureRandomClass
    {
        private static int MAX_NUM_BYTES = 64;
        private static int DEFAULT_NUM_BYTES = 20;
        

        public IAsyncOperation<PluginResult2> srandom(string stringBytes)
        {
			return AsyncInfo.Run<PluginResult2>(token => Task.Run<PluginResult2>(() =>
			{
				try
				{
					int numBytes;

					// Null asks for 20 bytes, and larger requests are capped at 64, so the string
					// is at most 128 characters. Text that is not an integer throws in Int32.Parse
					// and returns ERROR.
					if (stringBytes == null)
					{
						numBytes = DEFAULT_NUM_BYTES;
					}
					else
					{
						int enteredBytes = Int32.Parse(stringBytes);
						if (enteredBytes > MAX_NUM_BYTES)
						{
							numBytes = MAX_NUM_BYTES;
						}
						else
						{
							numBytes = enteredBytes;
						}
					}

					// A negative count throws here and becomes ERROR. Zero skips generation and
					// returns an empty string.
					byte[] randomBytes = new byte[numBytes];

					if (numBytes > 0)
					{
						// The out parameter replaces randomBytes with the buffer's own array.
						CryptographicBuffer.CopyToByteArray(CryptographicBuffer.GenerateRandom((uint)numBytes), out randomBytes);
					}

					StringBuilder sBuilder = new StringBuilder(randomBytes.Length * 2);
					// For example, a request of "3" gives six hex characters, each byte padded to
					// two digits.
					foreach (var t in randomBytes)
						sBuilder.AppendFormat("{0:x2}", t);

					return new PluginResult2(ResultCode.OK, sBuilder.ToString());
				}
				catch (Exception e)
				{
					return new PluginResult2(ResultCode.ERROR);
				}
			}, token));
        }
    }
}
