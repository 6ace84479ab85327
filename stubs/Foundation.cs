// Stand-in for the Windows Runtime (see README.md): the async operation type, IStringable and
// IPropertySet, with the ways .NET starts an operation and waits for one, run on .NET tasks.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Foundation
{
    /// <summary>
    /// Has no members here, unlike the Windows type with Status, Completed and GetResults.
    /// </summary>
    public interface IAsyncOperation<TResult>
    {
    }

    public interface IStringable
    {
        string ToString();
    }

    internal sealed class TaskAsyncOperation<TResult> : IAsyncOperation<TResult>
    {
        internal TaskAsyncOperation(Task<TResult> task)
        {
            Task = task;
        }

        internal Task<TResult> Task { get; }
    }
}

namespace Windows.Foundation.Collections
{
    public interface IPropertySet : IEnumerable<KeyValuePair<string, object>>
    {
        object this[string key] { get; set; }
        void Add(string key, object value);
        bool ContainsKey(string key);
        bool Remove(string key);
    }
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
    public static class AsyncInfo
    {
        public static IAsyncOperation<TResult> Run<TResult>(Func<CancellationToken, Task<TResult>> taskProvider)
        {
            // The token is always None, so nothing started here can be cancelled.
            return new TaskAsyncOperation<TResult>(taskProvider(CancellationToken.None));
        }
    }
}

namespace System
{
    public static class WindowsRuntimeSystemExtensions
    {
        public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> source)
        {
            return ((TaskAsyncOperation<TResult>)source).Task;
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this IAsyncOperation<TResult> source)
        {
            return source.AsTask().GetAwaiter();
        }
    }
}
