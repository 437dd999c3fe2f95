/*
 * Pairs a device's pending configuration flags with the callback that receives each configuration
 * result.
 */
using System;
using Siemens.Rtls.Interfaces;

namespace Siemens.Rtls.Services
{
    public class ConfigResultData
    {
        public ConfigurationType TypeOfConfiguration { get; set; }

        public Action<IRtlsDevice, ConfigurationType, ConfigurationResult> ConfigResultProcessor { get; set; }
    }
}
