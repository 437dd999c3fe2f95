/*
 * Builds a frame by putting ESC_START before the payload and ESC_STOP after it. Any payload byte
 * equal to one of the three control bytes is replaced by ESC_ESC followed by that byte XORed with
 * ESC_MASK, so control bytes only ever appear as delimiters. Unframe reverses this with a small
 * state machine, and TryUnframe only reports whether a complete frame is present.
 */
using System;

namespace Siemens.Rtls.Configuration.Protocols
{
	public class Framing
	{
		public const byte ESC_START = 0x7F;
		public const byte ESC_STOP = 0x8F;
		public const byte ESC_ESC = 0x1B;

		public const byte ESC_MASK = 0x20;


		public static byte[] Frame(byte[] buffer)
		{
			var out_message = new byte[1];

			out_message[0] = ESC_START;

			for(int i=0; i< buffer.Length; i++)
			{
				if(buffer[i] == ESC_START || buffer[i] == ESC_STOP || buffer[i] == ESC_ESC)
				{
					// Example: the payload {0x01, 0x7F} becomes 7F 01 1B 5F 8F, because 0x7F ^
					// 0x20 = 0x5F.
					out_message = Utils.AddByteToArray(out_message, ESC_ESC);
					out_message = Utils.AddByteToArray(out_message, (byte)(buffer[i] ^ ESC_MASK));
				}
				else
				{
					out_message = Utils.AddByteToArray(out_message, buffer[i]);
				}
			}

			out_message = Utils.AddByteToArray(out_message, ESC_STOP);

			return out_message;
		}

		public static bool TryUnframe(byte[] testData)
		{
			byte[] testResult = new byte[]{};
			return Unframe(testData, out testResult);

		}

		/// <summary>
		/// Returns true at the first stop byte seen in data state and ignores any bytes after it.
		/// Returns false when the buffer ends before a stop byte, or when a non-start byte arrives
		/// while waiting for a start. A stop byte directly after ESC_ESC is unescaped as data
		/// rather than ending the frame.
		/// </summary>
		public static bool Unframe(byte[] buffer, out byte[] result)
		{
			//Serial State Machine
			int state =0;// Wait Start
			result = new byte[0];

			if(buffer == null)
				return false;

			try{

				for(int i=0; i< buffer.Length; i++)
				{
					// A new start byte resets the state and clears the result, so
					// bytes from an earlier unfinished frame are dropped.
					if(buffer[i] == ESC_START)
					{
						result = new byte[0];
						state = 1; //Data available
					}
					else
						if(buffer[i] == ESC_ESC && state == 1)
						state = 3; //Last byte was ESC, waiting for X-OR byte
					else
						if(state == 3)
					{
						result = Utils.AddByteToArray(result, (byte)(buffer[i] ^ ESC_MASK));
						state = 1;
					}
					else
						if(buffer[i] == ESC_STOP && state == 1) //Only valid in data
					{
						state = 0;
						return true;
					}
					else
						if(state == 1)
					{
						result = Utils.AddByteToArray(result, buffer[i]);
					}
					else
					{

						Console.WriteLine("Data to unframe is not valid:");

						Console.WriteLine(BitConverter.ToString(buffer).Replace("-", ":") );

						return false;
					}
				}

			}
			catch{
				Console.WriteLine("Exception UnFrameBuffer");
				return false;
			}
			return false;
		}	

	}
}
