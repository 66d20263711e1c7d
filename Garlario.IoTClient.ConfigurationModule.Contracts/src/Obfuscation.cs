/*
 * Settings root: an Enabled flag plus mode holders for user, method and run names, each created up
 * front so none starts null.
 */
namespace Garlario.IoTClient.ConfigurationModule.Contracts
{
    public class Obfuscation
    {
        public bool Enabled { get; set; }

        public UserNameObfuscation UserNameObfuscation { get; set; } = new UserNameObfuscation();

        public MethodNameObfuscation MethodNameObfuscation { get; set; } = new MethodNameObfuscation();

        public RunNameObfuscation RunNameObfuscation { get; set; } = new RunNameObfuscation();
    }
}
