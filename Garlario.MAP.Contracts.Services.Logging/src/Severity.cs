namespace Garlario.MAP.Contracts.Services.Logging
{
    /// <summary>
    /// Values are powers of two, so they can be combined as flags.
    /// </summary>
    public enum Severity
    {
        None = 0,
        Debug = 1,
        Info = 2,
        Warning = 4,
        Error = 8,
        Critical = 16,

        // Other names that callers use, each with the value of the member it matches.
        Information = Info,
        Informational = Info,
        Notice = Info,
        Audit = Info,
        Warn = Warning
    }
}
