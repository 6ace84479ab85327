/*
 * An internal interface with no members; implementing it adds nothing.
 */
namespace SoltaLix
{
    internal interface IEncryptionProviderClass
    {
    }
}
