/*
 * Creates the process-wide IO and PCap service actors at the top level of an actor system, keeps
 * their references in static properties, and sends each its initialize message right after
 * creation. CreateActor builds any actor from a constructor expression under a unique name and
 * logs its creation.
 */
using System.Linq.Expressions;
using Akka.Actor;
using Akka.Configuration;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.ActorSystem
{
  using System;

  public static class GlobalActorsStage
  {
    public static IActorRef IOServiceActor { get; set; }

    public static IActorRef PCapServiceActor { get; set; }

    public static void CreateIOServiceActor(this Akka.Actor.ActorSystem actorSystem, IIOServiceRaw ioService)
    {
      // The name is fixed, so a second call on the same actor system fails because top-level actor
      // names must be unique.
      IOServiceActor = actorSystem.ActorOf(Props.Create(() => new IOServiceActor(ioService)),
                                           "IOServiceActor");
      // Tell only queues the message, so the service is initialized asynchronously after this
      // method returns.
      IOServiceActor.Tell(new InitializeIOService());
    }

    public static void CreatePCapServicesActor(this Akka.Actor.ActorSystem actorSystem)
    {
      PCapServiceActor = actorSystem.ActorOf(Props.Create(() => new PcapServiceActor()),
                                             "PCapServiceActor");

      PCapServiceActor.Tell(new InitializePCapService());
    }

    public static IActorRef CreateActor<T>(this IActorRefFactory actorFactory, Expression<Func<T>> propsExpression, string actorName) where T : ActorBase
    {
      var props = Props.Create(propsExpression);
      // A new GUID is appended directly to the given name so repeated calls with one name do not
      // clash.
      var actorRef = actorFactory.ActorOf(props, actorName + Guid.NewGuid().ToString());
      ActorSystemServices.LoggerService?.EventLogger?.ForClass(nameof(GlobalActorsStage))?.DebugEvent(LogScenarioEvent.ObjectOperations, "Actor created {ActorName}", actorRef?.Path?.Name);

      return actorRef;
    }
  }
}
