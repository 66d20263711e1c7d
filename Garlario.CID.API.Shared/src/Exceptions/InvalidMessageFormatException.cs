/*
 * Plain exception that only forwards the given message to the base Exception class.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
    public class InvalidMessageFormatException : Exception
    {
        public InvalidMessageFormatException(string exceptionMessage)
            : base(exceptionMessage)
        {
        }
    }
}
