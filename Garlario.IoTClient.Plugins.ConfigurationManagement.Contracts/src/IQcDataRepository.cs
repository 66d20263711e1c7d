/*
 * Exposes settable path settings and a read-only sequence of FileInfo entries.
 */
using System.Collections.Generic;
using System.IO;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

public interface IQcDataRepository
{
    IQcDataPaths Data { get; set; }
    IEnumerable<FileInfo> Files { get; }
}
