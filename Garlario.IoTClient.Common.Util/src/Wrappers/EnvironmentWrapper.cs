using System;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    /// <summary>
    /// Syste environment that is used in IoT client system to fetch configuration.
    /// </summary>
    public class EnvironmentWrapper : IEnvironment
    {
        /// <inheritdoc />
        public string GetEnvironmentVariable(string variable) => Environment.GetEnvironmentVariable(variable);
    }
}
