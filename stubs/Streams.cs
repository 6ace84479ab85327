// Stand-in for the Windows Runtime (see README.md): byte buffers and input streams over .NET
// arrays and streams.
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Storage.Streams
{
    /// <summary>
    /// Only Utf8 is defined in this stub, while the Windows Runtime enum also has Utf16LE and
    /// Utf16BE.
    /// </summary>
    public enum UnicodeEncoding
    {
        Utf8
    }

    /// <summary>
    /// Only None is defined here, while the Windows Runtime enum also has Partial and ReadAhead.
    /// ReadAsync below ignores the options argument.
    /// </summary>
    public enum InputStreamOptions
    {
        None
    }

    public interface IBuffer
    {
        uint Length { get; set; }
    }

    public sealed class Buffer : IBuffer
    {
        private readonly byte[] data;

        public Buffer(uint capacity)
        {
            data = new byte[capacity];
        }

        internal Buffer(byte[] bytes)
        {
            data = bytes;
            Length = (uint)bytes.Length;
        }

        public uint Length { get; set; }

        internal byte[] Data
        {
            get { return data; }
        }

        internal static byte[] ToArray(IBuffer buffer)
        {
            return ((Buffer)buffer).data.AsSpan(0, (int)buffer.Length).ToArray();
        }
    }

    public interface IInputStream : IDisposable
    {
        IAsyncOperation<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options);
    }

    internal sealed class StreamInputStream : IInputStream
    {
        private readonly Stream stream;

        internal StreamInputStream(Stream stream)
        {
            this.stream = stream;
        }

        public IAsyncOperation<IBuffer> ReadAsync(IBuffer buffer, uint count, InputStreamOptions options)
        {
            return AsyncInfo.Run(async token =>
            {
                buffer.Length = (uint)await stream.ReadAsync(((Buffer)buffer).Data, 0, (int)count, token);
                return buffer;
            });
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        public static IInputStream AsInputStream(this Stream stream)
        {
            return new StreamInputStream(stream);
        }
    }
}
