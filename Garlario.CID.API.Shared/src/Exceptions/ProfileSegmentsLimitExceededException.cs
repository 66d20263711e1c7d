/*
 * Plain exception whose only content is the message passed to its constructor.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
    public class ProfileSegmentsLimitExceededException : Exception
    {
        public ProfileSegmentsLimitExceededException(String msg)
            : base(msg)
        {
        }
    }
}
