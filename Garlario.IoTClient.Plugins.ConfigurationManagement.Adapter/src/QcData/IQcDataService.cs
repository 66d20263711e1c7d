namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter.QcData
{
    /// <summary>
    /// Creates message content and sends the sent message.
    /// </summary>
    public interface IQcDataService
    {
        /// <summary>
        /// Sends the sent message file and archives it.
        /// </summary>
        void Send();
    }
}
