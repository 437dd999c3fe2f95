/*
 * Static logging facade over one private instance. Each level method passes its MessageType to
 * WriteMessage, along with the call-site file and line that the compiler supplies. WriteMessage
 * adds the calling method taken from the stack and hands off to WriteMessageInternal.
 * WriteMessageInternal builds a semicolon-separated line, optionally echoes it to the console,
 * raises LogEvent, appends any exception text and writes the entry to a daily per-machine file.
 * File writes are serialised by a writer lock and retried for about a second; if writing fails or
 * times out, the text goes to the console instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Siemens.Rtls.Configuration
{
    public class Logger
    {
        public enum MessageType
        {
            SUCCESS,
            INFO,
            ERROR,
            DEBUG,
            NOTICE
        };

        /// <summary>
        /// Carries the raw parts of one entry to LogEvent subscribers, without CSV formatting and
        /// without the appended exception text.
        /// </summary>
        public class LogEventArgs : EventArgs
        {
            public readonly DateTime dateTime;
            public readonly string caller;
            public readonly MessageType messageType;
            public readonly string message;
            public readonly Exception exception;

            public LogEventArgs(DateTime dateTime, string caller, MessageType messageType, string message, Exception exception)
            {
                this.dateTime = dateTime;
                this.caller = caller;
                this.messageType = messageType;
                this.message = message;
                this.exception = exception;
            }
        }

        /// <summary>
        /// Static methods route through this single instance, so every caller in the process shares
        /// one locker.
        /// </summary>
        private static readonly Logger instance = new Logger();

        public static bool logToConsoleAsWell = false;
        public static string fileNameSuffix = "_configuration.csv";
        /// <summary>
        /// Resolved once, from the current directory at type initialisation. The trailing separator
        /// lets logFile append a file name directly.
        /// </summary>
        private static readonly string logDir = Path.Combine(Environment.CurrentDirectory, "Log") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Recomputed on every read, so entries written after midnight go to a new file, e.g. on
        /// machine HOST: Log/&lt;yyyy_MM_dd_&gt;HOST_configuration.csv.
        /// </summary>
        public static string logFile
        {
            get
            {
                return logDir + DateTime.Now.ToString("yyyy_MM_dd_") + Environment.MachineName + fileNameSuffix;
            }
        }

        /// <summary>
        /// Invoked synchronously with a null sender before the file write; exceptions thrown by
        /// handlers are swallowed.
        /// </summary>
        public static EventHandler<LogEventArgs> LogEvent = null;

        private ReaderWriterLock locker = new ReaderWriterLock();

        private Logger()
        {

        }

        /// <summary>
        /// The level methods differ only in the MessageType they pass. Callers should leave the
        /// last two arguments unset so the compiler fills in the real call site.
        /// </summary>
        public static void Debug(string Message,
                                 Exception Exception = null,
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteMessage(Message, MessageType.DEBUG, Exception, sourceFilePath, sourceLineNumber);
        }

        public static void Info(string Message,
                        Exception Exception = null,
                        [CallerFilePath] string sourceFilePath = "",
                        [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteMessage(Message, MessageType.INFO, Exception, sourceFilePath, sourceLineNumber);
        }

        public static void Notice(string Message,
                        Exception Exception = null,
                        [CallerFilePath] string sourceFilePath = "",
                        [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteMessage(Message, MessageType.NOTICE, Exception, sourceFilePath, sourceLineNumber);
        }

        public static void Success(string Message,
                                   Exception Exception = null,
                                   [CallerFilePath] string sourceFilePath = "",
                                   [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteMessage(Message, MessageType.SUCCESS, Exception, sourceFilePath, sourceLineNumber);
        }

        public static void Error(string Message,
                                 Exception Exception = null,
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteMessage(Message, MessageType.ERROR, Exception, sourceFilePath, sourceLineNumber);
        }

        public static void WriteMessage(string Message, MessageType Type = MessageType.INFO, Exception Exception = null,
                               [CallerFilePath] string sourceFilePath = "",
                               [CallerLineNumber] int sourceLineNumber = 0)
        {
            string line = "";

            try
            {
                string fileName = Path.GetFileName(sourceFilePath);

                // Frame 1 is whoever called WriteMessage, so when it is reached through Info,
                // Debug and the others, that frame is the Logger level method, not the user's
                // code.
                StackTrace st = new StackTrace();
                MethodBase mb = st.GetFrame(1).GetMethod();
                var stackFrame = st.GetFrame(1);

                // Produces e.g.
                // "Source::Scanner.cs::Line::42->Siemens.Rtls.Configuration.Logger,Info()".
                line = string.Format("Source::{0}::Line::{1}->{2},{3}()", fileName, sourceLineNumber, mb.ReflectedType.FullName, mb.Name);
            }
            catch
            {
                // Used if the frame lookup throws; it keeps the full source path instead of just
                // the file name.
                line = string.Format("Source::{0}::Line::{1}", sourceFilePath, sourceLineNumber);
            }

            // Semicolons are replaced because ';' separates the fields of the logged line.
            instance.WriteMessageInternal(line.Replace(';', ','), Message, Exception, Type);
        }

        private void WriteMessageInternal(string caller, string Message, Exception Exception = null, MessageType Type = MessageType.INFO)
        {
            DateTime currentTime = DateTime.Now;

            string time = currentTime.ToString("yyyy.MM.dd HH:mm:ss:ffff");

            StringBuilder sb = new StringBuilder();

            // Written with the current culture's default DateTime format.
            sb.Append(currentTime);
            sb.Append("; ");
            sb.Append(Message);
            sb.Append("; ");
            // Field order is time; message; type name; caller.
            sb.Append(string.Format("{0}", Type)); // MessageType::INFO
            sb.Append("; ");
            sb.Append(caller);

            // Captured before the newline and exception text are added, so the console and
            // fallback output only ever get this single line.
            string logMessageCSV = sb.ToString();

            if (logToConsoleAsWell)
            {
                Console.WriteLine(logMessageCSV);
            }

            try
            {
                LogEvent?.Invoke(null, new LogEventArgs(currentTime, caller, Type, Message, Exception));
            }
            catch
            {
                //just in case handling
            }

            // The newline ends the entry; exception message and stack trace follow on their own
            // lines, so such an entry spans several lines of the file.
            sb.Append(Environment.NewLine);

            if (Exception != null)
            {
                if (logToConsoleAsWell)
                {
                    Console.WriteLine(Exception.Message);
                    Console.WriteLine(Exception.StackTrace);
                }

                sb.Append(Exception.Message);
                sb.Append(Environment.NewLine);
                sb.Append(Exception.StackTrace);
                sb.Append(Environment.NewLine);
            }

            string logMessageLong = sb.ToString();

            try
            {
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }

                AppendLine(logFile, logMessageLong);
            }
            catch
            {
                // Directory creation or file write failed; print the short line unless it was
                // already echoed above.
                if (!logToConsoleAsWell)
                {
                    Console.WriteLine(logMessageCSV);
                }
            }
        }

        private void AppendLine(string path, string newText)
        {
            try
            {
                // Waits effectively without limit; this lock coordinates threads of this process
                // only, while the retry loop below covers the file being held elsewhere.
                this.locker.AcquireWriterLock(Int32.MaxValue);

                // A budget of 1000 ms at 10 ms per failed attempt allows up to 100 attempts.
                int timeOut = 1000;

                while (timeOut > 0)
                {
                    try
                    {
                        if (!File.Exists(path))
                        {
                            File.WriteAllText(path, newText);
                            break;
                        }

                        File.AppendAllText(path, newText);

                        break;
                    }
                    catch
                    {
                        Thread.Sleep(10);
                        timeOut -= 10;
                    }
                }

                // Only reached when every attempt threw.
                if (timeOut <= 0)
                {
                    Console.WriteLine("Logfile '" + path + "' in use. Cannot write following log message to file!");

                    if (!logToConsoleAsWell)
                    {
                        // if logToConsoleAsWell is true, the text is already logged to Console above.
                        Console.WriteLine(newText);
                    }
                }

            }
            finally
            {
                // Runs even if the console output above throws, so later writers are not blocked.
                this.locker.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// BitConverter yields "0A-1B", which becomes "0A:1B"; a null array throws inside the try,
        /// and the exception text is returned instead.
        /// </summary>
        public static string ByteArrayToString(byte[] data)
        {
            string message = "";

            try
            {
               message = System.BitConverter.ToString(data).Replace("-", ":");
            }
            catch(Exception e)
            {
                message = e.ToString();
            }
            return message;
        }
    }
}
