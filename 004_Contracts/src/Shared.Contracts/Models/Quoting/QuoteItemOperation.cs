/*
 * Holds the setup time, run time and cost figures for one operation on a quote item.
 */
namespace Shared.Contracts.Models.Quoting
{
	/// <summary>
	/// Used in the View Quote page
	/// </summary>
	public class QuoteItemOperation
	{
		public int Id { get; set; }

		public int OperationId { get; set; }

		public string OperationName { get; set; }

		public int QuoteItemId { get; set; }

		public int PartAssemblyId { get; set; }

		public byte QuoteItemTypeId { get; set; }

		public double MerlinSetupTime { get; set; }

		public double MerlinRunTime { get; set; }

		public double AdminSetupTime { get; set; }

		public double AdminRunTime { get; set; }

		public double SetupCost { get; set; }

		public double RunCost { get; set; }

		public double TotalCost { get; set; }

		public string Notes { get; set; }

		public int? Sequence { get; set; }

		/// <summary>
		/// MemberwiseClone makes a shallow copy, but every field is a value type or an immutable
		/// string, so changing the copy never affects the original.
		/// </summary>
		public QuoteItemOperation Clone()
		{
			return MemberwiseClone() as QuoteItemOperation;
		}
	}
}
