/*
 * Spawns a DeviceActor for a device as a child of the given context, named from its MAC address
 * plus a new GUID so repeated calls for one device get distinct names.
 */
using System;
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    public static class ActorExtensions
    {
        public static IActorRef CreateDeviceActor(this IActorContext context, IDevice device)
        {
            return context.ActorOf(Props.Create(() => new DeviceActor(device)),
                                   "Device:" + device.MacAddress + Guid.NewGuid());
        }
    }
}
