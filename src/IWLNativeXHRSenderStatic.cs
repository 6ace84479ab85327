/*
 * Declares no members, so implementing this internal interface requires nothing.
 */
namespace SoltaLix
{
    internal interface IWLNativeXHRSenderStatic
    {
    }
}
