/*
 * Empty internal interface: it declares no methods, properties or events.
 */
namespace SoltaLix
{
    internal interface ILoggerPluginClass
    {
    }
}
