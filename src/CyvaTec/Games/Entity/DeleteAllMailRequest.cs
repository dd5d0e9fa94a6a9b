/*
 * Delete all mails; it has no fields.
 */
using CyvaTec.Games.Runtime.Serialization.Protobuf;

namespace CyvaTec.Games.Entity
{
  public class DeleteAllMailRequest : ISerializable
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
