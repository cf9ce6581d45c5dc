// Stand-in for Prime31's P31RestKit (REST helpers). The game imports the namespace but calls
// nothing in it; the one type below only makes the namespace exist in the assembly.
namespace P31RestKit
{
	internal static class NamespaceMarker
	{
	}
}
