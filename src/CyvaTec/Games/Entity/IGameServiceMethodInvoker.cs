/*
 * Calls the service method of obj that a method id names, with the argument read from bytes.
 */
namespace CyvaTec.Games.Entity
{
  public interface IGameServiceMethodInvoker
  {
    void Invoke(object obj, int method, byte[] bytes);
  }
}
