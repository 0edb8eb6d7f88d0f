// Stand-in for the E7.Introloop audio plugin, which the game imports and does not use: an empty
// namespace is not enough for a using directive, so it holds one internal placeholder.
namespace E7.Introloop
{
    internal static class Placeholder
    {
    }
}
