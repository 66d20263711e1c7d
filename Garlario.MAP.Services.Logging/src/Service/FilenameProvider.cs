/*
 * Builds log file names from the current time to the millisecond, adding a counter when several
 * names are requested within the same millisecond. Example: three calls in one millisecond give
 * "LogFile <time>.ulf", "LogFile <time>-2.ulf" and "LogFile <time>-3.ulf". A call in a later
 * millisecond drops the suffix and resets the counter to 2.
 */
using System.Globalization;
using Garlario.MAP.Contracts.Services.TimeService;

namespace Garlario.MAP.Services.Logging.Service
{
    internal class FilenameProvider
    {
        internal const string FileDateTimePattern = "yyyy-MM-dd HH.mm.ss.fff";

        private readonly ITimeService _timeService;

        private int _fileCountForFileTimesOfTheSameMillisecond = 2;
        private string _lastCreatedFileNameTime = string.Empty;

        internal FilenameProvider(ITimeService timeService)
        {
            _timeService = timeService;
        }

        internal string CreateNewFilename()
        {
            // The invariant culture keeps digits and separators the same on every machine locale,
            // and the fixed-width pattern makes names sort in time order.
            var filetime = _timeService.Now.ToString(FileDateTimePattern, CultureInfo.InvariantCulture);

            string appendix;
            if (filetime == _lastCreatedFileNameTime)
            {
                appendix = $"-{_fileCountForFileTimesOfTheSameMillisecond++}";
            }
            else
            {
                _fileCountForFileTimesOfTheSameMillisecond = 2;
                appendix = string.Empty;
            }

            _lastCreatedFileNameTime = filetime;
            return $"LogFile {filetime}{appendix}" + FileExtensions.UnzippedLog;
        }

        internal static class FileExtensions
        {
            internal const string UnzippedLog = ".ulf";
            internal const string ZippedLog = ".zlf";
            internal const string TempFile = ".tmp";
            internal const string SignatureFile = ".sign";
        }
    }
}
