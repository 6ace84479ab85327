namespace SoltaLix
{
    public sealed partial class PluginResult2
    {
        /// <summary>
        /// The message as JSON.
        /// </summary>
        public string value { get; private set; }

        public ResultCode statusCode { get; private set; }
    }
}
