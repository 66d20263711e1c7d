/*
 * Keeps the module and function numbers and builds its message from both, e.g. 3 and 7 give
 * "Module 3 : 7".
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class UnknownModuleException : Exception
  {
    public UnknownModuleException(int moduleId, byte functionId)
      : base(string.Format("Message was tried to send to an unknown Module {0} : {1}", moduleId, functionId))
    {
      this.ModuleId = moduleId;
      this.FunctionId = functionId;
    }

    public int ModuleId { get; }

    public byte FunctionId { get; }
  }
}
