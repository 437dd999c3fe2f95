/*
 * Hosts an actor system with one RTLSDevice actor per IP for the current operation identifier.
 * Each public call finds the actor by name and passes an InternalCommands value to ExecuteCommand,
 * which blocks on a short-lived Aggregator until a reply or timeout arrives. The call then maps
 * the reply's type to its own result. AddDevice must come first for an IP; otherwise most calls
 * throw and GetDataset returns null. Switching the operation identifier stops every existing
 * device actor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Akka.Actor;
using Siemens.Rtls.Configuration.Communication;
using Siemens.Rtls.Configuration.DevicePropteries;
using Siemens.Rtls.Configuration.Protocols;

namespace Siemens.Rtls.Configuration
{
    public class RTLSConfiguration
    {
        /// <summary>
        /// One actor system per instance, named deviceActor.
        /// </summary>
        ActorSystem deviceActorSystem;
        /// <summary>
        /// Holds only actors created under the current OperationsIdentifer.
        /// </summary>
        List<IActorRef> actorRefs;

        public string OperationsIdentifer { get; private set; }

        #region constructor

        public RTLSConfiguration()
        {
            deviceActorSystem = ActorSystem.Create("deviceActor");
            actorRefs = new List<IActorRef>();
        }

        #endregion

        /// <summary>
        /// Registers a device actor for the given IP. A new operation identifier stops all existing device actors.
        /// </summary>
        /// <param name="IP"></param>
        /// <param name="port"></param>
        /// <param name="operationsIdentifer"></param>
        public void AddDevice(string IP, int port, string operationsIdentifer)
        {
            // On the first call OperationsIdentifer is null, so any non-null id takes this branch
            // with an empty list.
            if(OperationsIdentifer != operationsIdentifer)
            {
                Console.WriteLine($"Inside the Add device method the operation id : received operation - Id: {operationsIdentifer} and the Op-Id on class is : {OperationsIdentifer} for device : {IP} and the current obj is {this.GetHashCode()}");
                OperationsIdentifer = operationsIdentifer;

                foreach (var item in this.actorRefs)
                {
                    deviceActorSystem.Stop(item);
                }
                actorRefs = new List<IActorRef>();
            }

            if (GetActorByIP(IP) == null)
            {
                Console.WriteLine($"Adding a new device {IP} {port} to the RTLSConfiguration.");
                var actorRef = deviceActorSystem.ActorOf(Props.Create(() => new RTLSDevice(IP, port)), IP + operationsIdentifer);
                actorRefs.Add(actorRef);
            }
        }
        /// <summary>
        /// Connects to the device.
        /// </summary>
        /// <param name="IP"></param>
        /// <returns>True if connected properly</returns>
        public virtual bool Connect(string IP, bool TryDisableAutoConnect = false)
        {
            var actorRef = this.GetActorByIP(IP);
            if(actorRef != null)
            {
                // The flag travels as the string "true" or "false" in the parameter-name slot.
                string parameterName = "false";
                if (TryDisableAutoConnect)
                {
                    parameterName = "true";
                }

                var returnObject = ExecuteCommand(actorRef, InternalCommands.Connect, parameterName);
                // Any other reply, including the bare object the Aggregator sends on timeout,
                // leads to a disconnect attempt.
                if (returnObject is RTLSDeviceAction)
                {
                    return true;
                }
                else if (returnObject is InternalCommandsErros)
                {
                    return false;
                }
                else
                {
                    Console.WriteLine("Typeof GetValue does not fit!");
                    TCPDisconnct(IP);
                    return false;
                }
            }
            throw new Exception("IActorRef was NULL in SetValue");
        }

        public virtual object GetValue(string IP, string parameterName)
        {
            var actorRef = this.GetActorByIP(IP);
            if (actorRef != null)
            {
                var returnObject = ExecuteCommand(actorRef, InternalCommands.GetValue, parameterName, null);
                if (returnObject is MessageBlock)
                {
                    // The returned value is read from the reply's SourceParamater applied to its
                    // IncomingMessages.
                    return ((MessageBlock)returnObject).SourceParamater.GetValue(((MessageBlock)returnObject).IncomingMessages).Value;
                }
                else if (returnObject is InternalCommandsErros)
                {
                    Console.WriteLine("Device is not connected");
                    return null;
                }
                else
                {
                    Console.WriteLine("Typeof GetValue does not fit!");
                    // TCPDisconnct also goes through ExecuteCommand, so this can block for up to
                    // another 30 seconds.
                    TCPDisconnct(IP);
                    return null;
                }
            }
            throw new Exception("IActorRef was NULL in SetValue");
        }

        /// <summary>
        /// Writes a parameter value to the device.
        /// </summary>
        /// <param name="IP"></param>
        /// <param name="parameterName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual bool SetValue(string IP, string parameterName, object value)
        {
            var actorRef = this.GetActorByIP(IP);
            if (actorRef != null)
            {
                var returnObject = ExecuteCommand(actorRef, InternalCommands.SetValue, parameterName, value);
                if (returnObject is MessageBlock)
                {
                    return true;
                }
                else if (returnObject is InternalCommandsErros)
                {
                    Console.WriteLine("Device is not connected");
                    return false;
                }
            }
            else
            {
                throw new Exception("IActorRef was NULL in SetValue");
            }
            // Other reply types, such as the timeout object, return false here without
            // disconnecting.
            return false;
        }

        public Dataset GetDataset(string IP)
        {
            var actorRef = this.GetActorByIP(IP);
            if (actorRef != null)
            {
                var returnObject = ExecuteCommand(actorRef, InternalCommands.GetDataset);
                if (returnObject is Dataset)
                {
                    return (Dataset)returnObject;
                }
                else
                {
                    throw new Exception("Typeof GetValue does not fit!");
                }
            }
            // Unlike most methods, an unknown IP gives null instead of an exception.
            return null;
        }

        /// <summary>
        /// Reads the ID block of the device.
        /// </summary>
        /// <param name="IP"></param>
        /// <returns></returns>
        public IDBlock GetIDBlock(string IP)
        {
            var actorRef = this.GetActorByIP(IP);
            if (actorRef != null)
            {
                var returnObject = ExecuteCommand(actorRef, InternalCommands.GetIDBlock);
                if (returnObject is IDBlock)
                {
                    return (IDBlock)returnObject;
                }
            }
            else
            {
                throw new Exception("IActorRef was NULL in GetIDBlock");
            }
            // A reply of another type also ends here as null.
            return null;
        }

        public virtual DeviceValuePairs GetElementaryDeviceParameters(string IP)
        {
            // Each parameter is a separate blocking round trip; a null from GetValue becomes a
            // null value in the pairs.
            var deviceValuePairs = this.GetValueList(IP, new List<string>() { "SSN", "MLFB" });
            var idBlock = this.GetIDBlock(IP);
            // Without an ID block (a reply of the wrong type) fw-version stays null, which the
            // caller reads as an empty firmware version.
            var versionJSON = idBlock == null ? null : "{ version: \"" + idBlock.SoftwareVersion + "\", date: \"" + idBlock.Date + "\", project: \"" + idBlock.ProjectName + "\"}";
            deviceValuePairs.Add("fw-version", versionJSON);
            // Always an empty string here.
            deviceValuePairs.Add("device-type", "");
            return deviceValuePairs;
        }

        public DeviceValuePairs GetValueList(string IP, List<string> parameters)
        {
            // Builds one value per parameter in the same order, so the counts match and
            // DeviceValuePairs keeps both lists. A duplicate parameter name would make its
            // dictionary Add throw.
            List<object> objects = new List<object>();
            foreach (var parameter in parameters)
            {
                objects.Add(this.GetValue(IP, parameter));
            }
            return new DeviceValuePairs(parameters, objects);
        }

        public bool TCPDisconnct(string IP)
        {
            var actorRef = this.GetActorByIP(IP);
            if (actorRef != null)
            {
                var returnObject = ExecuteCommand(actorRef, InternalCommands.TCPDisconnct);
                if (returnObject is TCPState)
                {
                    // Only Disconnected counts as success; any other state or reply type returns
                    // false.
                    if((TCPState)returnObject == TCPState.Disconnected)
                    {
                        Console.WriteLine("Disconnected");
                        return true;
                    }
                }
            }
            else
            {
                throw new Exception("IActorRef was NULL in GetIDBlock");
            }
            return false;
        }

        public virtual void SaveAndSoftReset(string IP)
        {
            var actorRef = this.GetActorByIP(IP);
            if (actorRef != null)
            {
                // The reply is ignored; the method returns once any reply or the timeout arrives.
                ExecuteCommand(actorRef, InternalCommands.SoftReset);
                return;
            }
            throw new Exception("Safe and soft reset failed");
        }

        /// <summary>
        /// Reads the current state of the device.
        /// </summary>
        /// <param name="IP"></param>
        /// <returns></returns>
        public virtual DeviceState GetState(string IP)
        {
            var actorRef = this.GetActorByIP(IP);
            if (actorRef != null)
            {
                var returnObject = ExecuteCommand(actorRef, InternalCommands.GetState);
                if (returnObject is DeviceState)
                {
                    return (DeviceState)returnObject;
                }
                else
                {
                    throw new Exception("Typeof GetState does not fit!");
                }
            }
            throw new Exception("IActorRef was NULL in GetState");
        }

        /// <summary>
        /// Sends the command to the device actor through a short-lived aggregator and waits for the answer.
        /// </summary>
        /// <param name="iCommand"></param>
        private object ExecuteCommand(IActorRef actorReference, InternalCommands iCommand, string parameterName = "", object value = null)
        {
            // This first command only tells the Aggregator where to forward, via Parent = the
            // device actor.
            RTLSCommand rtlsCommand = new RTLSCommand(actorReference, iCommand, parameterName, value);
            var aggregator = deviceActorSystem.ActorOf(Props.Create(() => new Aggregator(rtlsCommand)));
            // The message actually sent carries the Aggregator as Parent. Ask's Result blocks the
            // calling thread, and the Aggregator's 30-second receive timeout is what ends the wait
            // when the device stays silent.
            rtlsCommand = new RTLSCommand(aggregator, iCommand, parameterName, value);
            var answer = aggregator.Ask(rtlsCommand).Result;
            return answer;
        }

        private IActorRef GetActorByIP(string IP)
        {
            foreach (var actor in actorRefs)
            {
                // Linear scan by actor name, using the current OperationsIdentifer, so actors from
                // an earlier operation are never found.
                if (actor.Path.Name == IP + OperationsIdentifer)
                {
                    return actor;
                }
            }
            return null;
        }
    }
}
