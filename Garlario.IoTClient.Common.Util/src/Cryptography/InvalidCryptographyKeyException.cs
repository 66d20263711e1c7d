/*
 * Exception for a cryptography key that could not be used; the constructors without a message fall
 * back to a fixed parsing-error text.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.Common.Util.Cryptography
{
    [Serializable]
    public class InvalidCryptographyKeyException : Exception
    {
        public InvalidCryptographyKeyException(string message) : this(message, null)
        {
        }

        public InvalidCryptographyKeyException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// The cast selects the inner-exception overload, so this gets the default message with no
        /// inner exception.
        /// </summary>
        public InvalidCryptographyKeyException() : this((Exception)null)
        {
        }

        public InvalidCryptographyKeyException(Exception inner) : base("Error parsing cryptography key.", inner)
        {
        }

        /// <summary>
        /// Lets the exception be rebuilt from serialized data, in line with the Serializable
        /// attribute.
        /// </summary>
        protected InvalidCryptographyKeyException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }
    }
}
