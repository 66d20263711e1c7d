/*
 * Mode variant holding a string-to-string dictionary; it keeps the passed instance, so caller
 * changes to it remain visible.
 */
using System.Collections.Generic;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.ConfigurationModule.Contracts.Modes
{
    public class Replacement : ObfuscationMode
    {
        public Replacement([NotNull] Dictionary<string, string> replacements) => Replacements = replacements;

        public Dictionary<string, string> Replacements { get; }
    }
}
