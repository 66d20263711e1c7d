/*
 * Plain exception whose only content is the message given to its constructor.
 */
using System;

namespace Garlario.CID.API.Shared
{
    public class InvalidClldMeasurementDataException : Exception
    {
        public InvalidClldMeasurementDataException(string msg)
            : base(msg)
        {
        }
    }
}
