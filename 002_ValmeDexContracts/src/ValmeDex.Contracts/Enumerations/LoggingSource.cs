/*
 * Names the systems a log entry can come from; numbering starts at 1, so 0 has no name.
 */
namespace ValmeDex.Contracts.Enumerations
{
    public enum LoggingSource
    {
        ELLETECIntranet = 1,
        myRAPID,
        Messaging,
        ELLETECQuoteForms,
        IXREMEXReports
    }
}
