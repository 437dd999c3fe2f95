/*
 * An Akka actor that configures one networked device over UDP and reports to the parent actor it
 * was given, mostly through XPortResult messages. Each XPortCommands message first queries the
 * device's setup record. Disable and enable then change bits in bytes 28 and 29 of that record and
 * write it back. Every request is a 4-byte opcode, most significant byte first on a little-endian
 * host, followed by an optional payload, and each reply is recognised by its leading opcode. After
 * a write, HandleRestart waits 25 seconds and stops the actor. A failed UDP exchange posts
 * XPortState.Timeout to the actor itself, which relays it to the parent with null Data.
 */
using Akka.Actor;
using Akka.Event;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Timers;

namespace Siemens.Rtls.Configuration.Communication
{

    public class XPort : UntypedActor

    {
        public string IP { get; private set; }
        ILoggingAdapter log = Context.GetLogger();
        private int PORT = 30718;
        private const int OPCODES_LENGTH = 4;

        /// <summary>
        /// The field is static, so all XPort instances share it; the timer only writes a heartbeat
        /// log line, and HandleRestart clears it after the wait.
        /// </summary>
        private static System.Timers.Timer aTimer;
        /// <summary>
        /// Receives every XPortResult and the echoed disable and enable commands.
        /// </summary>
        private IActorRef Parent;

        public XPort(string ip, IActorRef actorRef)
        {
            this.IP = ip;
            this.Parent = actorRef;
        }

        protected override void OnReceive(object message)
        {
            // Starts with Action NotDefined and no data; each branch sets what the parent sees.
            XPortResult result = new XPortResult();
            if (message is XPortCommands)
            {
                XPortCommands command = (XPortCommands)message;
                byte[] data = new byte[] { };
                switch (command)
                {
                    case XPortCommands.GetSetupRecord:
                        data = QuerySetupRecord();
                        // A failed query has already posted Timeout, which reports it.
                        if (data == null)
                            break;

                        log.Info(Utils.ByteArrayToString(data, false, 28, 29));
                        result.Action = XPortState.SetupRecordReceived;
                        result.Data = data;
                        Parent.Tell(result);
                        break;
                    case XPortCommands.DisableNode:
                        data = DisableNode();
                        if (data == null)
                        {
                            break;
                        }
                        HandleRestart();
                        // Disable and enable both report the command back to the parent; this
                        // happens after HandleRestart has already asked for this actor to stop.
                        Parent.Tell(XPortCommands.DisableNode);
                        break;
                    case XPortCommands.EnableNode:
                        data = EnableNode();
                        if (data == null)
                        {
                            break;
                        }
                        HandleRestart();
                        // Completion is reported to the parent, since Self is stopped by
                        // HandleRestart.
                        Parent.Tell(XPortCommands.EnableNode);
                        break;
                    case XPortCommands.Test:
                        // Unlike GetSetupRecord, a null record is still sent on. The Testing
                        // result then has null Data and no parsed fields, since ProcessRecordData
                        // skips null input, and a separate Timeout result follows if the exchange
                        // failed.
                        data = QuerySetupRecord();
                        // Passing IsSetupRecord as true makes the constructor parse addresses and
                        // ports out of the record.
                        result = new XPortResult(data, true);
                        result.Action = XPortState.Testing;
                        Parent.Tell(result);
                        break;

                    default:
                        result.Action = XPortState.NotDefined;
                        Parent.Tell(result);
                        break;

                }
            }
            else if (message is XPortState)
            {
                // Reached for the Timeout posted by SendAndReceive or for any XPortState another
                // sender tells this actor; the state becomes the result's Action.
                XPortState state = (XPortState)message;
                result.Action = state;
                {
                    if (state == XPortState.Timeout)
                    {
                        result.Data = null;
                    }

                    Parent.Tell(result);
                }
            }
        }

        /// <summary>
        /// Tells the parent that a restart is pending, then blocks the actor's thread for 25
        /// seconds, so no other message is handled meanwhile. It then asks Akka to stop the actor,
        /// which takes effect only after the current handler returns.
        /// </summary>
        private void HandleRestart()
        {
            XPortResult result = new XPortResult();
            result.Action = XPortState.WaitingForRestart;
            Parent.Tell(result);

            // IsAlreadyTerminated is set after the first wait, so a later call on the same
            // instance starts no heartbeat timer.
            if (!IsAlreadyTerminated)
            {
                // With AutoReset on, ATimer_Elapsed logs once a second, about 25 lines during the
                // sleep.
                aTimer = new System.Timers.Timer(1000);
                aTimer.Interval = 1000;
                aTimer.AutoReset = true;
                aTimer.Enabled = true;

                aTimer.Elapsed += ATimer_Elapsed;
                aTimer.Start();
            }
            Thread.Sleep(TimeSpan.FromSeconds(25));

            if (aTimer != null)
            {
                log.Info("Stopping after 25 seconds of wait.");
                aTimer.Elapsed -= this.ATimer_Elapsed;
                aTimer.Stop();
                aTimer.Dispose();
                aTimer = null;
                IsAlreadyTerminated = true;
            }
            else
            {
                log.Info("Timer is already disposed.");
            }

            Context.Stop(Self);
        }

