/*
 * Waits for InitializePCapService, then switches to a state that registers no handlers, so every
 * message after initialization goes unhandled.
 */
namespace Ixvalia.Pni.ActorSystem
{
  public class PcapServiceActor : BaseActor
  {
    public PcapServiceActor()
    {
      Become(NotInitialized);
    }

    private void NotInitialized()
    {
      Receive<InitializePCapService>(msg =>
                                      {
                                        LogMessageReceived<InitializePCapService>();
                                        Become(InitializedState);
                                      });
    }

    private void InitializedState()
    {
    }
  }
}
