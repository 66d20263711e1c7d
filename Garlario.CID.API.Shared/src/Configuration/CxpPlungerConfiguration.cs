/*
 * Extends the motion drive configuration with syringe volume, syringe stroke and maximum speed,
 * each kept in a plain backing field.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class CxpPlungerConfiguration : TeMotionDriveConfiguration
    {
        private double _syringeVolume;
        private double _syringStroke;
        private double _maxSpeed;

        public double SyringeVolume
        {
            get
            {
                return _syringeVolume;
            }

            set
            {
                _syringeVolume = value;
            }
        }

        public double SyringStroke
        {
            get
            {
                return _syringStroke;
            }

            set
            {
                _syringStroke = value;
            }
        }

        public double MaxSpeed
        {
            get
            {
                return _maxSpeed;
            }

            set
            {
                _maxSpeed = value;
            }
        }

        /// <summary>
        /// Declared with new, this method hides the base Clone instead of overriding it. It runs
        /// only when called on a reference typed as CxpPlungerConfiguration; through the base type
        /// or an interface, the base version runs instead. The cast requires the base Clone to
        /// return an instance of this class.
        /// </summary>
        public new object Clone()
        {
            var clone = (CxpPlungerConfiguration) base.Clone();
            clone.SyringeVolume = SyringeVolume;
            clone.SyringStroke = SyringStroke;
            clone.MaxSpeed = MaxSpeed;
            return clone;
        }
    }
}
