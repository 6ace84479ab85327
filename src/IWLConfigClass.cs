/*
 * An empty internal interface; implementing it requires no members.
 */
namespace SoltaLix
{
    internal interface IWLConfigClass
    {
    }
}
