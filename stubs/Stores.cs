// Stand-in for the in-app store plug-in's namespace (Stores): GameController imports it and calls
// nothing in it, so it holds no purchase code.
namespace Stores
{
    internal static class Imported { }
}
