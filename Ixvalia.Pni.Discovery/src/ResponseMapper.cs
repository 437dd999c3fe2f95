/*
 * Looks up the result delegate registered for an operation identifier. The first delegate
 * registered under a key is kept, and later registrations under the same key are ignored without
 * any error. Looking up an unknown identifier returns null rather than throwing.
 */
using System.Collections.Generic;
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.Discovery
{
    public class ResponseMapper
    {
        private readonly Dictionary<string, IScanResultDelegate> _OperationResponseMapper;

        public ResponseMapper()
        {
            _OperationResponseMapper = new Dictionary<string, IScanResultDelegate>();
        }

        public void CreateMapping(string operationsIdentifier, IScanResultDelegate responseDelegate)
        {
            // Registering a duplicate key does nothing. A null key makes the Dictionary throw
            // ArgumentNullException.
            if (!_OperationResponseMapper.ContainsKey(operationsIdentifier))
            {
                _OperationResponseMapper.Add(operationsIdentifier, responseDelegate);
            }
        }

        /// <summary>
        /// A caller must check the result for null before invoking the delegate's callbacks.
        /// </summary>
        public IScanResultDelegate ResolveResponseDelegate(string operation)
        {
            if (_OperationResponseMapper.ContainsKey(operation))
            {
                return _OperationResponseMapper[operation];
            }

            return null;
        }
    }
}