        bool IsAlreadyTerminated = false;

        private void ATimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            log.Info("Waiting... " + this.GetHashCode());
        }

        /// <summary>
        /// Performs one UDP request and response with 2-second send and receive timeouts. Any
        /// exception, such as a receive timeout or an IP that IPAddress.Parse rejects, posts
        /// XPortState.Timeout to Self and returns null, so callers only check for null; the parent
        /// learns of the failure when that message is handled.
        /// </summary>
        private byte[] SendAndReceive(byte[] data)
        {
            try
            {
                UdpClient udpClient = new UdpClient();
                udpClient.Client.ReceiveTimeout = 2000;
                udpClient.Client.SendTimeout = 2000;

                udpClient.Connect(this.IP, PORT);

                udpClient.Send(data, data.Length);

                IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Parse(IP), 0);
                var result = udpClient.Receive(ref RemoteIpEndPoint);

                udpClient.Close();
                return result;
            }
            catch (Exception s)
            {
                Console.WriteLine(string.Format("Error occurred during send and receive {0}", s));

                Self.Tell(XPortState.Timeout);
            }
            return null;
        }

        private byte[] PrepareSendData(OpCodes code)
        {
            return GetOpCodeData(code);
        }
        /// <summary>
        /// The payload goes at offset 4, after the opcode; for example, a 3-byte payload yields 7
        /// bytes, with the opcode in bytes 0 to 3 and the payload in bytes 4 to 6.
        /// </summary>
        private byte[] PrepareSendData(OpCodes code, byte[] data)
        {
            var init = GetOpCodeData(code);
            var messageD = new byte[init.Length + data.Length];
            Array.Copy(init, 0, messageD, 0, OPCODES_LENGTH);
            Array.Copy(data, 0, messageD, OPCODES_LENGTH, data.Length);
            return messageD;
        }

        /// <summary>
        /// BitConverter uses the host's byte order, and reversing puts the most significant byte
        /// first on a little-endian host; for example, querySetupRecord (248) becomes 00 00 00 F8.
        /// </summary>
        private byte[] GetOpCodeData(OpCodes code)
        {
            var initInBits = BitConverter.GetBytes((int)code);
            Array.Reverse(initInBits);
            return initInBits;
        }

        /// <summary>
        /// Also stores the stripped record in the setupRecord field, which is emptied first. It
        /// returns null if the exchange fails or if the reply's opcode is not setupRecord, but only
        /// a failed exchange posts Timeout.
        /// </summary>
        public byte[] QuerySetupRecord()
        {
            setupRecord = new byte[] { };

            var message = PrepareSendData(OpCodes.querySetupRecord);

            var data = SendAndReceive(message);

            if (ParseAnswer(data) == OpCodes.setupRecord)
            {
                // Drops the 4 opcode bytes; for example, a 130-byte reply yields a 126-byte
                // record.
                setupRecord = new byte[data.Length - OPCODES_LENGTH];
                Array.Copy(data, 4, setupRecord, 0, data.Length - OPCODES_LENGTH);

                return setupRecord;
            }

            return null;
        }

        private byte[] setupRecord;
        public byte[] DisableNode()
        {
            // This local shadows the field but holds the same array QuerySetupRecord stored there,
            // so the edits below change the field too.
            var setupRecord = QuerySetupRecord();

            if (setupRecord == null)
            {
                return null;
            }
            // Records of 29 bytes or fewer are written back unchanged. Clearing the low nibble of
            // byte 28 makes a later parse report AutoStartEnabled as false.
            if (setupRecord.Length > 29)
            {
                setupRecord[28] &= 0b1111_0000;
                setupRecord[29] |= 0b0000_0001;
            }

            var message = PrepareSendData(OpCodes.setSetupRecord, setupRecord);

            // Returns the raw reply without checking for setSetupRecordAck; OnReceive only tests
            // it for null.
            return SendAndReceive(message);
        }

        public byte[] EnableNode()
        {

            var setupRecord = QuerySetupRecord();

            if (setupRecord == null)
            {
                return null;
            }

            log.Info(Utils.ByteArrayToString(setupRecord, false, 28, 29));

            // A low nibble of 5 is what XPortResult reads as AutoStartEnabled.
            if (setupRecord.Length > 29)
            {
                // Sets the low nibble to 5 and bits 6 and 7, keeping bits 4 and 5.
                setupRecord[28] = (byte)((setupRecord[28] & 0b1111_0000) | 0b1100_0101);
                setupRecord[29] |= 0b0000_0001;
            }

            var message = PrepareSendData(OpCodes.setSetupRecord, setupRecord);

            return SendAndReceive(message);
        }

        private void GetNodeIP()
        { }
        private void SetIpAddress()
        { }
        private void SearchNodes()
        { }
        private void RedirectNode()
        { }
        private void ParseChannelSetup()
        { }
        private void ParseSetupRecord()
        { }

        /// <summary>
        /// Reads the first 4 bytes most significant first, mirroring GetOpCodeData; for example, a
        /// reply starting 00 00 00 F9 gives 249, setupRecord. Null input, input shorter than 4
        /// bytes and any exception give error, while an unlisted value is cast through unchanged.
        /// </summary>
        private static OpCodes ParseAnswer(byte[] message)
        {
            try
            {
                if (message == null || message.Length <= 3)
                {
                    return OpCodes.error;
                }
                var reversedMessage = new byte[4];
                Array.Copy(message, reversedMessage, OPCODES_LENGTH);
                Array.Reverse(reversedMessage);
                return (OpCodes)BitConverter.ToInt32(reversedMessage);
            }
            catch
            {
                return OpCodes.error;
            }
        }

        private void parseFirmwareInformation(byte[] data)
        {
            var splitData = new System.Collections.Generic.List<byte[]>(3);

            int position = 0;
            Array.Copy(data, position, splitData[0], 0, 15);
            Array.Copy(data, position + 16, splitData[1], 0, 8);
            Array.Copy(data, position + 24, splitData[2], 0, 8);
        }


        /// <summary>
        /// These are the 32-bit opcodes that lead each datagram; this actor uses only
        /// querySetupRecord, setupRecord, setSetupRecord and error.
        /// </summary>
        public enum OpCodes
        {
            //device commands
            error = -1,
            reset = 3,
            queryFirmwareInformation = 246,
            firmwareInformation = 247,

            querySetupRecord = 248,
            setupRecord = 249,
            setSetupRecord = 250,
            setSetupRecordAck = 251,
            setIpAddress = 252,
            setSetupRecordEx = 253,

            setSetupRecord1 = 193,
            querySetupRecord2 = 226,
            setSetupRecord2 = 194,
            querySetupRecord3 = 227,
            setSetupRecord3 = 195,

            //device channel commands
            getFunction = 16,
            getDirection = 17,
            getActiveLevel = 18,
            getState = 19,
            setDirection = 25,
            setActiveLevel = 26,
            setState = 27
        }
    }

    /// <summary>
    /// Carries a result to the parent: Action and Data come from the constructor or are set by the
    /// sender. The address and port properties are filled only when the result is built with
    /// IsSetupRecord true and data longer than 10 bytes.
    /// </summary>
    public class XPortResult
    {
        public String Unit_IPAddress { get; private set; }
        public int NumberBitSubnetting { get; private set; }
        public String Gateway_IPAddress { get; private set; }
        public int Own_TCPPort { get; private set; }
        public int Remote_TCPPort { get; private set; }
        public String Remote_IPAddress { get; private set; }
        public bool AutoStartEnabled { get; private set; }
        public XPortState Action { get; set; }
        public byte[] Data { get; set; }
        public byte[] SetupRecord { get; private set; }

        public XPortResult(byte[] data = null, bool IsSetupRecord = false)
        {
            Action = XPortState.NotDefined;
            Data = data;

            if (IsSetupRecord)
            {
                ProcessRecordData(data);
            }
        }

        private void ProcessRecordData(byte[] data)
        {
            if (data != null && data.Length > 10)
            {
                // Takes the unit address from bytes 0 to 3, the gateway from bytes 12 to 15 and
                // the remote address from bytes 24 to 27; the subnet bit count is byte 6.
                Unit_IPAddress = Utils.ByteArrayToString(data, true, 0, 3);
                NumberBitSubnetting = data[6];
                Gateway_IPAddress = Utils.ByteArrayToString(data, true, 12, 15);
                // Ports are stored low byte first: byte 20 = 0x10 and byte 21 = 0x27 give 0x2710,
                // which is 10000.
                Own_TCPPort = (data[21] << 8) + data[20];
                Remote_TCPPort = (data[23] << 8) + data[22];
                Remote_IPAddress = Utils.ByteArrayToString(data, true, 24, 27);
                // True only when the low nibble of byte 28 is 5, as EnableNode writes; for
                // example, 0xC5 gives true and 0xC0 gives false.
                AutoStartEnabled = (data[28] & 0x0f) == 5;
                Print();
            }
        }

        /// <summary>
        /// Writes to the console rather than the actor log, and leaves out AutoStartEnabled.
        /// </summary>
        public void Print()
        {
            Console.WriteLine(Unit_IPAddress + " IP address of the unit");
            Console.WriteLine(NumberBitSubnetting + " Subnet: NumberBitSubnetting)");
            Console.WriteLine(Gateway_IPAddress + " Gateway IP");
            Console.WriteLine(Own_TCPPort + " Own TCP Port");
            Console.WriteLine(Remote_TCPPort + " Remote TCP Port");
            Console.WriteLine(Remote_IPAddress + " Remote IP");
        }
    }
}
