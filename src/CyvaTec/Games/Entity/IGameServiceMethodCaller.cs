/*
 * Sends a call of a service method: the method id and the serialized argument (Connection).
 */
namespace CyvaTec.Games.Entity
{
  public interface IGameServiceMethodCaller
  {
    void Invoke(object obj, int method, byte[] argument);
  }
}
