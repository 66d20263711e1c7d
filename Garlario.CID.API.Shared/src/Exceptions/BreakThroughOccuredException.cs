/*
 * The message embeds the id and both positions, each rounded to three decimals, so 12.3456 shows
 * as 12.346. The properties keep the unrounded values for code that needs to compare them.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
    public class BreakThroughOccuredException : Exception
    {
        public BreakThroughOccuredException(string id, double referencePosition, double currentPosition)
            : base(
                string.Format(
                    "Break Through occured during move preparation. [Id:{0}] [ReferencePosition:{1:F3}] [CurrentPosition:{2:F3}]",
                    id, referencePosition, currentPosition))
        {
            ReferencePosition = referencePosition;
            CurrentPosition = currentPosition;
            Id = id;
        }

        public double ReferencePosition { get; }
        public double CurrentPosition { get; }
        public string Id { get; }
    }
}
