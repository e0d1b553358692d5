using System;
using System.Collections.Generic;

namespace Shared.Contracts.Models.Quoting
{
	/// <summary>
	/// UserControl_RequestPartInfo is to put data into instance of this class
	/// </summary>
	public class RfqItem
	{
		/// <summary>
		/// Each new instance gets a fresh Guid string. UniqueId is a separate Guid and stays empty
		/// until set.
		/// </summary>
		public string Id { get; set; } = Guid.NewGuid().ToString();

		public Guid UniqueId { get; set; }

		public Guid RfqId { get; set; }

		public byte? MaterialId { get; set; }

		public byte? FinishId { get; set; }

		public byte? FinishColorId { get; set; }

		public string Comments { get; set; }

		public bool FirstArticle { get; set; }

		public bool MaterialCerts { get; set; }

		public bool PartMark { get; set; }

		public bool InkStamp { get; set; }

		public bool CncEngvave { get; set; }

		public bool HasTapping { get; set; }

		public bool HasSilkScreen { get; set; }

		/// <summary>
		/// How many parts to build of this PartInfo item.
		/// </summary>
		public string Quantities { get; set; }

		public bool ForceConvertToSM { get; set; }

		public bool? Welding { get; set; }

		public string Tolerances { get; set; }

		/// <summary>
		/// Set by user when adding this RfqItem: I am going to allow deviations only if I submit to IXREMEX.
		/// </summary>
		public string Deviations { get; set; }

		public byte AutoQuoteStatusId { get; set; }

		public string CadFilePath_AWS { get; set; }

		public IEnumerable<string> PrintFilePaths_AWS { get; set; }

		public string Temper { get; set; }

		public string TemperSpec { get; set; }

		public string FinishColorSpec { get; set; }

		/// <summary>
		/// Shallow copy. Id is copied, so the clone keeps the same Id, and PrintFilePaths_AWS is
		/// shared with the original.
		/// </summary>
		public RfqItem Clone()
		{
			return MemberwiseClone() as RfqItem;
		}
	}
}
