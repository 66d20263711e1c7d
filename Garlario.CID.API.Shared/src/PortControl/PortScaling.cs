/*
 * Immutable pair of an offset and a factor; ToString prints both, for example "PortScaling
 * Offset=0.5, Factor=2".
 */
namespace Garlario.CID.API.Shared.PortControl
{
    public class PortScaling
    {
        public PortScaling(double offset, double factor)
        {
            Offset = offset;
            Factor = factor;
        }

        public double Offset { get; }
        public double Factor { get; }

        public override string ToString()
        {
            return string.Format("PortScaling Offset={0}, Factor={1}", Offset, Factor);
        }
    }
}
