/*
 * Collects every configuration element that failed to load and reports them all in one message.
 * InvalidElements keeps the type name, id and cause for each element.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ConfigurationTypeDeserializationException: ConfigurationException
    {
        #region Constructors and Destructors

        public ConfigurationTypeDeserializationException(IList<Entry> invalidElements)
            : base(BuildExceptionMessage(invalidElements))
        {
            InvalidElements = invalidElements;
        }

        /// <summary>
        /// This single-element form creates an entry with no underlying exception.
        /// </summary>
        public ConfigurationTypeDeserializationException(string typeName, string configurationElementId)
            : this(new[] { new Entry(typeName, configurationElementId, null) })
        {
        }
        #endregion

        public IList<Entry> InvalidElements { get; }

        /// <summary>
        /// Two entries, type A with id 1 and type B with id 2, give a message ending in "A (1), B
        /// (2)". The list must not be null.
        /// </summary>
        private static string BuildExceptionMessage(IList<Entry> invalidElements)
        {
            return "The following configuration elements could not be deserialized: "
                   + string.Join(", ", invalidElements.Select(e => string.Format("{0} ({1})", e.TypeName, e.Id)));
        }

        public class Entry
        {
            public Entry(string typeName, string id, Exception exception)
            {
                TypeName = typeName;
                Id = id;
                Exception = exception;
            }

            public string TypeName { get; }

            public string Id { get; }

            public Exception Exception { get; }
        }
    }
}
