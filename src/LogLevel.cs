using Windows.Foundation.Metadata;
namespace SoltaLix
{
/// <summary> 
/// FATAL:50 
/// ERROR:100 
/// WARN:200 
/// INFO:300 
/// LOG:400 
/// DEBUG:500 
/// TRACE:600 
/// </summary>
[Version(0x1000000)]
internal enum LogLevel
    {
NONE = 0,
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
