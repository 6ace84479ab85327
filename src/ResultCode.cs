using System;
using Windows.Foundation.Metadata;
namespace SoltaLix
{
/// <summary> 
/// 0 - NO_RESULT
/// 1 - OK
/// 2 - ERROR
/// </summary>
[Version(0x1000000)]
public enum ResultCode
    {
NO_RESULT = 0,
OK = 1,
ERROR = 2
    }
}
