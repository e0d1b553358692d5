/*
 * Contract for query criteria: an optional Id filter plus sorting, paging, a single-result flag
 * and raw where-clause text.
 */
namespace ValmeDex.Contracts.Interfaces
{
    public interface IQueryObject
    {
        int? Id { get; set; }
        string OrderBy { get; set; }
        bool OrderAscending { get; set; }
        bool SingleResult { get; set; }
        int PageSize { get; set; }
        int PageNumber { get; set; }
        string WhereClauseOverride { get; set; }
        string SubWhereClause { get; set; }
    }
}
