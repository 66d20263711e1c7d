/*
 * A plain Exception carrying only the caller's message; it adds no properties.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class MissingConfigurationException : Exception
  {
    public MissingConfigurationException(string message) : base(message)
    {
    }
  }
}
