/*
 * Immutable event payload that holds three connection flags, set once in the constructor and read
 * through get-only properties.
 */
using System;

namespace Garlario.IoTClient.ConfigurationModule.Contracts
{
    public class ConnectionStatusMessageEventArgs : EventArgs
    {
        /// <summary>
        /// The argument order is internet, registered, cloud, and all three are bool, so swapped
        /// arguments still compile.
        /// </summary>
        public ConnectionStatusMessageEventArgs(bool connectedToInternet, bool registered, bool connectedToGarlarioCloud)
        {
            ConnectedToInternet = connectedToInternet;
            Registered = registered;
            ConnectedToGarlarioCloud = connectedToGarlarioCloud;
        }

        public bool ConnectedToInternet { get; }

        public bool Registered { get; }

        public bool ConnectedToGarlarioCloud { get; }
    }
}
