/*
 * Resolves a configuration type from its type name and template version.
 */
using System;

namespace Garlario.CID.API.Shared.Configuration
{
    public interface IConfigurationTypeResolver
    {
        Type ResolveType(string typeName, int templateVersion);
    }
}
