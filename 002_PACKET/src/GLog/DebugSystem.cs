// The debug-system namespace is imported by the AI commands; it declares nothing of its own yet.
namespace GLog.DebugSystem
{
}
