// Stand-in for the DoozyUI and QualaRen asset namespaces: the scripts import them but use nothing of theirs.
namespace DoozyUI
{
    internal class Placeholder
    {
    }
}

namespace QualaRen
{
    internal class Placeholder
    {
    }
}
