/*
 * Declares an empty sealed class that has no members.
 */
namespace Rendaro.Compilation
{
    public sealed class PreJitter
    {
    }
}
