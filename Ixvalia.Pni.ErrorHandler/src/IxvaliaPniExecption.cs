/*
 * Declares a serializable exception whose only constructor takes a message for Exception.
 */
using System;
namespace Ixvalia.Pni.ErrorHandler
{
	[Serializable]
	public class IxvaliaPniExecption : Exception
	{
		public IxvaliaPniExecption(string message)
			: base(message)
		{
		}
	}
}
