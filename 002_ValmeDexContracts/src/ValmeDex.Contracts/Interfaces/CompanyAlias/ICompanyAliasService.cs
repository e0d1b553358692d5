/*
 * Contract for company alias records: look one up by id, by company name and alias, or list them
 * by actual domain, and turn an e-mail address into another string, to or from an alias form or
 * for a named company.
 */
using System.Collections.Generic;
using ValmeDex.Contracts.Models.CompanyAlias;

namespace ValmeDex.Contracts.Interfaces.CompanyAlias
{
    public interface ICompanyAliasService
    {
        CompanyAliasModel Get(int id);
        CompanyAliasModel Get(string companyName, string alias);
        string TranslateFromAlias(string emailAddress);
        string TranslateToAlias(string emailAddress);
        List<CompanyAliasModel> GetByDomainName(string actualDomain);
        string Translate(string companyName, string emailAddress);
    }
}
