/*
 * File operations behind an interface: existence check, move, reading all text, last write time.
 */
using System;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    public interface IFile
    {
        bool Exists(string path);

        void FileMove(string sourceFileName, string destFileName);

        string ReadAllText(string filePath);

        DateTime GetLastWriteTime(string path);
    }
}
