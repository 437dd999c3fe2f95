using System;
using System.Collections.Generic;
using Siemens.Rtls.Configuration.DevicePropteries;
using Siemens.Rtls.Configuration.Protocols;

namespace Siemens.Rtls.Configuration.Communication
{
    /// <summary>
    /// One sent command with its answer. MessageBlockID is -1 for a message outside any block.
    /// </summary>
    public class Message
    {
        public Command Command { get; private set; }
        public int Timeout { get; private set; }
        public int MaxAttempts { get; private set; }
        public byte MessageID;
        public int MessageBlockID = -1;
        public SentData OutgoingMessage = new SentData();
        public ReceivedData IncomingMessage;

        public Message(Command command, int timeout, int maxAttempts)
        {
            Command = command;
            Timeout = timeout;
            MaxAttempts = maxAttempts;
        }

        public class SentData
        {
            public SMGR SMGRData;
        }

        public class ReceivedData
        {
            public DateTime Timestamp;
            public SMGR.ParsedData ParsedData;
            public IDBlock IDBlock;
        }
    }

    /// <summary>
    /// The commands of one parameter read or write; finished when every command has its answer.
    /// </summary>
    public class MessageBlock
    {
        public byte ID { get; private set; }
        public Parameter SourceParamater;
        public List<Command> Commands = new List<Command>();
        public List<Message> IncomingMessages = new List<Message>();
        public bool Finished { get { return IncomingMessages.Count >= Commands.Count; } }

        public MessageBlock(byte id)
        {
            ID = id;
        }
    }
}
