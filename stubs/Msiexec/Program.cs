// Stand-in for the Windows Installer program msiexec, which this machine does not have. It installs nothing:
// it appends its command line (one line, arguments separated by spaces) to the file named by the environment
// variable MSIEXEC_STANDIN_LOG, if set, and exits with the code in MSIEXEC_STANDIN_EXIT_CODE (0 when unset).
using System;
using System.IO;

internal static class Program
{
    private static int Main(string[] args)
    {
        var log = Environment.GetEnvironmentVariable("MSIEXEC_STANDIN_LOG");
        if (!string.IsNullOrEmpty(log))
        {
            File.AppendAllText(log, string.Join(" ", args) + Environment.NewLine);
        }

        return int.TryParse(Environment.GetEnvironmentVariable("MSIEXEC_STANDIN_EXIT_CODE"), out var exitCode) ? exitCode : 0;
    }
}
