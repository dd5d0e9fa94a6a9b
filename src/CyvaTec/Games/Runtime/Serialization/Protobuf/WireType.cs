/*
 * The wire type held in the low three bits of a protocol buffers field key.
 */
namespace CyvaTec.Games.Runtime.Serialization.Protobuf
{
    public enum WireType
    {
        Variant = 0,
        Fixed64 = 1,
        String = 2,
        StartGroup = 3,
        EndGroup = 4,
        Fixed32 = 5
    }
}
