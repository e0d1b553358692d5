/*
 * Ranks log severity from Information (1) up to Critical (4); 0 has no name.
 */
namespace ValmeDex.Contracts.Enumerations
{
    public enum LoggingType
    {
        Information = 1,
        Warning,
        Error,
        Critical
    }
}
