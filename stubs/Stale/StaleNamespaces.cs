// Stand-in for the namespaces of two outside Unity packages (PathCreation, Mesh Baker's DigitalOpus.MB.Core) that game files import but never use.

// A using directive needs its namespace to exist, and a namespace exists only when it holds a type:
// each placeholder below is internal, empty and used by nothing.
namespace PathCreation
{
    // using PathCreation: Entities/Interactable/States/ResourceIncreamentProviderState.cs.
    internal static class NamespacePlaceholder
    {
    }
}

namespace DigitalOpus.MB.Core
{
    // using DigitalOpus.MB.Core: Entities/Interactable/States/ProducingProviderState.cs.
    internal static class NamespacePlaceholder
    {
    }
}
