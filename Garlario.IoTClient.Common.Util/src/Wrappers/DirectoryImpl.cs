/*
 * Thin pass-through to System.IO.Directory behind IDirectory, used for existence checks and file
 * listings.
 */
using System.IO;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    internal class DirectoryImpl : IDirectory
    {
        public bool Exists(string path) => Directory.Exists(path);

        public string[] GetFiles(string path) => Directory.GetFiles(path);
    }
}
