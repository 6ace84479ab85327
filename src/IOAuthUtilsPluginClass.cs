/*
 * An empty internal interface, implemented by OAuthUtilsPlugin2, requiring no members.
 */
namespace SoltaLix
{
    internal interface IOAuthUtilsPluginClass
    {
    }
}
