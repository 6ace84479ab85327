/*
 * An internal interface with an empty body; implementers owe no members.
 */
namespace SoltaLix
{
    internal interface IWin8LoggerStatic
    {
    }
}
