namespace Garlario.CID.API.Shared.ClldBoard
{
    /// <summary>
    /// Dip processing type.
    /// </summary>
    public enum Dip
    {
        /// <summary>
        /// Invalid type.
        /// </summary>
        NotDefined = 0x00,

        /// <summary>
        /// Dip into liquid.
        /// </summary>
        In = -1,

        /// <summary>
        /// Dip out of liquid.
        /// </summary>
        Out = +1
    }
}
