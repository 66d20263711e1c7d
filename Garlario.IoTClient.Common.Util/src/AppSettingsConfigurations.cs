namespace Garlario.IoTClient.Common.Util
{
    /// <summary>
    /// Provides the inner class to configuration sections.
    /// </summary>
    public class AppSettingsConfigurations
    {
        /// <summary>
        /// Represents the uri for test IoT cloud connection.
        /// </summary>
        public string ConnectionTestUri { get; set; }
        /// <summary>
        /// Represents the maximum message size in KB while sending data to cloud.
        /// </summary>
        public int CloudMaxMessageSizeInKb { get; set; }
        /// <summary>
        /// Represents the timeout in milliseconds for web communication operations with IoT cloud.
        /// </summary>
        public int CloudOperationTimeoutInMs { get; set; }
        /// <summary>
        /// Set of whitelisted http status codes that are used for IoT client communication issue analysis.
        /// </summary>
        public int[] HttpStatusCodesWhitelist { get; set; }
    }
}
