// Stand-in for Prime31's P31RestKit (REST helpers). The game imports the namespace but calls
// nothing in it, so it is empty.
namespace P31RestKit
{
}
