/*
 * Defines a serializable exception for signature-transform failures. Each constructor chains to
 * another or to Exception, keeping the message and the inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.SoftwareSecurityModule.Contracts.Exceptions
{
    [Serializable]
    public class XmlDigitalSignatureTransformException : Exception
    {
        public XmlDigitalSignatureTransformException(string message)
            : this(message, null)
        {
        }

        public XmlDigitalSignatureTransformException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// The cast is needed because a bare null would match both the string and the Exception
        /// overloads. With it, the Exception overload is chosen, which gives the fixed transform
        /// message.
        /// </summary>
        public XmlDigitalSignatureTransformException()
            : this((Exception) null)
        {
        }

        public XmlDigitalSignatureTransformException(Exception inner) 
            : base("Error transforming digital signature data.", inner)
        {
        }

        protected XmlDigitalSignatureTransformException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
