/*
 * Metadata for one configuration: its id, whether it runs simulated, and its template version.
 * Only IsSimulated can change after construction.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;

    [Serializable]
    public class ConfigurationInfo : IEquatable<ConfigurationInfo>, ICloneable
    {
        public ConfigurationInfo(AvailableID configurationID, bool isSimulated, int templateVersion)
        {
            ConfigurationID = configurationID;
            IsSimulated = isSimulated;
            TemplateVersion = templateVersion;
        }

        public AvailableID ConfigurationID { get; }
        public bool IsSimulated { get; set; }
        public int TemplateVersion { get; }

        /// <summary>
        /// Two infos are equal when the id, the simulation flag and the template version all match.
        /// A null argument is never equal.
        /// </summary>
        public bool Equals(ConfigurationInfo other)
        {
            if (other == null)
            {
                return false;
            }

            return ConfigurationID == other.ConfigurationID && IsSimulated == other.IsSimulated
                   && TemplateVersion == other.TemplateVersion;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ConfigurationInfo);
        }

        /// <summary>
        /// The hash uses only the id, so flipping IsSimulated does not change the hash of an info
        /// already used as a key in a set or dictionary.
        /// </summary>
        public override int GetHashCode()
        {
            return ConfigurationID.GetHashCode();
        }

        public object Clone()
        {
            return new ConfigurationInfo(ConfigurationID, IsSimulated, TemplateVersion);
        }

        /// <summary>
        /// Produces text such as "ConfigurationInfo: X simulated, template version 2".
        /// </summary>
        public override string ToString()
        {
            return "ConfigurationInfo: " + ConfigurationID.ToString() + " "
                   + (IsSimulated ? "simulated" : "real") + ", template version " + TemplateVersion;
        }
    }
}
