/*
 * Static console logger that can be switched on or off, covering actor lifecycle, message receipt,
 * client status and IO traffic. Every method returns at once unless the public CanLog flag is
 * true, and that flag starts false. Each write saves the console foreground colour, prints one
 * line stamped with the local long time string in a colour for that event kind, then restores the
 * colour. Registered listeners are notified only from LogMessageReceived, and only while logging
 * is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.Core.Interfaces
{
    public static class ConsoleLogger
    {
        #region Public Fields

        /// <summary>
        /// Master switch; a static bool starts false, so nothing is written or forwarded until a
        /// caller sets it.
        /// </summary>
        public static bool CanLog;


        #endregion

        #region Private Fields

        /// <summary>
        /// Callbacks that LogMessageReceived feeds with the message type; the static constructor
        /// creates the list, so it is never null.
        /// </summary>
        private static IList<Action<string>> _ActorMessageListeners;

        #endregion

        #region Constructor

        static ConsoleLogger()
        {
            _ActorMessageListeners = new List<Action<string>>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the listener unless an equal delegate is already registered, so registering the
        /// same method twice still gives one callback per message.
        /// </summary>
        public static void RegisterActionMessageListener(Action<string> listener)
        {
            if (_ActorMessageListeners.Any(x => x.Equals(listener)) == false)
            {
                _ActorMessageListeners.Add(listener);
            }
        }

        /// <summary>
        /// Removes the listener when an equal delegate is present; a listener that was never
        /// registered is ignored.
        /// </summary>
        public static void UnRegisterActionMessageListener(Action<string> listener)
        {
            if (_ActorMessageListeners.Any(x => x.Equals(listener)))
            {
                _ActorMessageListeners.Remove(listener);
            }
        }

        public static void LogActorCreated(string actorName)
        {
            if (CanLog == false)
            {
                return;
            }

            // Saves the current colour so the green line does not change the colour of later
            // console output.
            var color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("Actor Started : " + actorName + " + " + DateTime.Now.ToLongTimeString());
            Console.ForegroundColor = color;
        }

        public static void LogActorTerminated(string actorName)
        {
            if (CanLog == false)
            {
                return;
            }

            var color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("Actor Terminated : " + actorName + " + " + DateTime.Now.ToLongTimeString());
            Console.ForegroundColor = color;
        }

        public static void LogMessageReceived(string actorName, string messageType)
        {
            if (CanLog == false)
            {
                return;
            }

            // Listeners run before the console line is printed and only while CanLog is true; each
            // receives only the message type, not the actor name.
            foreach (Action<string> action in _ActorMessageListeners)
            {
                action?.Invoke(messageType);
            }

            var color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("'" + messageType + "' message received by actor '" + actorName + "'+ " +
                              DateTime.Now.ToLongTimeString());
            Console.ForegroundColor = color;
        }

        public static void Log(string message)
        {
            if (CanLog == false)
            {
                return;
            }

            var color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine(message + " " + DateTime.Now.ToLongTimeString());
            Console.ForegroundColor = color;
        }

        public static void LogClientStatus(string message)
        {
            if (CanLog == false)
            {
                return;
            }

            var color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Magenta;
            Console.WriteLine("Sending message to client : '" + message + "'+ " + DateTime.Now.ToLongTimeString());
            Console.ForegroundColor = color;
        }

        public static void LogIoRequestReceived(string request)
        {
            if (CanLog == false)
            {
                return;
            }

            var color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("\nReceived IO request : " + request + "+ " + DateTime.Now.ToLongTimeString());
            Console.ForegroundColor = color;
        }

        public static void LogIoResponseRecieved(string response)
        {
            if (CanLog == false)
            {
                return;
            }

            var color = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("\nReceived IO response : " + response + "+ " + DateTime.Now.ToLongTimeString());
            Console.ForegroundColor = color;
        }

        #endregion
    }
}
