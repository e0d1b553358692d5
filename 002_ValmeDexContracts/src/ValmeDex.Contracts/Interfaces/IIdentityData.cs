/*
 * Lets code handle any record through its read-write integer Id.
 */
namespace ValmeDex.Contracts.Interfaces
{
    public interface IIdentityData
    {
        int Id { get; set; }
    }
}
