/*
 * Lists three firmware command kinds: HOLD, MOVE and SPDELAY.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    public enum FWCommandType
    {
        HOLD,
        MOVE,
        SPDELAY
    }
}
