/*
 * Contract for objects that expose an auto-quoting error as text.
 */
namespace Utils
{
    public interface IAutoQuotingException
    {
        string AutoQuotingError { get; }
    }
}
