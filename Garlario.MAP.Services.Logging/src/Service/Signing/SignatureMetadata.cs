/*
 * XML-serialized list of signature pairs stored beside each archived log.
 */
using System;
using System.Collections.Generic;

namespace Garlario.MAP.Services.Logging.Service.Signing
{
    [Serializable]
    public class SignatureMetadata
    {
        public List<SignItem> SignItems { get; set; }
    }
}
