/*
 * Builds its message from moduleId, a ModuleId value rather than an int, and keeps the inner
 * exception.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class InitializeMotorException : DriveInitializationExceptionBase
  {
    public InitializeMotorException(ModuleId moduleId, Exception innerException)
      : base($"Motor initialization failed: {moduleId}", moduleId, innerException)
    {
    }
  }
}
