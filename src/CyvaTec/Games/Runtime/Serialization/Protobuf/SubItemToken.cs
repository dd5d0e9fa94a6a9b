/*
 * Immutable value that pairs a depth, a value and a wire type; only code in the same assembly can
 * construct it or read its fields.
 */
namespace CyvaTec.Games.Runtime.Serialization.Protobuf
{
    public struct SubItemToken
    {
        internal readonly uint depth;
        internal readonly uint value;
        internal readonly WireType wireType;

        internal SubItemToken(uint depth, uint value, WireType wireType)
        {
            this.depth = depth;
            this.value = value;
            this.wireType = wireType;
        }
    }
}
