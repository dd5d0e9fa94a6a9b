/*
 * Routes each incoming Message to the subclass's Invoker by method number and argument bytes. Bind
 * supplies the Session used for replies.
 */
using CyvaTec.Games.Entity;

public abstract class Command
{
  protected Command()
  {
  }

  public virtual IGameServiceMethodInvoker Invoker { get; }

  protected IGameServerService Session { get; private set; }

  internal void Bind(IGameServerService session)
  {
    this.Session = session;
  }

  public void Invoke(CyvaTec.Games.Entity.Message message)
  {
    this.Invoker.Invoke(this, message.Method, message.Argument);
  }
}
