// Namespaces that some files import without using anything from them. A namespace with
// no type is not in the assembly's metadata, so Events, imported by PixelCrash, holds one.
namespace Indigo.Framework.Events
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Indigo.Framework.Input
{
}
