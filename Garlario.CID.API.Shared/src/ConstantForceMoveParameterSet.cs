/*
 * Groups the settings of a constant-force move: forces, offsets, a hard-stop time, an optional
 * contouring error limit, and nested move and reduced-force parameters.
 */
namespace Garlario.CID.API.Shared
{
    public class ConstantForceMoveParameterSet
    {
        public ConstantForceMoveParameterSet()
        {
            // ReducedForceParameters stays null here; only the copy constructor creates one.
            ConstantForceMove = new MoveInfo();
            ReleaseMove = new MoveInfo();
        }

        public ConstantForceMoveParameterSet(ConstantForceMoveParameterSet set)
        {
            // Nested objects are copied rather than shared, so editing the copy leaves the source
            // unchanged. The source and its three nested objects must be non-null.
            ConstantForceMove = new MoveInfo(set.ConstantForceMove);
            ReleaseMove = new MoveInfo(set.ReleaseMove);
            ReducedForceParameters = new ReducedForceParameters(set.ReducedForceParameters);
            ID = set.ID;
            SearchForce = set.SearchForce;
            MoveAwayForce = set.MoveAwayForce;
            TorqueOffset = set.TorqueOffset;
            PositionOffset = set.PositionOffset;
            HardStopTime = set.HardStopTime;
            ContouringErrorLimit = set.ContouringErrorLimit;
        }

        public string ID { get; set; }
        public double SearchForce { get; set; }
        public double MoveAwayForce { get; set; }
        public double TorqueOffset { get; set; }
        public double PositionOffset { get; set; }
        public int HardStopTime { get; set; }
        public MoveInfo ConstantForceMove { get; set; }
        public MoveInfo ReleaseMove { get; set; }
        public double? ContouringErrorLimit { get; set; }
        public ReducedForceParameters ReducedForceParameters { get; set; }
    }
}
