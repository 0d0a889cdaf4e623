/*
 * Declares two empty marker classes with no members or state.
 */
namespace vc.cppcli.modopts
{
    internal class IsChar16_t
    {
    }

    internal class IsChar32_t
    {
    }
}
