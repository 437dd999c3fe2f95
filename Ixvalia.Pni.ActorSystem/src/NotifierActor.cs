/*
 * Forwards each ClientMessage to a client context, converting its data to a BaseModel transfer
 * object first. The logger is scoped to the client's operations identifier so its entries can be
 * tied to one session.
 */
namespace Ixvalia.Pni.ActorSystem
{
  using Akka.Actor;
  using Logger;
  using Ixvalia.Pni.Converters;
  using Ixvalia.Pni.Core.Interfaces;
  using Ixvalia.Pni.Core.Model;

  public class NotifierActor : BaseActor
  {
    protected IClientContext ClientContext { get; }

    public NotifierActor(IClientContext clientContext)
    {
      _Log = _Log?.ForClass<NotifierActor>()?.ForSession(clientContext?.OperationsIdentifier);
      this.ClientContext = clientContext;

      // Replaces the base handlers with the notification handler.
      Become(ReceiveNotifications);
    }

    protected virtual void ReceiveNotifications()
    {
      Receive<ClientMessage>(message =>
                              {
                                LogMessageReceived<ClientMessage>();
                                HandleDeviceStatus(message);
                              });
    }

    private void HandleDeviceStatus(ClientMessage message)
    {
      ClientContext.NotifyData(ModelConverter.ToTransferObjectData<BaseModel>(message.Data), 100);
    }
  }
}
