/*
 * Common base for the actors here: it builds an optional event logger from the shared
 * LoggerService and logs start, stop, restart and received messages with the actor name and
 * managed thread id. The logger stays null when no LoggerService is set, and every log call is
 * then skipped through null-conditional calls. Subclasses narrow the logger with ForClass and call
 * LogMessageReceived from their handlers.
 */
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
  using System;
  using System.Threading;
  using Akka.Configuration;
  using Ixvalia.Pni.Core.Interfaces;
  using Ixvalia.Pni.Logger;

  public class BaseActor : ReceiveActor
  {
    public BaseActor()
    {
      _Log = ActorSystemServices.LoggerService?.EventLogger?.ForClass<BaseActor>()?.ForScenario(LogScenario.GarbageCollecting);
      // Registers the BaseMessage catch-all in the initial behavior; a subclass that calls Become
      // replaces that handler set, so the catch-all applies only until then.
      ReceiveBaseMessages();
    }

    protected EventLogger _Log { get; set; }

    protected override void PreStart()
    {
      base.PreStart();
      _Log?.VerboseEvent(LogScenarioEvent.ObjectOperations, $"Starting {{Actor}}[{{Thread}}]", Self.Path.Name, Thread.CurrentThread.ManagedThreadId);
    }

    protected override void PostStop()
    {
      base.PostStop();
      _Log?.VerboseEvent(LogScenarioEvent.ObjectOperations, $"Stopping {{Actor}}[{{Thread}}]", Self.Path.Name, Thread.CurrentThread.ManagedThreadId);
    }

    public override void AroundPostRestart(Exception cause, object message)
    {
      base.AroundPostRestart(cause, message);
      // base.AroundPostRestart runs PostRestart, which by default calls PreStart, so the Starting
      // entry is logged before this restart warning.
      _Log?.WarningEvent(LogScenarioEvent.ObjectOperations, $"Restarting {{Actor}}[{{Thread}}] because: {{Cause}}", Self.Path.Name, Thread.CurrentThread.ManagedThreadId, cause);
    }

    protected void LogMessageReceived<T>()
    {
      _Log?.VerboseEvent(LogScenarioEvent.ObjectOperations, $"{{Message}} message received by {{Actor}}[{{Thread}}]", typeof(T).Name, Self.Path.Name, Thread.CurrentThread.ManagedThreadId);
    }

    /// <summary>
    /// Logs the type name Object, for handlers with no specific message type to report.
    /// </summary>
    protected void LogMessageReceived() => LogMessageReceived<object>();

    private void ReceiveBaseMessages()
    {
      Receive<BaseMessage>(msg =>
      {
        _Log?.WarningEvent(LogScenarioEvent.ObjectOperations, $"Unsupported {{Message}} message received by {{Actor}}[{{Thread}}]", msg.GetType().Name, Self.Path.Name, Thread.CurrentThread.ManagedThreadId);
      });
    }
  }
}
