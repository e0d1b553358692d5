/*
 * Query criteria for company alias records, adding the model's four text fields to the base
 * sorting and paging options.
 */
namespace ValmeDex.Contracts.Models.CompanyAlias
{
    public class CompanyAliasQueryObject : BaseQueryObject
    {
        public string CompanyName { get; set; }
        public string Alias { get; set; }
        public string DomainName { get; set; }
        public string AliasDomainName { get; set; }
    }
}
