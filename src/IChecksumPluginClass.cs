/*
 * An empty internal interface that declares no members to implement.
 */
namespace SoltaLix
{
    internal interface IChecksumPluginClass
    {
    }
}
