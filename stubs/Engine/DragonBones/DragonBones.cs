// Stand-in for DragonBones: src only imports the namespace; it resolves from another assembly only if it holds a type, hence this empty one.
namespace DragonBones
{
    internal static class DragonBonesNamespace
    {
    }
}
