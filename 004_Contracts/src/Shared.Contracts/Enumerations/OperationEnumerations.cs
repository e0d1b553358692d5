namespace Shared.Contracts.Enumerations
{
	/// <summary>
	/// Holds only the enum; nothing to instantiate for.
	/// </summary>
	public class OperationEnumerations
	{
		/// <summary>
		/// Operation name enum can diverge from filetable, there may be cnc
		///		like words in legacy enum name so to fit in this enum
		/// </summary>
		public enum IxremexOperation
		{
			/// <summary>
			/// Values are fixed stored ids, not a running count. Adding a member means using its
			/// stored id, never the next free number.
			/// </summary>
			PROGRAM = 57,
			FLDRCHK = 58,
			LASER = 59,
			/// <summary>
			/// This replaces the CNC punching
			/// </summary>
			PUNCH = 60,
			/// <summary>
			/// static or cnc_sw_program (for now)
			/// </summary>
			OFFLINEPRG = 61,
			DRILLING = 62,
			CBORE = 63,
			TAPPING = 64,
			CSINK = 65,
			ENGRAVE = 66,
			TUMBLE = 67,
			DEBURRING = 68,
			FORMING = 69,
			HARDWARE = 70,
			/// <summary>
			/// For Spot Welder
			/// </summary>
			SPOTWELD = 71,
			MIGTIG = 72,
			CLEANWELD = 73,
			/// <summary>
			/// There is a gap here: no member has the value 74.
			/// </summary>
			MACHINING = 75,
			SILKSCREEN = 76,
			POWDERCOAT = 77,
			PARTMARK = 78,
			FINALINSP = 79,
			INSPECTION = 80,
			OPSERVICE = 81,
			RSMSERVICE = 82,
			SHIPPING = 83,
			/// <summary>
			/// Values jump from 83 to 95. Iterating a numeric range would hit ids with no member.
			/// </summary>
			WET_PAINT = 95,
			HEAT_TREAT = 96,
			ZINC_BLK = 97,
			OUTWELD = 98,
			OUT_MACH = 99,
			/// <summary>
			/// (Currently not in the SubProcess Table)
			/// </summary>
			CHEM_ETCH = 100,
			/// <summary>
			/// (Currently not in the SubProcess Table)
			/// </summary>
			INCODEMA = 101,
			/// <summary>
			/// Values jump from 101 to 159, so the enum is far from contiguous.
			/// </summary>
			CHROMATE = 159,
			ANODIZE = 160,
			ZINC = 161,
			NICKEL = 162,
			PASSIVATE = 163,
			FIRST_ARTICLE = 169,
			HRD_ANODIZ = 172,
			/// <summary>
			/// 9/28/2011 new items:  There are a number of finishes that require masking.
			/// </summary>
			ANDIZMASK = 173,
			/// <summary>
			/// 9/28/2011 new items:  There are a number of finishes that require masking.
			/// </summary>
			COLOR_ANDZ = 174,
			/// <summary>
			/// 9/28/2011 new items:  There are a number of finishes that require masking.
			/// </summary>
			BLK_OXIDE = 175,
			EL_NICKEL = 176,
			TINPLATE = 177,
			OTHER = 184,
			/// <summary>
			/// Planning Team
			/// </summary>
			PLANNING = 198
		}
	}
}
