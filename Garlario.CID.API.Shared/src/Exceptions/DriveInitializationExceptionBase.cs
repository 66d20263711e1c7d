/*
 * The abstract base keeps the ModuleId of a drive whose initialization failed, together with the
 * inner cause. Its subclass here builds the message as "Drive initialization failed: " followed by
 * the module's ToString text.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
    public abstract class DriveInitializationExceptionBase : Exception
    {
        protected DriveInitializationExceptionBase(string message, ModuleId moduleId, Exception innerException) : base(
            message, innerException)
        {
            ModuleId = moduleId;
        }

        public ModuleId ModuleId { get; }
    }

    public class DriveInitializationFailedException : DriveInitializationExceptionBase
    {
        public DriveInitializationFailedException(ModuleId moduleId, Exception innerException)
            : base("Drive initialization failed: " + moduleId, moduleId, innerException)
        {
        }
    }
}
