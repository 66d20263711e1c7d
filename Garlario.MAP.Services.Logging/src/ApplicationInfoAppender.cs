/*
 * Adds the configured application name and version as attributes to an XML element that is being
 * written. The configuration is checked for null once, at construction.
 */
using System.Xml;

using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.Logging
{
    internal class ApplicationInfoAppender
    {
        private readonly LoggingConfiguration _config;

        internal ApplicationInfoAppender(LoggingConfiguration configuration)
        {
            PreCondition.AssertNotNull(configuration, nameof(configuration));

            _config = configuration;
        }

        /// <summary>
        /// Call this only while a start element is still open. XmlLogMessage.Format does so through
        /// its addAdditionalEntries callback, which runs before any content is written.
        /// </summary>
        public void AddInfo(XmlWriter writer)
        {
            writer.WriteAttributeString("ApplicationName", _config.ApplicationName);
            writer.WriteAttributeString("ApplicationVersion", _config.ApplicationVersion);
        }
    }
}
