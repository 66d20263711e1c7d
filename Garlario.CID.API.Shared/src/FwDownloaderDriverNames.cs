/*
 * Driver name strings exposed as static readonly fields. Spelling and case differ from the field
 * names; for example, TeGio holds "TeGIO" and Mio holds "Incubator".
 */
namespace Garlario.CID.API.Shared
{
    public static class FwDownloaderDriverNames
    {
        public static readonly string TeControl = "TeControl";
        public static readonly string TeMotion = "TeMotion";
        public static readonly string TeGio = "TeGIO";
        public static readonly string Cxp = "CXP";
        public static readonly string Clld = "CLLD";
        public static readonly string Pmp = "PMP";
        public static readonly string Arc = "ARC";

        public static readonly string Mio = "Incubator";
        public static readonly string TeMags = "Te-MagS";
        public static readonly string TeShake = "Te-Shake";
        public static readonly string TeVacs = "Te-Vacs";
        public static readonly string McaWash = "MCA Wash";
        public static readonly string TeStack = "Te-Stack";

        /// <summary>
        /// Lists the six names declared in the second group, so code can check a name against this
        /// array.
        /// </summary>
        public static readonly string[] LegacyDevices = { Mio, TeMags, TeShake, TeVacs, McaWash, TeStack };
    }
}
