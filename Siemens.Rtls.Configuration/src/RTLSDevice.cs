/*
 * An Akka actor that drives one network-attached device through a chain of self-sent
 * RTLSDeviceAction steps. First an XPort child actor fetches a setup record, and autoconnect may
 * be disabled. Next a TcpClient child actor connects, and a framed probe is sent whose 6-byte
 * reply becomes the destination address. Finally the ID block is requested and a Dataset is loaded
 * from it. After that, GetValue and SetValue commands become MessageBlocks. HandleSendQueue sends
 * their commands one at a time, and each matching reply clears SendQueueIsBusy, which releases the
 * next command.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Akka.Actor;
using Akka.Event;
using Akka.Routing;
using Siemens.Rtls.Configuration.Communication;
using Siemens.Rtls.Configuration.DevicePropteries;
using Siemens.Rtls.Configuration.Protocols;

namespace Siemens.Rtls.Configuration
{
	public class RTLSDevice : UntypedActor
	{
		#region Properties
		public DeviceState CurrentDeviceState { get; private set;}
		public string IP { get; private set; }
		public int Port { get; private set; }
		public byte[] DestinationAddress { get; private set;}

		/// <summary>
		/// This is a byte, so it wraps from 255 to 0. It is stamped on each sent message, and a
		/// reply is matched to the last sent message by this ID.
		/// </summary>
		private byte currentMessageID = 0;
		private byte currentMessageBlockID = 0;

		/// <summary>
		/// Every sent message is appended here. HandleIncomingData only ever compares a reply
		/// against the last entry.
		/// </summary>
		private List<Message> allMessages = new List<Message>();
		private Message currentMessage;
		private MessageBlock currentMessagBlock;
		/// <summary>
		/// Holds the single commands waiting to be sent. A block's commands are moved here only
		/// when this queue is empty, so blocks are sent one after another and never interleaved.
		/// </summary>
		private ConcurrentQueue<Command> SendMessageQueue = new ConcurrentQueue<Command>();
		private ConcurrentQueue<MessageBlock> SendMessageBlockQueue = new ConcurrentQueue<MessageBlock>();

		private IDBlock IDBlock;
		private Dataset Dataset;
		/// <summary>
		/// Set when a command is sent and cleared when a reply with the matching message ID
		/// arrives. While it is set, HandleSendQueue does nothing, which keeps at most one command
		/// outstanding.
		/// </summary>
		private bool SendQueueIsBusy;

		#endregion

		#region Fields

		#region TCP and XPort

		/// <summary>
		/// Each child actor runs in its own actor system. The system is created on first use,
		/// reused by later actors, and terminated in PostStop.
		/// </summary>
		private ActorSystem tcpActorSystem;
        private IActorRef tcpActorReference;
        private ActorSystem xportActorSystem;
        private IActorRef xportActorReference;

		#endregion

		private ILoggingAdapter log = Akka.Event.Logging.GetLogger(Context);

		/// <summary>
		/// Taken from the most recent RTLSCommand, so every reply and event goes to whoever sent
		/// the last command.
		/// </summary>
		private IActorRef parent;

		#endregion
		public RTLSDevice(string ip, int port)
		{
			IP = ip;
			Port = port;
			CurrentDeviceState = new DeviceState();
		}

		public RTLSDevice(int comPort)
		{
		}

		protected override void PostStop()
		{
			xportActorSystem?.Terminate();
			tcpActorSystem?.Terminate();
		}

		protected override void OnReceive (object message)
		{
			#region Data
				if(message is List<byte[]>)
				{
					HandleIncomingData((List<byte[]>)message);
				}
			#endregion

			#region DeviceAPI
				else if(message is RTLSCommand)
				{
					RTLSCommand command = (RTLSCommand)message;
					parent = command.Parent;

					// An existing TCP connection is reported at once; otherwise the initialisation
					// chain starts over from the XPort step.
					if(command.DeviceCommands == InternalCommands.Connect)
					{
						if(CurrentDeviceState.TCPConnected)
						{
							parent.Tell(RTLSDeviceAction.TCPConnected);
						}
						else
						{
							Self.Tell(RTLSDeviceAction.InitRequestReceived);
						}
					}

					else if(command.DeviceCommands == InternalCommands.GetIDBlock)
					{
						if(IDBlock != null)
						{
							parent.Tell(IDBlock);
						}
						else
						{
							parent.Tell(null);
						}
					}

					else if(command.DeviceCommands == InternalCommands.GetValue)
					{
						try{
							// The Dataset only exists after an ID block has arrived, so values can
							// be read or written only after step 4. Exceptions, such as a failing
							// parameter lookup, go back to the parent as text.
							if(Dataset == null)
							{
								parent.Tell(InternalCommandsErros.DatasetNull);
								return;
							}

							var messageblock = new MessageBlock(currentMessageBlockID);

							var param = Dataset.GetParamaterByVarName(command.ParameterName);

							messageblock.SourceParamater = param;							

							foreach(var cmd in param.Commands())
							{

								messageblock.Commands.Add(cmd);
							}

							SendMessageBlockQueue.Enqueue(messageblock);
							currentMessageBlockID += 1;

							Self.Tell(InternalCommands.HandleSendQueue);
						}
						catch(Exception ex)
						{
							parent.Tell(ex.ToString());
						}
					}

					else if(command.DeviceCommands == InternalCommands.SetValue)
					{
						try{
							if(Dataset == null)
							{
								parent.Tell(InternalCommandsErros.DatasetNull);
								return;
							}

							var messageblock = new MessageBlock(currentMessageBlockID);

							var param = Dataset.GetParamaterByVarName(command.ParameterName);

							// Only a byte[] value produces a block; for any other value type
							// nothing is queued and no reply is sent.
							if(command.Value is byte[])
							{
								
							
								var values =(byte[])command.Value;

							foreach(var cmd in param.SetValueCommands(values))
							{

								messageblock.Commands.Add(cmd);
							}	

							SendMessageBlockQueue.Enqueue(messageblock);

							currentMessageBlockID += 1;

							Self.Tell(InternalCommands.HandleSendQueue);
							}
						}
						catch(Exception ex)
						{
							parent.Tell(ex.ToString());
						}
					}



					else if(command.DeviceCommands == InternalCommands.GetState)
					{
						parent.Tell(CurrentDeviceState);
					}

					else if(command.DeviceCommands == InternalCommands.DisableXportAutoConnect)
					{
						xportActorReference.Tell(XPortCommands.DisableNode);
					}
					else if(command.DeviceCommands == InternalCommands.EnableXportAutoConnect)
					{
						xportActorReference.Tell(XPortCommands.EnableNode);
					}

					else if(command.DeviceCommands == InternalCommands.GetDataset)
					{
						parent.Tell(Dataset);
					}

					else if(command.DeviceCommands == InternalCommands.SoftReset)
					{
						// The three commands go straight into the command queue. When no block has
						// been dequeued yet, they are sent in this order with block ID -1, one at
						// a time, each waiting for its reply.
						SendMessageQueue.Enqueue(CommandCollection.SaveToPMEM);
						SendMessageQueue.Enqueue(CommandCollection.SaveToEED);
						SendMessageQueue.Enqueue(CommandCollection.SoftReset);

						Self.Tell(InternalCommands.HandleSendQueue);

						parent.Tell("Softreset in progress");
						//It takes some time to softreset the node, but we don't know how long..

						Thread.Sleep(100);
						// The device state is reset, so connection flags such as TCPConnected
						// start out false again.
						CurrentDeviceState = new DeviceState();
					}

					else if(command.DeviceCommands == InternalCommands.TCPDisconnct)
					{
						if(tcpActorReference == null)
						{
							return;
						}
						else
						{

							tcpActorReference.Tell(TCPState.Closing);
						}
					}

					else
					{
						parent.Tell("novalied InternalCommand received");
					}

				}
			#endregion

			#region InitEvents
				else if(message is XPortResult)
				{
					switch(((XPortResult)message).Action)
					{
						case XPortState.Restarted:
						break;

						case XPortState.Testing:
						break;

						case XPortState.SetupRecordReceived:
						Self.Tell(RTLSDeviceAction.XPortInitialized);
						break;

						case XPortState.Timeout:
						Self.Tell(RTLSDeviceAction.XPortTimedOut);
						break;

						case XPortState.WaitingForRestart:
						log.Info("XPort: Waiting for Restart");
						break;
					}
				}

				else if(message is TCPState)
				{

					var actionState = (TCPState)message;

					// Clearing DestinationAddress means the next 6-byte frame is taken as the
					// address again after a reconnect.
					if(actionState ==TCPState.Disconnected)
					{
						CurrentDeviceState = new DeviceState();
						DestinationAddress = null;
						if(tcpActorReference !=null)
						{
							Console.WriteLine("Connection closed but the actor still active.. stopping the actor");
							tcpActorReference.Tell (Akka.Actor.Kill.Instance);
							xportActorReference.Tell (Akka.Actor.Kill.Instance);
						}
						else
						{
							Console.WriteLine("The tcp actor is closed on TCP disconnect");	
						}

						parent.Tell(actionState);
					}
				}


				else if(message is RTLSDeviceAction)
				{
					var action = (RTLSDeviceAction)message;

					switch(action)
					{
						#region InitRequestReceived
						// A new XPort actor is created on every init request.
						// XPortReceivedSetupRecord is set when the request is sent, and a timeout
						// sets it back to false.
						case RTLSDeviceAction.InitRequestReceived:
						var xPortprops = Akka.Actor.Props.Create(() => new XPort(IP, Self));
						if(xportActorSystem == null)
							xportActorSystem = Akka.Actor.ActorSystem.Create("xportActor");
						xportActorReference = xportActorSystem.ActorOf(xPortprops);

						xportActorReference.Tell(XPortCommands.GetSetupRecord);

						CurrentDeviceState.XPortReceivedSetupRecord = true;
						Console.WriteLine("[" +IP +"] XPort init Request received.");
						break;
						#endregion
						#region XPortTimedOut
						case RTLSDeviceAction.XPortTimedOut:
						CurrentDeviceState.XPortReceivedSetupRecord = false;
						parent.Tell(InternalCommandsErros.XPortTimedOut);
						Console.WriteLine("[" +IP +"] XPort timed out");
						break;
						#endregion
						#region XPortInitialized
						case RTLSDeviceAction.XPortInitialized:
						// On the first pass with AutoDisableEnable set, only DisableNode is sent.
						// When a DisableNode message reaches this actor, the XPortCommands branch
						// clears the flag and re-sends XPortInitialized, so the second pass
						// creates the TCP actor.
						if(CurrentDeviceState.AutoDisableEnable == true)
						{
							Console.WriteLine("[" +IP +"] [INIT Step 1] Disabeling Autoconnect");
							xportActorReference.Tell(XPortCommands.DisableNode);  
						}
						else
						{
							var tcpProps = Akka.Actor.Props.Create(() => new TcpClient(IP, Port, Self));
							if(tcpActorSystem == null)
								tcpActorSystem = Akka.Actor.ActorSystem.Create("tcpActor");
							tcpActorReference = tcpActorSystem.ActorOf(tcpProps);


							CurrentDeviceState.XPortInitialized = true;
							Console.WriteLine("[" +IP +"] [INIT Step 1] XPort initialized");
						}

						break;
						#endregion
						#region TCPConnected
						case RTLSDeviceAction.TCPConnected:
						// These bytes are what Framing.Frame produces for the one-byte payload
						// 0x01.
						var message_ = new byte[]{0x7F, 0x01, 0x8F};

						tcpActorReference.Tell(message_);

						CurrentDeviceState.TCPConnected = true;
						Console.WriteLine("[" +IP +"] [Step 2] TCP connected");
						break;
						#endregion
						#region DeviceAddressReceived
						case RTLSDeviceAction.DeviceAddressReceived:
						// The ID block request is sent outside any block, so its reply is never
						// added to a MessageBlock.
						SendMessage(CommandCollection.IDBlockMainCPU, -1, 1000, 3);

						CurrentDeviceState.DeviceAddressRecieved = true;
						Console.WriteLine("[" +IP +"] [Step 3] Device address received");
						break;
						#endregion
						#region IDBlockReceived
						case RTLSDeviceAction.IDBlockReceived:

						Console.WriteLine("[" +IP +"] [Step 4] init done");
						CurrentDeviceState.IDBlockReceived = true;
		

						parent.Tell(RTLSDeviceAction.IDBlockReceived);
						break;
						#endregion
						#region MessageReceived
						case RTLSDeviceAction.MessageReceived:

						break;
						#endregion
						#region MessageBlockReceived
						case RTLSDeviceAction.MessageBlockReceived:

						parent.Tell(currentMessagBlock);
						Console.WriteLine("[" +IP +"] Messageblock received");
						break;
						#endregion
						#region TCPTimedOut
						case RTLSDeviceAction.TCPTimedOut:
						CurrentDeviceState.TCPConnected = false;
						CurrentDeviceState.DeviceAddressRecieved = false;
						CurrentDeviceState.IDBlockReceived = false;
						parent.Tell(InternalCommandsErros.TCPConnectTimedOut);
						break;
						#endregion
					}

					return;
				}
			#endregion

			#region InternalCommands
				else if(message is InternalCommands)
				{
					var command = (InternalCommands)message;
					switch(command)
					{
						#region HandleSendQueue
						// Example with one two-command block: the first call finds the command
						// queue empty, moves both commands over, makes the block current and calls
						// itself again. The next call sends the first command and sets busy. Its
						// reply clears busy and triggers the second command. After that reply,
						// both queues are empty and nothing happens.
						case InternalCommands.HandleSendQueue:
						if(!SendQueueIsBusy)
						{
							Command nextCommand;

							var success = SendMessageQueue.TryDequeue(out nextCommand);

							if(success)
							{


								// A queued command takes the current block's ID. SoftReset enqueues
								// commands directly, so before any block has been dequeued they are
								// sent outside a block with block ID -1.
								if (currentMessagBlock==null)
								{
									SendMessage(nextCommand, -1, 1000, 3);
									SendQueueIsBusy =true;
								}
								else
								{
									SendMessage(nextCommand, currentMessagBlock.ID, 1000, 3);
									SendQueueIsBusy =true;
								}

							}
							else
							{
								MessageBlock nextBlock;
								success = SendMessageBlockQueue.TryDequeue(out nextBlock);
								if(success)
								{
									foreach(var item in nextBlock.Commands)
									{
										SendMessageQueue.Enqueue(item);
									}

									currentMessagBlock = nextBlock;

									Self.Tell(InternalCommands.HandleSendQueue);
								}
							}
						}

						break;
						#endregion
					}
				}
			#endregion

			#region XPortAPI
				else if(message is XPortCommands)
				{
					var xCommand = (XPortCommands)message;
					if((XPortCommands)message == XPortCommands.DisableNode && CurrentDeviceState.AutoDisableEnable)
					{
						CurrentDeviceState.AutoDisableEnable = false;
						Self.Tell(RTLSDeviceAction.XPortInitialized);
					}
				}
			#endregion
		}

		/// <summary>
		/// While no destination address is known, only a 6-byte unframed payload is used, and the
		/// return skips the remaining frames in the list. After that, only port-2 PMGR packets with
		/// a payload are parsed further, as SMGR replies.
		/// </summary>
		private void HandleIncomingData(List<byte[]> resultMessages)
		{	
				for(int i=0; i<resultMessages.Count; i++)
				{
					byte[] parsedResult;

					if(Framing.Unframe(resultMessages[i], out parsedResult))
						{

							if(DestinationAddress==null)
							{

								if(parsedResult.Length==6)
								{
									//PMGR answer we can init the device
									DestinationAddress = parsedResult;
									log.Info("Device Addresse configured: " +Utils.ByteArrayToString(DestinationAddress));
									Self.Tell(RTLSDeviceAction.DeviceAddressReceived);
									return;
								}
							}
							else
							{
								var parsedPMGR = new PMGR.ParsedData(parsedResult);

								if(parsedPMGR!=null)
								{

									if(parsedPMGR.Port==2)
									{

										if(parsedPMGR.Payload.Length>0)
										{
											
											var parsedSMGR = new SMGR.ParsedData(parsedPMGR.Payload);

											var message = allMessages[allMessages.Count - 1];
											if(message.MessageID == parsedSMGR.MessageID)
											{
												message.IncomingMessage = new Message.ReceivedData {Timestamp = DateTime.Now, ParsedData = parsedSMGR};

												// Service types 1 and 5 carry an ID block. The
												// Dataset is loaded from its AWTFileName, and this
												// is what enables GetValue and SetValue.
												if(parsedSMGR.ServiceType == 1 || parsedSMGR.ServiceType == 0x05)
												{
													message.IncomingMessage.IDBlock = parsedSMGR.IDBlock;
													IDBlock = parsedSMGR.IDBlock;
													Dataset = new Dataset(IDBlock.AWTFileName);

													log.Info("["+IP+"] Received ID-Block: " + Dataset.Description.Projectname + " " + Dataset.Description.SubProjectname + " "+ Dataset.Description.MainVersion +"." +Dataset.Description.Subversion);
													Self.Tell(RTLSDeviceAction.IDBlockReceived);
												}

												//Successfull handled a message, trigger the sendqueue!
												SendQueueIsBusy =false;
												Self.Tell(InternalCommands.HandleSendQueue);

											}

											// The Contains check stops a repeated reply from being
											// counted twice. A reply for a message sent with block
											// ID -1 is neither added nor logged.
											if(currentMessagBlock!= null && message.MessageID == parsedSMGR.MessageID && !currentMessagBlock.IncomingMessages.Contains(message))
											{
												if(currentMessagBlock.ID==message.MessageBlockID)
												{
													currentMessagBlock.IncomingMessages.Add(message);

													if(currentMessagBlock.Finished)
													{
														Self.Tell(RTLSDeviceAction.MessageBlockReceived);
													}

												}
												else
												{
													//Seemes to occur when input buffer has still data to handle 
													if(message.MessageBlockID!=-1)
													Logger.Notice("MessageBlock IDs does not match: Expected: "+currentMessagBlock.ID + " " + "Result: "+message.MessageBlockID);
												}
											}
										
										}
									}
								}
							}
						}
					else
					{
						log.Info("Message not unframable");
					}
				}
		}

		/// <summary>
		/// The command is wrapped in an SMGR with the current message ID, then in a PMGR addressed
		/// to DestinationAddress on port 2, and the framed bytes go to the TCP actor. This needs
		/// both the TCP actor and the address, so it only works from step 3 on. The message is
		/// recorded before the ID is incremented, so a reply can be matched to it.
		/// </summary>
		private void SendMessage(Command command, int messageBlockID = -1, int timeout = 1000, int maxAttemps = 3)
		{
			currentMessage = new Message(command, timeout, maxAttemps);
			currentMessage.MessageID = currentMessageID;
			currentMessage.MessageBlockID = messageBlockID;


			var smgr = new SMGR(command, currentMessageID);
			currentMessage.OutgoingMessage.SMGRData = smgr;

			var pmgr = new PMGR(smgr.Data, DestinationAddress,port:2, flags: 3328);

			var data = pmgr.FramedData;


			tcpActorReference.Tell(data);

			allMessages.Add(currentMessage);

			tcpActorReference.Tell(currentMessage);

			currentMessageID+=1;
		}

		/// <summary>
		/// Does the same as the GetValue command, but without the Dataset null check and without
		/// catching exceptions.
		/// </summary>
		public void GetValue(string value)
		{


			var messageblock = new MessageBlock(currentMessageBlockID);

			var param = Dataset.GetParamaterByVarName(value);

			messageblock.SourceParamater = param;							

			foreach(var cmd in param.Commands())
			{

				messageblock.Commands.Add(cmd);
			}

			SendMessageBlockQueue.Enqueue(messageblock);

			currentMessageBlockID += 1;

			Self.Tell(InternalCommands.HandleSendQueue);

		}
	}
}
