/*
 * Converts RenteriaModule values into the integer module codes used by the embedded function
 * layer, and sorts modules into main units, basestats and basepgstats. IsMainModule is the base
 * test: IsBaseStat calls it as a guard, and IsBasePGStat is simply the negation of IsBaseStat, so
 * all three change together when a unit is added. ToADKEmbeddedID and Parse both produce codes but
 * disagree on several units: the first maps many units onto one code and throws for unknown
 * modules, while the second returns raw integers and falls back to 0. BasePGStat passes
 * RENTERIA_MODULE values, cast to int, to the embedded layer when it creates its embedded object.
 */
using System;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria
{
	// Contains functionality to convert between different module representations
	// - RenteriaModule,
	// - ADK module

	public class RenteriaModuleConvert
	{
		// copy from ADK FunctionCallLayer_RENTERIA_MODULE
		public enum RENTERIA_MODULE
		{
			/// <summary>
			/// These numbers are sent as plain ints inside the parameter arrays of embedded calls,
			/// so renumbering a member changes what the embedded side receives. The values are not
			/// contiguous: 9, 13 to 19 and 24 to 29 have no member.
			/// </summary>
			PSTAT10 = 1,
			PGSTAT10 = 2,
			PGSTAT12 = 3,
			PGSTAT20 = 4,
			PGSTAT30 = 5,
			PGSTAT100 = 6,
			PGSTAT797 = 7,
			PGSTAT_MP = 8,
						
			CBA = 10,
			SYSTAT = 11,
			SYSTAT204 = 12,

			ADC750 = 21,

			FRA2 = 22,

			/// <summary>
			/// Declared after 21 and 22 but set to 20 explicitly, so the order of declaration has
			/// no effect on any value.
			/// </summary>
			ADC164 = 20,
			ADC_MP = 23,

			DAC164 = 30,
			DAC168 = 31,

			SCANGEN = 32,
			DAC_MP = 33
		}

		/// <summary>
		/// Returns true only for the main units listed; CBA, ADC, DAC, FRA and other add-on modules
		/// return false.
		/// </summary>
		public static bool IsMainModule(RenteriaModule module)
		{
			// Each branch returns on the first match and every module appears once, so the order
			// of the checks does not matter. CBA is deliberately absent; IsBaseStat lets it
			// through on its own.
			if (module == RenteriaModule.PGSTAT30)
				return true;
			else if (module == RenteriaModule.PGSTAT30_9)
				return true;
			else if (module == RenteriaModule.PGSTAT302)
				return true;
			else if (module == RenteriaModule.PGSTAT302N)
				return true;
			else if (module == RenteriaModule.PGSTAT302F)
				return true;
			else if (module == RenteriaModule.PSTAT10)
				return true;
			else if (module == RenteriaModule.PGSTAT10)
				return true;
			else if (module == RenteriaModule.PGSTAT100)
				return true;
			else if (module == RenteriaModule.PGSTAT100_9)
				return true;
			else if (module == RenteriaModule.PGSTAT12)
				return true;
			else if (module == RenteriaModule.PGSTAT20)
				return true;
			else if (module == RenteriaModule.PGSTAT797)
				return true;
			else if (module == RenteriaModule.µRenteria_II)
				return true;
			else if (module == RenteriaModule.µRenteria_III)
				return true;
			else if (module == RenteriaModule.PGSTAT101)
				return true;
			else if (module == RenteriaModule.PGSTAT204)
				return true;
			else if (module == RenteriaModule.M204)
				return true;
			else if (module == RenteriaModule.PGSTAT128N)
				return true;
			else if (module == RenteriaModule.M101)
				return true;
			else if (module == RenteriaModule.PGSTAT100N)
				return true;
			else if (module == RenteriaModule.RENTERIA_IMP)
				return true;


			else
				return false;

		}

		/// <summary> Check if the module is base/basestat </summary>
		/// <param name="module">To check</param>
		/// <returns>True if module is base/basestat, otherwise false</returns>
		[Category("XExpert"), Description("Check if main module is a basestat")]
		public static bool IsBaseStat(RenteriaModule module)
		{
			// Precondition: anything that is neither a main unit nor CBA throws. For example,
			// ADC750 fails IsMainModule and is not CBA, so it throws, while CBA passes the guard,
			// matches no basestat below and returns false.
			if ((!IsMainModule(module)) && (module!=RenteriaModule.CBA))
				throw new ArgumentException(string.Format("IsBaseStat, module is not a mainmodule: {0}", module));
			// Only PGSTAT10, PSTAT10, PGSTAT797, µRenteria_II and µRenteria_III count as basestats;
			// every other accepted module falls through to false.
			if (module == RenteriaModule.PGSTAT10)
				return true;
			if (module == RenteriaModule.PSTAT10)
				return true;
			if (module == RenteriaModule.PGSTAT797)
				return true;
			if (module == RenteriaModule.µRenteria_II)
				return true;
			if (module == RenteriaModule.µRenteria_III)
				return true;
			return false;
		}
		/// <summary> Check if the module is basepgstat </summary>
		/// <param name="module">To check</param>
		/// <returns>True if module is basepgstat, otherwise false</returns>
		[Category("XExpert"), Description("Check if main module is a basepgstat")]
		public static bool IsBasePGStat(RenteriaModule module)
		{
			// Inherits the guard of IsBaseStat, so a non-main module such as FRA2 throws
			// ArgumentException instead of returning false. Trace for PGSTAT302N: it is a main
			// unit, is not one of the five basestats, so IsBaseStat gives false and this gives
			// true.
			return (!IsBaseStat(module));
		}

		/// <summary>
		/// Many-to-one: PGSTAT302, PGSTAT302N, PGSTAT302F, PGSTAT30_9 and PGSTAT128N all become
		/// PGSTAT30 (5); µRenteria_II and µRenteria_III become PGSTAT797; PGSTAT101 and M101 become
		/// SYSTAT; PGSTAT204, M204 and RENTERIA_IMP become SYSTAT204. Any module without a branch
		/// throws ApkException naming the module.
		/// </summary>
		public static RENTERIA_MODULE ToADKEmbeddedID(RenteriaModule module)
		{
			// First-match chain with each module listed once, so new branches can go anywhere
			// without changing existing results.
			if (module == RenteriaModule.PGSTAT302)
				return RENTERIA_MODULE.PGSTAT30;

			else if (module == RenteriaModule.PGSTAT302N)
				return RENTERIA_MODULE.PGSTAT30;
			else if (module == RenteriaModule.PGSTAT30)
				return RENTERIA_MODULE.PGSTAT30;
			else if (module == RenteriaModule.PGSTAT30_9)
				return RENTERIA_MODULE.PGSTAT30;
			else if (module == RenteriaModule.PGSTAT10)
				return RENTERIA_MODULE.PGSTAT10;
			else if (module == RenteriaModule.PGSTAT100)
				return RENTERIA_MODULE.PGSTAT100;
			else if (module == RenteriaModule.PGSTAT100N)
				return RENTERIA_MODULE.PGSTAT100;
			else if (module == RenteriaModule.PGSTAT100_9)
				return RENTERIA_MODULE.PGSTAT100;
			else if (module == RenteriaModule.PGSTAT12)
				return RENTERIA_MODULE.PGSTAT12;
			else if (module == RenteriaModule.PGSTAT20)
				return RENTERIA_MODULE.PGSTAT20;
			else if (module == RenteriaModule.PGSTAT797)
				return RENTERIA_MODULE.PGSTAT797;

			else if (module == RenteriaModule.µRenteria_II)
				return RENTERIA_MODULE.PGSTAT797;
			else if (module == RenteriaModule.µRenteria_III)
				return RENTERIA_MODULE.PGSTAT797;

			else if (module == RenteriaModule.ADC164)
				return RENTERIA_MODULE.ADC164;
			else if (module == RenteriaModule.DAC164)
				return RENTERIA_MODULE.DAC164;
			else if (module == RenteriaModule.PSTAT10)
				return RENTERIA_MODULE.PSTAT10;
			else if (module == RenteriaModule.ADC750)
				return RENTERIA_MODULE.ADC750;
			else if (module == RenteriaModule.ADC750r4)
				return RENTERIA_MODULE.ADC750;
			else if (module == RenteriaModule.FRA2)
				return RENTERIA_MODULE.FRA2;
			else if (module == RenteriaModule.SCANGEN)
				return RENTERIA_MODULE.SCANGEN;
			else if (module == RenteriaModule.PGSTAT_MP)
				return RENTERIA_MODULE.PGSTAT_MP;
			else if (module == RenteriaModule.ADC_MP)
				return RENTERIA_MODULE.ADC_MP;
			else if (module == RenteriaModule.DAC_MP)
				return RENTERIA_MODULE.DAC_MP;

			else if (module == RenteriaModule.PGSTAT101)
				return RENTERIA_MODULE.SYSTAT;

			else if (module == RenteriaModule.PGSTAT204)
				return RENTERIA_MODULE.SYSTAT204;
			else if (module == RenteriaModule.M204)
				return RENTERIA_MODULE.SYSTAT204;

			else if (module == RenteriaModule.PGSTAT128N)
				return RENTERIA_MODULE.PGSTAT30;

			else if (module == RenteriaModule.M101)
				return RENTERIA_MODULE.SYSTAT;


			else if (module == RenteriaModule.PGSTAT302F)
				return RENTERIA_MODULE.PGSTAT30;

			else if (module == RenteriaModule.CBA)
				return RENTERIA_MODULE.CBA;

			else if (module== RenteriaModule.RENTERIA_IMP)
				return RENTERIA_MODULE.SYSTAT204;
			else
				throw new ApkException(string.Format("Cannot convert {0} to ADK module", module));
		}
		// this 1 shouldnt be used
		[Obsolete("This 1 shouldnt be used", true)]
		public static RenteriaModule ToRenteriaModule(RENTERIA_MODULE adkEmbeddedID)
		{
			// Because the forward mapping is many-to-one, this reverse mapping can only return one
			// representative per code, and anything unlisted becomes RenteriaModule.Error.
			if (adkEmbeddedID == RENTERIA_MODULE.PGSTAT30)
				return RenteriaModule.PGSTAT30;
			else if (adkEmbeddedID == RENTERIA_MODULE.PGSTAT10)
				return RenteriaModule.PGSTAT10;
			else if (adkEmbeddedID == RENTERIA_MODULE.PGSTAT100)
				return RenteriaModule.PGSTAT100;
			else if (adkEmbeddedID == RENTERIA_MODULE.PGSTAT12)
				return RenteriaModule.PGSTAT12;
			else if (adkEmbeddedID == RENTERIA_MODULE.PGSTAT20)
				return RenteriaModule.PGSTAT20;
			else if (adkEmbeddedID == RENTERIA_MODULE.PGSTAT797)
				return RenteriaModule.PGSTAT797;
			else if (adkEmbeddedID == RENTERIA_MODULE.ADC164)
				return RenteriaModule.ADC164;
			else if (adkEmbeddedID == RENTERIA_MODULE.DAC164)
				return RenteriaModule.DAC164;
			else if (adkEmbeddedID == RENTERIA_MODULE.PSTAT10)
				return RenteriaModule.PSTAT10;
			else if (adkEmbeddedID == RENTERIA_MODULE.ADC750)
				return RenteriaModule.ADC750;
			else if (adkEmbeddedID == RENTERIA_MODULE.FRA2)
				return RenteriaModule.FRA2;
			else if (adkEmbeddedID == RENTERIA_MODULE.SCANGEN)
				return RenteriaModule.SCANGEN;
			else if (adkEmbeddedID == RENTERIA_MODULE.PGSTAT_MP)
				return RenteriaModule.PGSTAT_MP;
			else if (adkEmbeddedID == RENTERIA_MODULE.ADC_MP)
				return RenteriaModule.ADC_MP;
			else if (adkEmbeddedID == RENTERIA_MODULE.DAC_MP)
				return RenteriaModule.DAC_MP;
			else if (adkEmbeddedID == RENTERIA_MODULE.SYSTAT)
				return RenteriaModule.PGSTAT101;

			else
				return RenteriaModule.Error;
		}

		/// <summary>
		/// Returns the embedded code as a bare int, without throwing. For 1 to 8, 20 to 23, 30, 32
		/// and 33 the numbers equal the RENTERIA_MODULE members, but coverage is narrower than
		/// ToADKEmbeddedID: PGSTAT302 has no case, so it returns 0 here while ToADKEmbeddedID gives
		/// 5.
		/// </summary>
		public static int Parse(RenteriaModule module)
		{
			switch (module)
			{
				case RenteriaModule.PSTAT10:
					return 1;
				case RenteriaModule.PGSTAT10:
					return 2;
				case RenteriaModule.PGSTAT12:
					return 3;
				case RenteriaModule.PGSTAT20:
					return 4;
				case RenteriaModule.PGSTAT30:
					return 5;
				// PGSTAT100N shares code 6 with PGSTAT100, but PGSTAT100_9 has no case and falls
				// through to 0.
				case RenteriaModule.PGSTAT100:
				case RenteriaModule.PGSTAT100N:
					return 6;
				case RenteriaModule.PGSTAT797:
					return 7;
				case RenteriaModule.PGSTAT_MP:
					return 8;
				// These units all share code 9, which has no named member in RENTERIA_MODULE,
				// unlike ToADKEmbeddedID which sends them to SYSTAT (11) or SYSTAT204 (12).
				case RenteriaModule.PGSTAT101:
				case RenteriaModule.PGSTAT204:
				case RenteriaModule.M101:
				case RenteriaModule.M204:
				case RenteriaModule.RENTERIA_IMP:
					return 9;
				case RenteriaModule.ADC164:
					return 20;
				// ADC750r4 shares code 21 with ADC750, the same pairing ToADKEmbeddedID uses.
				case RenteriaModule.ADC750:
				case RenteriaModule.ADC750r4:
					return 21;
				case RenteriaModule.FRA2:
					return 22;
				case RenteriaModule.ADC_MP:
					return 23;
				case RenteriaModule.DAC164:
					return 30;
				case RenteriaModule.SCANGEN:
					return 32;
				case RenteriaModule.DAC_MP:
					return 33;
				// Codes 34 and 40 to 44 exist only here and have no matching RENTERIA_MODULE
				// member.
				case RenteriaModule.SCAN250:
					return 34;
				case RenteriaModule.BOOSTER10A:
					return 40;
				case RenteriaModule.BOOSTER20A:
					return 41;
				case RenteriaModule.ECD:
					return 42;
				case RenteriaModule.F20:
					return 43;
				case RenteriaModule.PowerPStat:
					return 44;

				// Unlisted modules, including CBA (10 in RENTERIA_MODULE), PGSTAT128N, PGSTAT302F
				// and µRenteria_II, come back as 0. No RENTERIA_MODULE member has that value, so
				// callers cannot tell an unknown module from a valid code and must check for 0
				// themselves.
				default:
					return 0;
			}
		}
	}
}
