namespace Garlario.IoTClient.ConfigurationModule.Contracts
{
    public interface IObfuscationSettingsService
    {
        /// <summary>
        /// Save the settings
        /// </summary>
        /// <param name="obfuscation">The obfuscation configuration to save</param>
        bool Update(Obfuscation obfuscation);

        /// <summary>
        /// Load the settings; the counterpart of Update.
        /// </summary>
        Obfuscation Get();
    }
}
