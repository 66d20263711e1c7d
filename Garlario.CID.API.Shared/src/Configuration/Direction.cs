namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Signed values, so a direction can be used as a +1/-1 factor; 0 switches the dimension off.
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Movement in positive direction
        /// </summary>
        Positive = 1,

        /// <summary>
        /// Undefined. Used to disabled a dimension in the axis configuration object, e.g. in the structures holding
        /// the axis axisDirectionsBitPattern reverseZeroPositionSigns 
        /// </summary>
        Undefined = 0,                 

        /// <summary>
        /// Movement in negative direction
        /// </summary>
        Negative = -1          
    }
}
