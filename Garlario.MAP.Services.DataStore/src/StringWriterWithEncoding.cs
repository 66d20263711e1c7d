/*
 * StringWriter that reports a chosen encoding, so XmlSerializer declares that encoding instead of
 * UTF-16.
 */
using System.IO;
using System.Text;

namespace Garlario.MAP.Services.DataStore
{
    internal class StringWriterWithEncoding : StringWriter
    {
        private readonly Encoding _encoding;

        public StringWriterWithEncoding(Encoding encoding)
        {
            _encoding = encoding;
        }

        public override Encoding Encoding => _encoding;
    }
}
