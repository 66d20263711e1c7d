/*
 * Describes a plugin by init-only name, id and entry points; Application extends it.
 */
#nullable disable

using System;
using System.Collections.Generic;

namespace Garlario.IoTClient.Common.Contracts
{
    public class Plugin
    {
        public string Name { get; init; } = string.Empty;

        public Guid Id { get; init; } = Guid.Empty;

        /// <summary>
        /// Starts empty rather than null when unset.
        /// </summary>
        public Dictionary<string, string> EntryPoints { get; init; } = new Dictionary<string, string>();
    }
}
