namespace Shared.Contracts.Enumerations.Quoting
{
	/// <summary>
	/// This is the same set of enums that exists in the database
	/// </summary>
	public class RfqEnums
	{
		/// <summary>
		/// An uninitialised field holds 0, which names no member, so the stated default must be set
		/// explicitly.
		/// </summary>
		public enum SubmissionType: int
		{
			/// <summary>
			/// This is the default value, the original Rfq Form
			/// </summary>
			ConvertedRfq = 1,

			CustomerRfq = 2,

			ConvertedLvpNoSalesforce = 3,

			CustomerRfqMyRapid = 4,

			PaperlessPartsRfq = 5,

			ElectronicDrawingRequest = 6
		}
	}
}
