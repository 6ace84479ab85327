/*
 * Internal interface with no members, so implementers need add nothing.
 */
namespace SoltaLix
{
    internal interface IWLConfigStatic
    {
    }
}
