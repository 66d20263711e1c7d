/*
 * On/off setting for integral output reset, with OFF as 0 and ON as 1.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    public enum IntegralOutputReset
    {
        OFF=0,
        ON=1
    }
}
