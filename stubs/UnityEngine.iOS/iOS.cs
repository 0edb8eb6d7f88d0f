// Stand-in for UnityEngine.iOS, which the game imports and does not use: an empty namespace is
// not enough for a using directive, so it holds one internal placeholder.
namespace UnityEngine.iOS
{
    internal static class Placeholder
    {
    }
}
