namespace Shared.Contracts.Enumerations.Company
{
	/// <summary>
	/// This is the same set of enums that exists in the : CompanyConst - Quoting.cs
	/// AND:         in the database                    : Company.RSMDBCompanyId
	///		Only the enum names below have different names, NOT the values.
	///		So you can cast from one type of enum to another as long as you
	///		get the value right
	/// </summary>
	public class CompanyEnums
	{
		/// <summary>
		/// Backed by int so a database id casts straight in; an id with no member here still casts
		/// without error.
		/// </summary>
		public enum RsmdbCompany : int
		{
			IXREMEX = 1,

			RM = 2,

			RWC = 3,

			LVP = 4,

			CloudDDM = 5,

			RAMP = 6,

			DevTestOne = 7,

			DevTestTwo = 8,

			WireEDM = 9,

			Waterjet = 10,

			Turbo = 11,

			RAMPProd = 12
		}
	}
}
