/*
 * Relays one request to the actor named by the command's Parent, returns the first reply to the
 * original sender and then stops itself. If no message arrives for 30 seconds, the sender gets a
 * bare object instead.
 */
using System;
using Akka.Actor;

namespace Siemens.Rtls.Configuration
{
    class Aggregator : ReceiveActor
    {
        IActorRef originalSender;
        IActorRef refs;

        public Aggregator(RTLSCommand cmd)
        {
            refs = cmd.Parent;
            Context.SetReceiveTimeout(TimeSpan.FromSeconds(30));
            ReceiveAny(x =>
                   {
                       this.originalSender = Sender;
                       refs.Tell(x);
                       Become(Aggregating);
                   });
        }


        private void Aggregating()
        {
            // This object carries no data and matches none of the result types that
            // RTLSConfiguration checks for.
            object replies = new object();
            Receive<ReceiveTimeout>(_ =>
            {
                ReplyAndStop(replies);
            });
            ReceiveAny(x =>
            {
                ReplyAndStop(x);
            });
        }

        private void ReplyAndStop(object replies)
        {
            this.originalSender.Tell(replies);
            Context.Stop(Self);
        }
    }
}
