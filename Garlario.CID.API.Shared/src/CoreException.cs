using System;

namespace Garlario.CID.API.Shared
{
    /// <summary>
    /// Failure reported by the instrument core, e.g. the exception attached to a CLLD detection result.
    /// </summary>
    public class CoreException : Exception
    {
    }
}
