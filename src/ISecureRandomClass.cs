/*
 * Declares nothing, so implementing this internal interface requires no members.
 */
namespace SoltaLix
{
    internal interface ISecureRandomClass
    {
    }
}
