/*
 * Record pairing a company name with an alias, and its real domain with an alias domain, under an
 * integer Id.
 */
namespace ValmeDex.Contracts.Models.CompanyAlias
{
    public class CompanyAliasModel
    {
        public int Id { get; set; }
        public string CompanyName { get; set; }
        public string Alias { get; set; }
        public string DomainName { get; set; }
        public string AliasDomainName { get; set; }
    }
}
