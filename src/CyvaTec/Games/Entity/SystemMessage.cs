/*
 * A system notice; it has no fields the client reads.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class SystemMessage : ISerializable
  {
    public void WriteTo(ProtoWriter writer)
    {
    }

    public void ReadFrom(ProtoReader reader)
    {
      while (reader.ReadFieldHeader() > 0)
        reader.SkipField();
    }
  }
}
