/*
 * Fluent helpers that build an IORequest. Devices and operations are appended to lists that are
 * created on first use. Credentials are attached to a device, and action data becomes the
 * ActionParameter list of an Operation. Each builder returns the object it was given so calls
 * chain, as in request.AddDevice(device.AddSshCredentials(...)).ForOperation(op). The two Get
 * overloads convert between ActionParameterData and ActionParameter in either direction.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    public static class DataExtensions
    {
        /// <summary>
        /// Appends rather than replaces, so passing the same device twice lists it twice.
        /// </summary>
        public static IORequest AddDevice(this IORequest ioRequest, DeviceInformation devicesInformation)
        {
            if (ioRequest.DeviceInformation == null)
            {
                ioRequest.DeviceInformation = new List<DeviceInformation>();
            }

            ioRequest.DeviceInformation.Add(devicesInformation);

            return ioRequest;
        }

        public static IORequest ForOperation(this IORequest ioRequest, Operation operation)
        {
            if (ioRequest.Operations == null)
            {
                ioRequest.Operations = new List<Operation>();
            }

            ioRequest.Operations.Add(operation);
            return ioRequest;
        }

        /// <summary>
        /// The defaults give one retry and an interval of 3. Values are stored as given and no unit
        /// is applied here.
        /// </summary>
        public static DeviceInformation AddSshCredentials(this DeviceInformation deviceInformation, string userIdentifier, string password, int sshPort, int retryCount = 1, int retryInterval = 3)
        {
            var sshCredentials = new SshCredentials
            {
                RetryCount = retryCount,
                RetryInterval = retryInterval,
                SshPort = sshPort,
                UserIdentifier = userIdentifier,
                Password = password
            };
            return AddSshCredentials(deviceInformation, sshCredentials);
        }

        /// <summary>
        /// Only the Cli slot is replaced, and an existing Credentials object keeps its SnmpWrite
        /// entry. SSH and SNMP credentials can therefore be added in either order.
        /// </summary>
        public static DeviceInformation AddSshCredentials(this DeviceInformation deviceInformation, SshCredentials sshCredentials)
        {
            var credentials = deviceInformation.Credentials ?? new Credentials();
            credentials.Cli = sshCredentials;
            deviceInformation.Credentials = credentials;
            return deviceInformation;
        }

        /// <summary>
        /// Every argument after port has a default, so a caller may pass only version and port.
        /// Values are copied one-to-one into SnmpCredentials, with contextIdentifier going to
        /// ContextEngineIdentifier.
        /// </summary>
        public static DeviceInformation AddSnmpCredentials(this DeviceInformation deviceInformation, int version, int port, int retries = 1, int timeOut = 3000, string readCommunityString = "public", string writeCommunityString = "private", string userName = "", int securityLevel = 0, int authenticationAlgorithm = 1, string authenticationPassword = "", int encryptionAlgorithm = 1, string encryptionPassword = "", string contextIdentifier = "")
        {
            var snmpCredentials = new SnmpCredentials
            {
                Version = version,
                Retries = retries,
                TimeOut = timeOut,
                Port = port,
                SecurityLevel = securityLevel,
                AuthenticationAlgorithm = authenticationAlgorithm,
                AuthenticationPassword = authenticationPassword,
                EncryptionAlgorithm = encryptionAlgorithm,
                EncrytionPassword = encryptionPassword,
                UserName = userName,
                WriteCommunityString = writeCommunityString,
                ReadCommunityString = readCommunityString,
                ContextEngineIdentifier = contextIdentifier
            };
            return AddSnmpCredentials(deviceInformation, snmpCredentials);
        }

        /// <summary>
        /// Replaces only SnmpWrite and leaves any Cli credentials in place. A second call
        /// overwrites the first.
        /// </summary>
        public static DeviceInformation AddSnmpCredentials(this DeviceInformation deviceInformation, SnmpCredentials snmpCredentials)
        {
            var credentials = deviceInformation.Credentials ?? new Credentials();
            credentials.SnmpWrite = snmpCredentials;
            deviceInformation.Credentials = credentials;
            return deviceInformation;
        }

        /// <summary>
        /// Appends the converted parameters of actionData to the operation's list and keeps
        /// existing entries, so the same data added twice appears twice. The list is created first,
        /// so it is non-null afterwards even when actionData is null or yields nothing.
        /// </summary>
        public static Operation AddTaskParameters(this Operation inputParameters, IIOActionData actionData)
        {
            var result = inputParameters.ActionParameters ?? new List<ActionParameter>();
            inputParameters.ActionParameters = result;
            var  res = actionData?.GetActionParameters()?.Get();
            if (res is { Count: > 0 })
            {
                foreach (var re in res)
                {
                    inputParameters.ActionParameters.Add(re);
                }
            }
            return inputParameters;
        }

        public static void AddTaskParameter(this List<ActionParameter> inputParameters, string taskName, string taskValue)
        {
            var param = new ActionParameter
            {
                Name = taskName,
                Value = taskValue
            };
            inputParameters.Add(param);
        }
        
        /// <summary>
        /// Copies Name and Value only, so ErrorDescription is not carried across. A null list
        /// throws when enumerated, whereas the reverse overload returns an empty list.
        /// </summary>
        public static IList<ActionParameter> Get(this IList<ActionParameterData> data)
        {
            var result = new List<ActionParameter>();

            foreach (var actionParameterData in data)
            {
                var param = new ActionParameter
                {
                    Name = actionParameterData.Name,
                    Value = actionParameterData.Value
                };
                result.Add(param);
            }
            return result;
        }
        
        /// <summary>
        /// Returns an empty list for null input, and copies ErrorDescription along with Name and
        /// Value.
        /// </summary>
        public static IList<ActionParameterData> Get(this IList<ActionParameter> data)
        {
            var result = new List<ActionParameterData>();

            if (data != null)
            {
                foreach (var actionParameterData in data)
                {
                    var param = new ActionParameterData
                    {
                        Name = actionParameterData.Name,
                        Value = actionParameterData.Value,
                        ErrorDescription = actionParameterData.ErrorDescription
                    };
                    result.Add(param);
                }
            }

            return result;
        }
    }
}
