/*
 * A message that writes its fields to a ProtoWriter and reads them back from a ProtoReader.
 */
namespace CyvaTec.Games.Runtime.Serialization.Protobuf
{
    public interface ISerializable
    {
        void WriteTo(ProtoWriter writer);

        void ReadFrom(ProtoReader reader);
    }
}
