/*
 * Shares a static string key naming the gRPC port setting.
 */
namespace Garlario.IoTClient.Common.Contracts
{
    public class Constants
    {
        protected Constants() { }

        public static readonly string IoTClientGrpcPort = "GARLARIO-IOT-CLIENT_GRPC_PORT";
    }
}
