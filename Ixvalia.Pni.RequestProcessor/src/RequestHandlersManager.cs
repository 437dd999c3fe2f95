/*
 * Tracks request handlers by session identifier and applies pause, IP update, resume and cancel to
 * the background ones as a group. Every method takes one static lock, so calls from all instances
 * are serialized against each other, although the map is itself a concurrent dictionary. Each bulk
 * operation first copies the matching entries into a list, which lets CancelBackgroundOperations
 * remove entries while it loops. The IP update reaches only paused handlers, so it has effect only
 * between a pause and a resume.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.RequestProcessor
{
    public class RequestHandlersManager:IRequestHandlersManager
    {
        #region Members
        private static readonly object _LockObject = new object();
        private IDictionary<string, (IPniRequestHandler, RequestPriorityType)> _CurrentProcessors;

        #endregion

        public RequestHandlersManager()
        {
            _CurrentProcessors = new ConcurrentDictionary<string, (IPniRequestHandler, RequestPriorityType)>();
        }
        #region IRequestHandlersManager Members

        public void AddBackGroundHandler(string sessionIdentifier, IPniRequestHandler requestHandler)
        {
            lock (_LockObject)
            {
              // The IDictionary Add of a concurrent dictionary throws ArgumentException when the
              // session identifier is already present, so a session holds at most one handler.
              _CurrentProcessors.Add(sessionIdentifier, (requestHandler, RequestPriorityType.BackgroundRequest));
            }
        }

        public void RemoveHandler(string sessionIdentifier)
        {
            lock (_LockObject)
            {
                // Unknown identifiers are ignored.
                if (_CurrentProcessors.ContainsKey(sessionIdentifier))
                {
                    _CurrentProcessors.Remove(sessionIdentifier);
                }
            }
        }

        public void PauseBackgroundOperations()
        {
            lock (_LockObject)
            {
                // Every entry added by AddBackGroundHandler carries BackgroundRequest, so this
                // filter keeps all of them. Handlers that don't implement
                // IPniBackgroundRequestHandler are then skipped.
                var handlerList = _CurrentProcessors?.Where(x => x.Value.Item2.Equals(RequestPriorityType.BackgroundRequest))
                    .ToList();
                if (handlerList?.Count > 0)
                {
                    foreach (var keyValuePair in handlerList)
                    {
                        // Handlers that are already paused are left alone, so calling this twice
                        // pauses each handler once.
                        if (keyValuePair.Value.Item1 is IPniBackgroundRequestHandler handler && !handler.IsPaused)
                        {
                            handler?.Pause();
                        }
                    }
                }
            }
        }

        public void UpdateIpAddressInPendingBackgroundOperations(PhysicalAddress macAddress, IPAddress ipAddress)
        {
            lock (_LockObject)
            {
                var handlerList = _CurrentProcessors
                    ?.Where(x => x.Value.Item2.Equals(RequestPriorityType.BackgroundRequest)).ToList();
                if (handlerList?.Count > 0)
                {
                    foreach (var keyValuePair in handlerList)
                    {
                        // Only paused handlers get the new address; running ones keep theirs.
                        if (keyValuePair.Value.Item1 is IPniBackgroundRequestHandler handler && handler.IsPaused)
                        {
                            handler.UpdateIpAddress(macAddress, ipAddress);
                        }
                    }
                }
            }
        }

        public void ResumePendingBackgroundOperations()
        {
            lock (_LockObject)
            {
                var handlerList = _CurrentProcessors?.Where(x => x.Value.Item2.Equals(RequestPriorityType.BackgroundRequest))
                    .ToList();
                if (handlerList?.Count > 0)
                {
                    foreach (var keyValuePair in handlerList)
                    {
                        // Resumes only handlers that are paused; the others are untouched.
                        if (keyValuePair.Value.Item1 is IPniBackgroundRequestHandler handler && handler.IsPaused)
                        {
                            handler?.Resume();
                        }
                    }
                }
            }
        }

        public void CancelBackgroundOperations()
        {
            lock (_LockObject)
            {
                var handlerList = _CurrentProcessors?.Where(x => x.Value.Item2.Equals(RequestPriorityType.BackgroundRequest))
                    .ToList();
                if (handlerList?.Count > 0)
                {
                    foreach (var keyValuePair in handlerList)
                    {
                        // Background handlers are cancelled whatever their paused state and then
                        // dropped from the map, so a later resume can't reach them. Entries whose
                        // handler lacks the background interface stay in the map.
                        if (keyValuePair.Value.Item1 is IPniBackgroundRequestHandler handler)
                        {
                            handler?.Cancel();
                            _CurrentProcessors.Remove(keyValuePair.Key);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
