/*
 * An actor that broadcasts one request datagram on a single network interface and passes every
 * reply back to the actor that asked for it. A (requester, bytes) message sends the bytes to the
 * subnet broadcast address and then runs a blocking receive loop. The loop forwards each reply as
 * a (source address, payload) pair and ends at the first 100 ms gap, when it tells the requester
 * "ReceiveComplete". The requester is kept in a field, so each new request replaces it. A
 * DiscoveryComplete state message closes the UDP client.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Akka.Actor;
using Siemens.Rtls.Interfaces;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Siemens.Rtls.Discovery
{
    /// <summary>
    /// Actor implementation to send request and receive response to/from a remote device,
    /// currently it uses only UdpClient, but in future if other protocols like SNMP, DCP or NetDev
    /// (native socket) are supported then they also can be extended.
    /// </summary>
    internal class DeviceCommunicatorActor : ReceiveActor, IDisposable
    {
        #region private members
        /// <summary>
        /// Destination port of every broadcast; the receive loop accepts replies from any source
        /// port.
        /// </summary>
        private const int Port = 30718;

        private IPAddress _NetIpAddress;
        
        private IPAddress _Subnet;
        
        private UdpClient _Client;

        private IPAddress _BroadcastAddress;
        
        private bool _IsDisposed;

        /// <summary>
        /// Target of forwarded replies and of the completion string; set by the latest request
        /// message.
        /// </summary>
        private IActorRef _CurrentExecutingActor;
        
        /// <summary>
        /// Milliseconds each blocking Receive waits; a silence this long between replies ends the
        /// receive loop.
        /// </summary>
        private const int ReceiveTimeoutTime = 100;
        
        private EventLogger _Log;
        /// <summary>
        /// Builders match this string case-insensitively to learn that the reply window has closed.
        /// </summary>
        private const string _ReceiveComplete = "ReceiveComplete";
        #endregion

        public DeviceCommunicatorActor(IPAddress netIpAddress, IPAddress subnet, EventLogger logger)
        {
            this._Log = logger;
            _Log.DebugEvent(LogScenarioEvent.User1, "Device communicator actor created! {netIpAddress} : {subnet}", netIpAddress, subnet);
            _NetIpAddress = netIpAddress;
            _Subnet = subnet;
            Initialize();
            // The receive loop blocks inside this handler, so the actor handles no other message
            // until the timeout fires.
            Receive<(IActorRef, byte[])>(queryReq =>
            {
                _Log.DebugEvent(LogScenarioEvent.User1,"Inside the device communicator receive method");
                _CurrentExecutingActor = queryReq.Item1;
                Send(queryReq.Item2);
                ReceiveResponseFromNetwork();
            });
            Receive<RtlsDiscoveryState>(discoveryState =>
            {
                // Equals needs the exact combined state; a state with only one detail flag leaves
                // the client open.
                if (discoveryState.Equals(RtlsDiscoveryState.DiscoveryComplete))
                {
                    _Log.InfoEvent(LogScenarioEvent.User1,"Discovey done.. closing the udp client!");
                    _Client.Close();
                }
            });
        }
        
        /// <summary>
        /// Explicitly implement dispose as we need to release unmanaged 
        /// resource : UdpClient.
        /// </summary>
        public void Dispose()
        {
            // To detect already disposed case.
            if (_IsDisposed)
            {
                return;
            }
            _Client.Dispose();
            _IsDisposed = true;
        }

        private int Send(byte[] data)
        {
            if (data == null)
            {
                _Log.DebugEvent(LogScenarioEvent.User1, "No data received in the send method!");
                // A null payload sends nothing, but the handler still runs the receive loop
                // afterwards.
                return -1;
            }

            // Rebuilds the client, with its timeout and broadcast settings, whenever its
            // underlying socket is null.
            if (_Client.Client == null)
            {
                Initialize();
            }
            _Log.DebugEvent(LogScenarioEvent.User1, "sending {data} to address {_BroadcastAddress}", data, _BroadcastAddress);
            // Returns the number of bytes sent.
            return _Client.Send(data, data.Length,
                new IPEndPoint(_BroadcastAddress, Port));
        }

        private void Initialize()
        {
            _Client = new UdpClient();
            // The timeout has to be set before any Receive call, or the loop would block with no
            // end.
            _Client.Client.SetSocketOption(SocketOptionLevel.Socket,SocketOptionName.ReceiveTimeout,ReceiveTimeoutTime);
            _Client.EnableBroadcast = true;
            // The broadcast address is derived from the interface address and mask given at
            // construction.
            _BroadcastAddress = NetworkAddressUtility.GetBroadcastAddress(_NetIpAddress, _Subnet);
        }

        private void ReceiveResponseFromNetwork()
        {
            IPEndPoint serveEp;
            try
            {
                while (true)
                {
                    // Reset on every pass because Receive overwrites it with the sender of the
                    // datagram.
                    serveEp = new IPEndPoint(IPAddress.Any, 0);
                    var responseMessage = _Client.Receive(ref serveEp);
                    _Log.DebugEvent(LogScenarioEvent.User1, "Recieved from the port : {serveEp.Port}", serveEp.Port);
                    _CurrentExecutingActor?.Tell((serveEp.Address, responseMessage));
                }
            }
            catch(SocketException)
            {
                //Receive time out, mean do not expect any further response within the stipulated time.
                _Log.DebugEvent(LogScenarioEvent.User1, "No further response received!");
                // Sent only after the timeout exception, so the requester gets it after every
                // forwarded reply.
                _CurrentExecutingActor?.Tell(_ReceiveComplete);
            }
        }
    }
}
