using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Cryptography;
using System.Collections.Generic;

namespace Garlario.MAP.Services.Cryptography
{
    /// <summary>
    /// Both members are marked NotNull, so implementations must return a key and a list, even if
    /// that list is empty.
    /// </summary>
    public interface ICryptoConfiguration
    {
        /// <summary>
        /// Gets the application key.
        /// </summary>
        /// <value>
        /// The application key.
        /// </value>
        [NotNull]
        PrivateKey ApplicationKey { get; }

        /// <summary>
        /// Gets the valid public keys.
        /// </summary>
        /// <value>
        /// The valid public keys.
        /// </value>
        [NotNull]
        IReadOnlyList<PublicKey> ValidPublicKeys { get; }
    }
}
