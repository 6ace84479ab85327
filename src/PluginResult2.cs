/*
 * Builds plugin results from a status code and a message serialized to JSON, and treats both
 * NO_RESULT and OK as success.
 */
using System.Runtime.InteropServices;

namespace SoltaLix
{
    public sealed partial class PluginResult2 : IPluginResultClass
    {
        private static readonly string[] StatusMessages = new string[] {
            "No result",
            "OK",
            "Error"
       };

        public bool isSuccess
        {
            get { return statusCode == ResultCode.NO_RESULT || statusCode == ResultCode.OK; }
        }

        /// <summary>
        /// Picks the message by the status code's integer value as an index into StatusMessages.
        /// </summary>
        public PluginResult2([In] ResultCode status) : this(status, StatusMessages[(int)status])
        {

        }

        public PluginResult2([In] ResultCode status, [In] object message)
        {
            // Serializing means a plain string arrives quoted, for example OK becomes "OK" with
            // the quotes included.
            value = Newtonsoft.Json.JsonConvert.SerializeObject(message);
            statusCode = status;
        }
    }
}
