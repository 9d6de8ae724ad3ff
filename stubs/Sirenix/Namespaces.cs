// Stand-in for the Sirenix.Serialization and Sirenix.Utilities namespaces (Odin): imported by the game, nothing in them is used.
namespace Sirenix.Serialization
{
}

namespace Sirenix.Utilities
{
}
