using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Siemens.Rtls.Configuration.Communication;
using Siemens.Rtls.Configuration.Protocols;

namespace Siemens.Rtls.Configuration
{
	public class Utils
	{

		public static string ByteArrayToString(byte[] srcArray, bool decicalOn = false, int start = -1, int stop = -1)
		{
			var result = "";

			if(srcArray == null)
				return result;

			byte[] slicedArray = new byte[0];
			// Slicing applies only when start >= 0 and stop >= start. Both bounds are inclusive,
			// so start 1 and stop 3 copies 3 bytes.
			if (start >= 0 && stop >= start)
			{
				slicedArray = new byte[stop - start + 1];
				Array.Copy(srcArray, start, slicedArray, 0, stop - start + 1);
			}
			else
			{
				slicedArray = srcArray;
			}
			if(!decicalOn)
				result = BitConverter.ToString(slicedArray).Replace("-", ":");
			else {
				for (int i = 0; i < slicedArray.Length; i++) {
					result += slicedArray [i].ToString () + ".";
				}
				// Removes the trailing dot. An empty array leaves the result empty.
				if (result.Length > 0)
					result = result.Remove (result.Length -1, 1);
			}

			return result;
		}

		/// <summary>
		/// Adds the offset in place to every byte except the last, so the caller's array changes.
		/// Example: with the default 49, byte 0 becomes '1'.
		/// </summary>
		public static string ByteArrayToAsciiString(byte[] data, int offset = 49)
		{
			for(int i=0; i<data.Length-1; i++)
			{
				data[i]+=(byte)offset;
			}

			return new ASCIIEncoding().GetString(data);


		}

		public static byte[] AddByteToArray(byte[] oldArray, byte newByte)
		{
			byte[] newArray =new byte[oldArray.Length+1];
			oldArray.CopyTo(newArray,0);

			newArray[newArray.Length-1] = newByte;
			return newArray;
		}

		/// <summary>
		/// Joins all chunks, splits them before every ESC_START byte, and keeps the frames that
		/// unframe. An incomplete piece is returned only when it is the last one, so it can be
		/// joined with the next data. Earlier broken pieces are dropped.
		/// </summary>
		public static void DeserializeData(List<byte[]> IncomingMessages, out List<byte[]> DeserializedMessages, out byte[] IncompleteMessage)
		{	
			DeserializedMessages = new List<byte[]>();
			IncompleteMessage = new byte[0];
			byte[] incomingData = new byte[0];

			//First, we want to combine all Messages into a single array
			foreach(var Mesg in IncomingMessages)
			{
				byte[] combined = new byte[Mesg.Length + incomingData.Length];
				Array.Copy(incomingData, combined, incomingData.Length);
				Array.Copy(Mesg, 0, combined, incomingData.Length, Mesg.Length);

				incomingData = combined;
			}

			//Second, we split the data by 127 bytes
			var minimalMsgList = new List<List<byte>>();
			var currentList = new List<byte>();

			foreach(var singleByte in incomingData)
			{
				if(singleByte == Framing.ESC_START && currentList.Count > 0)
				{
					minimalMsgList.Add(currentList);
					currentList = new List<byte>();
				}
				currentList.Add(singleByte);
			}

						
			if(currentList.Count > 0)
				minimalMsgList.Add(currentList);

			foreach(var singleMsg in minimalMsgList)
			{
				var singleMsgArray = singleMsg.ToArray();
				//If the Data is complete, we can add it to our "result" list
				if(Framing.TryUnframe(singleMsgArray))
				{
					DeserializedMessages.Add(singleMsgArray);
				}
				//If, not then recognize the current array as incomplete and only return the most recent split. 
				else if(singleMsg == minimalMsgList.Last())
					{
						IncompleteMessage = singleMsgArray;

					}	
			}
		}
	}
}
