/*
 * Stores an error flag for each of eight tips and derives one overall verdict from them. Each flag
 * is nullable, so a tip can read as failed, passed or unknown.
 */
namespace Garlario.CID.API.Shared.ClldBoard
{
    public class SelftestDetailResult
    {
        public SelftestDetailResult(bool? tip1HasError, bool? tip2HasError, bool? tip3HasError, bool? tip4HasError,
            bool? tip5HasError, bool? tip6HasError, bool? tip7HasError, bool? tip8HasError)
        {
            Tip1HasError = tip1HasError;
            Tip2HasError = tip2HasError;
            Tip3HasError = tip3HasError;
            Tip4HasError = tip4HasError;
            Tip5HasError = tip5HasError;
            Tip6HasError = tip6HasError;
            Tip7HasError = tip7HasError;
            Tip8HasError = tip8HasError;
        }

        public bool AllTipsOK
        {
            get
            {
                // Only an explicit true counts as a failure and a null flag passes. With flags
                // (false, null, false, false, false, false, false, false), AllTipsOK is true; a
                // single true flag makes it false.
                return Tip1HasError != true && Tip2HasError != true && Tip3HasError != true &&
                       Tip4HasError != true && Tip5HasError != true && Tip6HasError != true &&
                       Tip7HasError != true && Tip8HasError != true;
            }
        }

        public bool? Tip1HasError { get; }
        public bool? Tip2HasError { get; }
        public bool? Tip3HasError { get; }
        public bool? Tip4HasError { get; }
        public bool? Tip5HasError { get; }
        public bool? Tip6HasError { get; }
        public bool? Tip7HasError { get; }
        public bool? Tip8HasError { get; }
    }
}
