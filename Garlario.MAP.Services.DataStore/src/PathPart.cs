using System;
using System.IO;
using System.Text.RegularExpressions;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.DataStore
{
    internal static class PathPart
    {
        /// <summary>
        /// Stripped from namespaces so "Garlario.A.B" is stored under "A.B".
        /// </summary>
        public const string GarlarioPrefix = "Garlario.";

        // The name must not contain any of the following characters: \ / : * ? " < > | \r \n
        // But it must not end with a blank.
        // see https://msdn.microsoft.com/en-us/library/windows/desktop/aa365247%28v=vs.85%29.aspx
        private static readonly Regex PathPartPattern =
            new Regex("^[^\\\\\\/:*?\"<>|\\r\\n]*[^^\\\\\\/:*?\"<>|\\r\\n ]$");

        /// <summary>
        /// Rejects names with \ / : * ? " &lt; &gt; | or line breaks, and names ending in a blank,
        /// so a name cannot leave its folder; ".." still matches this pattern.
        /// </summary>
        public static void Assert([NotNull] string pathPart)
        {
            PreCondition.AssertNotNullOrEmpty(pathPart, nameof(pathPart));

            if (!PathPartPattern.IsMatch(pathPart))
            {
                throw new ArgumentException("The path part must be a valid identifier.");
            }
        }

        [NotNull]
        public static string RemoveGarlarioPrefix([NotNull] string name)
        {
            PreCondition.AssertNotNullOrEmpty(name, nameof(name));

            if (!name.StartsWith(GarlarioPrefix, StringComparison.InvariantCulture))
            {
                return name;
            }

            return name.Substring(GarlarioPrefix.Length);
        }

        [NotNull]
        public static string GetPathPart(Type type)
        {
            PreCondition.AssertNotNull(type, nameof(type));

            // Namespace may be null for a type without one; the not-empty check then throws.
            var prefix = RemoveGarlarioPrefix(type.Namespace);

            Assert(prefix);
            Assert(type.Name);

            // Namespace and type name form two nested folders, e.g. "Map.Data" and "Foo" give
            // "Map.Data/Foo".
            return Path.Combine(prefix, type.Name);
        }
    }
}
