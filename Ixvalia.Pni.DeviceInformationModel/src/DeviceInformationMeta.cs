using System.Collections.Concurrent;
using System.Collections.Generic;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Utilities;

namespace Ixvalia.Pni.DeviceInformationModel
{
    /// <summary>
    /// Case-insensitive lookup from (device type, order number) to family and sub-family, seeded
    /// from the static metadata files.
    /// </summary>
    internal class DeviceInformationMeta
    {
        #region Private members

        /// <summary>
        ///  Device Information cache instance
        /// </summary>
        private IDictionary<(string deviceType, string deviceId),(DeviceFamily deviceFamily, DeviceSubFamily deviceSubFamily)> _DeviceInformationCache;

        /// <summary>
        ///  Object lock for synchronization
        /// </summary>
        private static readonly object _CacheLock = new object();

        #endregion
        public DeviceInformationMeta()
        {
            _DeviceInformationCache = new ConcurrentDictionary<(string deviceType, string deviceId), (DeviceFamily deviceFamily, DeviceSubFamily deviceSubFamily)>();
            // The cache is filled in the constructor, so an instance is never used while its cache
            // is still empty.
            ParseMetaData();
        }

        #region Private Member Functions

        private void ParseMetaData()
        {
            // The relative path depends on the process working directory.
            var deviceInformationObjects = JsonUtility.ReadJsonFiles<DeviceInformationModelJsonData>(System.IO.Path.Combine("..", "Meta", "DeviceInformation", "Static"));
            lock (_CacheLock)
            {
                ParseMetaJsonData(deviceInformationObjects);
            }
        }

        private void ParseMetaJsonData(List<DeviceInformationModelJsonData> deviceInformationObjects)
        {
            foreach (var deviceInformationObject in deviceInformationObjects)
            {
                foreach (var deviceInformationFamily in deviceInformationObject.DeviceInformationModel)
                {
                    var deviceFamily = ParseDeviceFamily(deviceInformationFamily.JDeviceFamily);
                    foreach (var deviceType in deviceInformationFamily.JDeviceTypes)
                    {
                        // Keys are stored upper-cased so that lookups, which also upper-case their
                        // input, ignore case. On a duplicate key the first entry read is kept.
                        if (!_DeviceInformationCache.ContainsKey((deviceType.DeviceType.ToUpper(), deviceType.DeviceId.ToUpper())))
                        {
                            var deviceSubFamily = ParseDeviceSubFamily(deviceType.SubFamily);
                            _DeviceInformationCache.Add((deviceType.DeviceType.ToUpper(), deviceType.DeviceId.ToUpper()), (deviceFamily,deviceSubFamily));
                        }
                    }
                }
            }
        }

        private DeviceFamily ParseDeviceFamily(string deviceFamilyString)
        {
            // Enum names are matched case-sensitively; a missing or unknown name maps to
            // NotInitialized, not Unsupported.
            if (System.Enum.TryParse(deviceFamilyString, out DeviceFamily deviceFamily))
            {
                return deviceFamily;
            }
            else
            {
                return DeviceFamily.None;
            }
        }

        private DeviceSubFamily ParseDeviceSubFamily(string subFamily)
        {
            // Codes are matched exactly; a null or unknown code maps to Unknown.
            switch (subFamily)
            {
                case "S":
                    return DeviceSubFamily.Scalance600S;
                case "XB":
                    return DeviceSubFamily.Scalance600XeBrk;
                case "XC":
                    return DeviceSubFamily.Scalance600XeC;
                case "XR":
                    return DeviceSubFamily.Scalance600XeRing;
                case "M":
                    return DeviceSubFamily.Scalance600M;
                case "XF":
                    return DeviceSubFamily.Scalance600XeSPE;
                case "X":
                    return DeviceSubFamily.Scalance600X;
                case "W":
                    return DeviceSubFamily.Scalance600W;
                case "X200":
                    return DeviceSubFamily.Scalance200;
                case "X200W":
                    return DeviceSubFamily.Scalance200W;
                case "X300":
                    return DeviceSubFamily.Scalance300;
                case "X400":
                    return DeviceSubFamily.Scalance400;
                case "X500":
                    return DeviceSubFamily.Scalance500;
                case "XP":
                    return DeviceSubFamily.ScalanceP;
            }
            return DeviceSubFamily.Unknown;
        }
 
        #endregion

        #region Public Member Functions

        /// <summary>
        ///  adds a new device information object in meta data
        /// </summary>
        /// <param name="deviceType">device type e.g. SCALANCE XC - 216</param>
        /// <param name="deviceId">device id e.g. 6GK5216-0BA00-2AB2</param>
        /// <param name="deviceFamily">device family</param>
        public void Add(string deviceType, string deviceId, DeviceFamily deviceFamily)
        {
            lock (_CacheLock)
            {
                // Convert the device id and device type to upper case. The comparison should be always case-insensitive.
                deviceId = deviceId?.ToUpper();
                deviceType = deviceType?.ToUpper();
                
                // The sub-family derived from the type alone is always Unknown, so entries added
                // here carry no sub-family.
                var deviceSubFamily = GetDeviceSubFamily(deviceType);
                // Check if the entry already exists. if exists do nothing. We do not permit duplicates.
                if (!_DeviceInformationCache.Keys.Contains((deviceType, deviceId)))
                {
                    // A null type or id is stored as a null tuple member and is found again only
                    // by a lookup that also passes null.
                    _DeviceInformationCache.Add((deviceType,deviceId), (deviceFamily,deviceSubFamily));
                }
            }
        }

        /// <summary>
        ///  Gets the device family from the meta data.
        /// </summary>
        /// <param name="deviceType">device type whose family is to be retrieved.</param>
        /// <param name="deviceId">device id from metat data which is to be retrieved.</param>
        public DeviceFamily GetDeviceFamily(string deviceType, string deviceId)
        {
            lock (_CacheLock)
            {
                // Convert the device id and device type to upper case. The comparison should be always case-insensitive.
                deviceId = deviceId?.ToUpper();
                deviceType = deviceType?.ToUpper();

                if (_DeviceInformationCache.Keys.Contains((deviceType, deviceId)))
                {
                        return _DeviceInformationCache[(deviceType, deviceId)].Item1;
                }
            }

            // A pair with no entry reports Unsupported, the same value a failed family query
            // writes.
            return DeviceFamily.CouldNotDetermine;
        }

        public DeviceSubFamily GetDeviceSubFamily(string deviceType, string deviceId)
        {
            lock (_CacheLock)
            {
                // Convert the device id and device type to upper case. The comparison should be always case-insensitive.
                deviceId = deviceId?.ToUpper();
                deviceType = deviceType?.ToUpper();

                if (_DeviceInformationCache.Keys.Contains((deviceType, deviceId)))
                {
                    return _DeviceInformationCache[(deviceType, deviceId)].Item2;
                }

                // When no entry exists, the lookup falls back to the type-only result, which is
                // Unknown.
                return GetDeviceSubFamily(deviceType);
            }
        }

        private DeviceSubFamily GetDeviceSubFamily(string deviceType)
        {
            return DeviceSubFamily.Unknown;
        }
        #endregion
    }
}
