/*
 * Records the instrument plus the expected and actual module ids. No message is passed to
 * Exception, so these properties hold all of the details.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
    public class ResponseFromWrongModuleReceivedException : Exception
    {
        public InstrumentId InstrumentId { get; }
        public int ExpectedModuleId { get; }
        public int ActualModuleId { get; }

        public ResponseFromWrongModuleReceivedException(InstrumentId instrumentId, int expectedModuleId, int actualModuleId)
        {
            InstrumentId = instrumentId;
            ExpectedModuleId = expectedModuleId;
            ActualModuleId = actualModuleId;
        }
    }
}
