// Stand-in for the DestMath namespace that the code imports (nothing in it is called).
namespace DestMath
{
    static class NamespaceMarker { }
}
