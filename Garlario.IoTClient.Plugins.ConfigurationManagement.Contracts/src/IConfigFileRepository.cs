/*
 * Declares two operations on the same dictionary of string keys to DateTime values: one reports
 * changes as a bool, one saves.
 */
using System;
using System.Collections.Generic;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

public interface IConfigFileRepository
{
    bool HasChanges(Dictionary<string, DateTime> currentFiles);
    void SaveChanges(Dictionary<string, DateTime> currentFiles);
}
