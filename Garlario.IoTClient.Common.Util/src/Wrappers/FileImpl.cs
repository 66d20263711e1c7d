/*
 * Passes IFile calls straight to System.IO.File, so existence checks, moves, reads and timestamps
 * behave, and throw, exactly as the static methods do.
 */
using System;
using System.IO;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    internal class FileImpl : IFile
    {
        public bool Exists(string path) => File.Exists(path);

        public void FileMove(string sourceFileName, string destFileName) => File.Move(sourceFileName, destFileName);

        public string ReadAllText(string filePath) => File.ReadAllText(filePath);

        public DateTime GetLastWriteTime(string path) => File.GetLastWriteTime(path);       
    }
}
