/*
 * Log levels whose numeric values Win8Logger casts straight to and from LogLevel, so the numbers
 * must match.
 */
using System.Net.Http;
using Windows.Foundation;

namespace SoltaLix
{
    public enum LEVEL
    {
        NONE,
        _ANALYTICS = 25,
        FATAL = 50,
        ERROR = 100,
        WARN = 200,
        INFO = 300,
        LOG = 400,
        DEBUG = 500,
        TRACE = 600
    }
}
