namespace Utils
{
    /// <summary>
    /// Classifies a logged message as either an error or information.
    /// </summary>
    public enum MessageType
    {
        Error,
        Info
    }

    public enum LoggerType
    {
        // Web Server Logger
        WEB = 0,
        // Business Logic Logger
        BLL = 1,
        // Sending email
        SendingEmail = 2,
        // Server traces for WCF
        Traces = 3,
        // IXREMEX Client logger
        Client = 4,
        // IXREMEX Pricing Server logger
        Pricing = 5
    }
}
