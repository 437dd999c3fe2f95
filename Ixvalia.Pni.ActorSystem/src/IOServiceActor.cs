/*
 * Wraps a raw IO service in an actor: get and set requests arrive as messages and are passed to
 * the service, and results come back through an action status listener registered in the
 * constructor. Actors subscribe to results in three ways, by device and session, by action name,
 * or to all results, each kept in its own list keyed by the sending actor. When a result arrives,
 * every matching subscriber in each list is sent a NetworkActionResult, so an actor in several
 * lists receives one per match. All subscriber list access goes through one lock, since the
 * listener callback is invoked by the service rather than through this actor's mailbox.
 */
using System.Linq.Expressions;
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.ActorSystem
{
  using System.Collections.Generic;
  using System.Linq;

  public class IOServiceActor : BaseActor
  {
    private readonly IIOServiceRaw _IoService;
    /// <summary>
    /// Device subscriptions: the subscribing actor with the device id and session id it wants; the
    /// session id is matched against a result's OperationsIdentifier.
    /// </summary>
    private readonly IList<(string deviceId, IActorRef actor, string sessionId)> _IODeviceNetworkResultSubscribers;
    /// <summary>
    /// Action-name subscriptions, matched against a result's ActionName.
    /// </summary>
    private readonly IList<(string actionName, IActorRef actor)> _IOActionNetworkResultSubscribers;
    /// <summary>
    /// Actors that receive every result regardless of device or action.
    /// </summary>
    private readonly IList<IActorRef> _IOAAllNetworkResultSubscribers;
    /// <summary>
    /// Shared by the message handlers and the listener callback so the three lists never change
    /// while results are being dispatched.
    /// </summary>
    private readonly object _SubscribersLock = new object();

    public IOServiceActor(IIOServiceRaw ioService)
    {
      // Narrows the BaseActor logger to this class; it stays null when no logger service is
      // configured.
      _Log = _Log?.ForClass<IOServiceActor>();
      _IoService = ioService;
      _IODeviceNetworkResultSubscribers = new List<(string, IActorRef, string)>();
      _IOActionNetworkResultSubscribers = new List<(string, IActorRef)>();
      _IOAAllNetworkResultSubscribers = new List<IActorRef>();
      // The lists are created first so that a result delivered as soon as the listener is added
      // finds them ready.
      _IoService?.AddActionStatusListener(HandleIoActionResult);

      // Replaces the initial handler set with the one built in ReceiveMessageHandlers.
      Become(ReceiveMessageHandlers);
    }

    /// <summary>
    /// The finalizer also removes the listener; PostStop removes it when the actor
    /// stops.
    /// </summary>
    ~IOServiceActor()
    {
      _IoService?.RemoveActionStatusListener(HandleIoActionResult);
    }

    protected override void PostStop()
    {
      // Akka's default PreRestart calls PostStop, so a failing instance also unregisters here
      // before its replacement's constructor registers a new listener.
      _IoService?.RemoveActionStatusListener(HandleIoActionResult);
      base.PostStop();
    }

    private void ReceiveMessageHandlers()
    {
      Receive<InitializeIOService>(msg =>
                                    {
                                      LogMessageReceived<InitializeIOService>();
                                      // Sent by CreateIOServiceActor right after this actor is
                                      // created.
                                      _IoService.Initialize();
                                    });

      Receive<SubscribeDeviceNetworkResult>(msg =>
                                             {
                                               LogMessageReceived<SubscribeDeviceNetworkResult>();
                                               // Sender is the subscribing actor and becomes the
                                               // target of matching results.
                                               lock (_SubscribersLock) { HandleSubscribeIODeviceNetworkResult(msg.DeviceIdentifier, Sender, msg.SessionIdentifier); }
                                             });

      Receive<UnSubscribeDeviceNetworkResult>(msg =>
                                               {
                                                 LogMessageReceived<UnSubscribeDeviceNetworkResult>();
                                                 // The unsubscribe message carries no device or
                                                 // session, so entries are found by sender alone.
                                                 lock (_SubscribersLock) { HandleUnSubscribeIODeviceNetworkResult(Sender); }
                                               });

      Receive<SubscribeActionNetworkResult>(msg =>
                                             {
                                               LogMessageReceived<SubscribeActionNetworkResult>();
                                               lock (_SubscribersLock) { HandleSubscribeIOActionNetworkResult(msg.ActionName, Sender); }
                                             });

      Receive<UnSubscribeActionNetworkResult>(msg =>
                                               {
                                                 LogMessageReceived<UnSubscribeActionNetworkResult>();
                                                 lock (_SubscribersLock) { HandleUnSubscribeIOActionNetworkResult(Sender); }
                                               });

      Receive<SubscribeAllNetworkResults>(msg =>
                                           {
                                             LogMessageReceived<SubscribeAllNetworkResults>();
                                             lock (_SubscribersLock) { HandleSubscribeAllNetworkResults(Sender); }
                                           });

      Receive<UnSubscribeAllNetworkResults>(msg =>
                                             {
                                               LogMessageReceived<UnSubscribeAllNetworkResults>();
                                               lock (_SubscribersLock) { HandleUnSubscribeAllNetworkResults(Sender); }
                                             });

      Receive<PerformIOGetOperation>(msg =>
                                      {
                                        LogMessageReceived<PerformIOGetOperation>();
                                        // Only forwards the request; the outcome arrives later
                                        // through HandleIoActionResult, not as a reply to the
                                        // sender.
                                        _IoService.PerformGetOperation(msg.Request);
                                      });

      Receive<PerformIOSetOperation>(msg =>
                                      {
                                        LogMessageReceived<PerformIOSetOperation>();
                                        _IoService.PerformSetOperation(msg.Request);
                                      });
    }

    private void HandleSubscribeIODeviceNetworkResult(string identifier, IActorRef subscriberActor, string sessionIdentifier)
    {
      // Skips exact duplicates of device, actor and session; the same actor may still hold entries
      // for other devices or sessions.
      if (_IODeviceNetworkResultSubscribers.Any(x => x.deviceId.Equals(identifier) && x.actor.Equals(subscriberActor) && x.sessionId.Equals(sessionIdentifier)))
      {
        return;
      }

      _Log?.VerboseEvent(LogScenarioEvent.ObjectOperations, "IODeviceNetworkResult subscription added for {Device}", identifier);
      _IODeviceNetworkResultSubscribers.Add((identifier, subscriberActor, sessionIdentifier));
    }

    private void HandleUnSubscribeIODeviceNetworkResult(IActorRef subscriber)
    {
      var subscriberToRemove = _IODeviceNetworkResultSubscribers.Where(x => x.actor.Equals(subscriber)).ToList();
      if (subscriberToRemove.Count > 0)
      {
        // Only the first entry for this sender is removed, so an actor with several device
        // subscriptions needs one unsubscribe message per entry. The log line below is written
        // even when nothing matched.
        _IODeviceNetworkResultSubscribers.Remove(subscriberToRemove[0]);
      }
      _Log?.VerboseEvent(LogScenarioEvent.ObjectOperations, "IODeviceNetworkResult subscription removed for {Actor}", subscriber?.Path.Name);
    }

    private void HandleSubscribeIOActionNetworkResult(string actionName, IActorRef subscriber)
    {
      // Duplicate check on action name and actor together; one actor may subscribe to several
      // actions.
      if (_IOActionNetworkResultSubscribers.Any(x => x.actionName.Equals(actionName) && x.actor.Equals(subscriber)))
      {
        return;
      }

      _IOActionNetworkResultSubscribers.Add((actionName, subscriber));

      _Log?.VerboseEvent(LogScenarioEvent.ObjectOperations, "IOActionNetworkResult subscription added for {Action}", actionName);
    }

    private void HandleUnSubscribeIOActionNetworkResult(IActorRef subscriber)
    {
      var subscriberToRemove = _IOActionNetworkResultSubscribers.Where(x => x.actor.Equals(subscriber)).ToList();

      if (subscriberToRemove.Count > 0)
      {
        // As with device subscriptions, one message removes at most one entry for the sender.
        _IOActionNetworkResultSubscribers.Remove(subscriberToRemove[0]);
      }

      _Log?.VerboseEvent(LogScenarioEvent.ObjectOperations, "IOActionNetworkResult subscription removed for {Actor}", subscriber?.Path.Name);
    }

    private void HandleSubscribeAllNetworkResults(IActorRef subscriber)
    {
      if (_IOAAllNetworkResultSubscribers.Any(x => x.Equals(subscriber)))
      {
        return;
      }

      _IOAAllNetworkResultSubscribers.Add(subscriber);
    }

    private void HandleUnSubscribeAllNetworkResults(IActorRef subscriber)
    {
      var subscriberToRemove = _IOAAllNetworkResultSubscribers.Where(x => x.Equals(subscriber)).ToList();

      if (subscriberToRemove.Count > 0)
      {
        // Subscribing twice is ignored above, so at most one entry exists and removing the first
        // removes the sender entirely.
        _IOAAllNetworkResultSubscribers.Remove(subscriberToRemove[0]);
      }
    }

    private void HandleIoActionResult(IOActionResultData resultData)
    {
      // Runs on whatever thread the IO service invokes the listener from; the lock keeps the lists
      // fixed while all three notifications run.
      lock (_SubscribersLock)
      {
        NotifyDeviceResultSubscribers(resultData);
        NotifyActionResultSubscribers(resultData);
        NotifyGeneralSubscribers(resultData);
      }
    }

    private void NotifyDeviceResultSubscribers(IOActionResultData resultData)
    {
      // Example: an entry ("dev1", A, "s1") receives a result with DeviceIdentifier "dev1" and
      // OperationsIdentifier "s1", but not one for the same device with OperationsIdentifier "s2".
      var subscribers = _IODeviceNetworkResultSubscribers?.Where(x => x.deviceId.Equals(resultData.DeviceIdentifier) &&
                                                                       x.sessionId.Equals(resultData.OperationsIdentifier)).ToList();
      if (subscribers != null)
      {
        foreach (var subs in subscribers)
        {
          // Each subscriber gets its own NetworkActionResult wrapping the same result data.
          subs.actor.Tell(new NetworkActionResult(resultData));
        }
      }
    }

    private void NotifyActionResultSubscribers(IOActionResultData resultData)
    {
      var subscribers = _IOActionNetworkResultSubscribers?.Where(x => x.actionName.Equals(resultData.ActionName)).ToList();
      if (subscribers != null)
      {
        foreach (var subs in subscribers)
        {
          subs.actor.Tell(new NetworkActionResult(resultData));
        }
      }
    }

    private void NotifyGeneralSubscribers(IOActionResultData resultData)
    {
      if (_IOAAllNetworkResultSubscribers?.Count > 0)
      {
        // This loops over the live list; the caller holds the subscriber lock, so a subscribe or
        // unsubscribe waits until the loop ends.
        foreach (var subs in _IOAAllNetworkResultSubscribers)
        {
          subs.Tell(new NetworkActionResult(resultData));
        }
      }
    }
  }
}
