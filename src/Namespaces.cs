// Namespaces that some files import but take nothing from. Declaring them is enough for the
// imports to compile.

namespace StoryGraph
{
}

namespace Stores
{
}

namespace BalanceStructures
{
}
