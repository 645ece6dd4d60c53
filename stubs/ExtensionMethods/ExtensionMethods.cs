// Stand-in for the outside ExtensionMethods namespace that MissionManager imports; it uses nothing
// from it, so the namespace is empty.
namespace ExtensionMethods
{
}
