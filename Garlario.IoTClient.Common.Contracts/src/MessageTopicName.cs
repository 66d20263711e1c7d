/*
 * Enumerates named message topics; members take implicit integer values from zero, so reordering
 * them changes their numbers.
 */
namespace Garlario.IoTClient.Common.Contracts
{
    public enum MessageTopicName
    {
        ShutdownIoTClient,

        InstallRemoteUpdatePackage,

        NotifiedRemoteUpdatePackage,
        
        IntrospectData,
        
        ConnectToCloud,
        
        ReconnectToCloud,

        CloudConnectionStatus,

        AuthenticationCloudRefresh,
    }
}
