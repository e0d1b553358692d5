/*
 * Base IQueryObject that subclasses extend with their own filter fields. A new instance sorts by
 * "Id" ascending, has no Id filter, and has a page size and page number of zero.
 */
using System.Collections.Generic;
using ValmeDex.Contracts.Interfaces;

namespace ValmeDex.Contracts.Models
{
    public class BaseQueryObject : IQueryObject
    {
        public int? Id { get; set; }
        /// <summary>
        /// Ids is not declared on IQueryObject, so code holding only the interface cannot reach it.
        /// </summary>
        public IEnumerable<int> Ids { get; set; }
        public bool SingleResult { get; set; }
        public int PageSize { get; set; }
        public int PageNumber { get; set; }
        public string WhereClauseOverride { get; set; }
        public string SubWhereClause { get; set; }
        public string OrderBy { get; set; } = "Id";
        public bool OrderAscending { get; set; } = true;
    }
}
