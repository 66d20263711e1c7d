/*
 * Maps a full type name to a type declared in this assembly and ignores the template version.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Reflection;

    public class CidApiSharedConfigurationTypeResolver : IConfigurationTypeResolver
    {
        private readonly Assembly _assembly = Assembly.GetExecutingAssembly();

        /// <summary>
        /// The lookup is case-sensitive and returns null instead of throwing when the name is
        /// unknown.
        /// </summary>
        public Type ResolveType(string typeName, int templateVersion)
        {
            return _assembly.GetType(typeName, false, false);
        }
    }
}
