/*
 * Collects operation identifiers and timestamped operation entries in one in-memory
 * ConfigrautionsLog and can write that log out as JSON. Each public method first checks the static
 * ShouldLog switch, which starts false, so nothing is recorded or written until a caller sets it
 * to true. Adding and writing take the same lock, so a write does not serialize the log while one
 * of these methods is enqueuing. Nothing here removes entries, so each write holds every entry
 * added here so far.
 */
using Ixvalia.Pni.Core.Interfaces;
using System;
using System.Collections.Concurrent;

namespace Ixvalia.Pni.Utilities
{
    public static class ConfigurationsLogger
    {
        /// <summary>
        /// Shared instance created once by the static constructor; every method here works on it.
        /// </summary>
        private static readonly ConfigrautionsLog _ConfigrutionsLog;
        private static readonly object _lock = new object();
        public static bool ShouldLog = false;
        static ConfigurationsLogger()
        {
            _ConfigrutionsLog = new ConfigrautionsLog();
        }

        /// <summary>
        /// Method to write data to a local file.
        /// </summary>
        /// <param name="overiteExisting"></param>
        public static void WriteToLocal(bool overiteExisting = true)
        {
            if (ShouldLog == false)
            {
                return;
            }
            lock (_lock)
            {
                // The relative file name is resolved by JsonUtility against the directory of the
                // executing assembly.
                JsonUtility.WriteToJsonFile("configruationslog.json", _ConfigrutionsLog, overiteExisting);
            }
        }

        public static void AddOperationsIdentifier(string identifier)
        {
            if (ShouldLog == false)
            {
                return;
            }
            lock (_lock)
            {
                _ConfigrutionsLog.CurrentOperations.Enqueue(identifier);
            }
        }

        /// <summary>
        /// Method to add an operation log into the configrationsLog instance.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="operationIdentifier"></param>
        /// <param name="operationLogType"></param>
        /// <param name="logMessage"></param>
        /// <param name="description"></param>
        public static void AddOperationLog(DateTime dateTime, string operationIdentifier, OperationLogType operationLogType, string logMessage,
            RequestPriorityType priorityType = RequestPriorityType.Low,
            RequestPriorityValue priorityValue = RequestPriorityValue.Low,
            string description = "", string deviceIdentifier = "",string objectId="",string threadId="")
        {
            if (ShouldLog == false)
            {
                return;
            }
            lock (_lock)
            {
                // The timestamp comes from the caller, so the queue keeps the order of the calls,
                // which need not match the order of the timestamps.
                _ConfigrutionsLog.OperationLogs.Enqueue(new OperationLog { OperationIdentifier = operationIdentifier, LogTime = dateTime, LogType = operationLogType, LogMessage = logMessage, Description = description, DeviceIdentifier = deviceIdentifier,PriorityType= priorityType,PriorityValue=priorityValue, ObjectId = objectId,ThreadId=threadId });
            }
        }
    }

    /// <summary>
    /// Container for the two queues that gets serialized to JSON. The internal constructor means
    /// only this assembly can create one, and ConfigurationsLogger keeps its own instance in a
    /// static field.
    /// </summary>
    public class ConfigrautionsLog
    {
        public ConcurrentQueue<string> CurrentOperations { get; set; }

        public ConcurrentQueue<OperationLog> OperationLogs { get; set; }

        internal ConfigrautionsLog()
        {
            CurrentOperations = new ConcurrentQueue<string>();
            OperationLogs = new ConcurrentQueue<OperationLog>();
        }
    }
}
