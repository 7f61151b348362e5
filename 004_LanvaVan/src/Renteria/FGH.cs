/*
 * Collects the numeric ids used to address embedded functions. FGH.GroupId lists the group
 * numbers, and each nested class pairs one group number with a FunctionId table of call numbers. A
 * module such as FI20 passes its GroupId, SetValue and GetValue to InitializeIndices and its
 * Create id to CreateEmbeddedObject, so a call is identified by group and function number
 * together. Many classes share a group number, and inside a shared group the function ids keep the
 * objects apart. FGH holds no state: every member is a constant or a nested class.
 */
namespace LanvaVan.Renteria
{

	public class FGH
	{
		public FGH()
		{
		}
		/// <summary>
		/// Several entries share a number: 0 for AST, GetSetValue and AtsAst; 6 for Sequencer and
		/// FunctionHandler; 20 for Booster and EPowerPStat; and 25 for AtsAdk, ECD and the rest of
		/// the group-25 list. In those cases only the function id tells the objects apart. All are
		/// const, so their values are compiled into each caller, and a change needs every assembly
		/// that reads them rebuilt.
		/// </summary>
		public class GroupId
		{
			public const short AST = 0;

			// LibFramework
			internal const short GetSetValue = 0;
			internal const short T8254 = 3; // Timer

			// LibRenteriaStandard
			internal const short FileIO = 5;

			// LibRenteriaDll
			internal const short Sequencer = 6;
			/// <summary>
			/// Shares group 6 with Sequencer; their function ids (0, 1, 34, 35 against 5, 11, 17,
			/// 36, 37) do not overlap.
			/// </summary>
			internal const short FunctionHandler = 6;

			// LibRenteria
			internal const short AtsAdk = 25;
			internal const short AtsAst = 0;

			// libHardware
			public const short RenteriaIO = 2;
			public const short DIO = 11;
			public const short ADK = 12;

			// Galvano+Module
			internal const short Dac164 = 10;
			internal const short AdcHighSpeed = 13;
			internal const short ADC164 = 14;
			public const short FRA2 = 15;
			public const short BaseStat = 17;
			internal const short EI = 18;
			internal const short Options = 19;
			/// <summary>
			/// Shares 20 with EPowerPStat below; Booster takes function ids 33 to 35 and
			/// EPowerPStat takes 36 to 38.
			/// </summary>
			public const short Booster = 20;
			/// <summary>
			/// Group 25 is divided by function id. Eqcm uses 4 to 6, BipotArray 7 to 9, IA 10 to 13
			/// and IAMemoryStreamer 14 to 15. 16 and 17 are the common GetValue and SetValue.
			/// Create ids run from 18 to 29 for PxEcn, Mux, IME663, FI20, RedirectDictionary,
			/// AtsAdk, ECBA, ECD, External, DSGS, EFFT, EVAPulse and EACPulse.
			/// </summary>
			public const short ECD = 25;
			public const short Eqcm = 25;
			public const short BipotArray = 25;
			public const short IA = 25;
			public const short PxEcn = 25;
			public const short EmbeddedObjectViaEcdFgh = 25;
			public const short Mux = 25;
			public const short IME663 = 25;
			public const short FI20 = 25;
			public const short RedirectDictionary = 25;

			// Scangen
			public const short Scangen = 26;

			// PX1000
			public const short PX1000 = 27;

			// FGH61
			public const short EPowerPStat = 20;

			// IsaAdvTest
			public const short AdvTest = 30;
			/// <summary>
			/// ECBA and EFFT also sit in 25, and EVAPulse and EACPulse take their group from ECBA,
			/// so they follow any change to it.
			/// </summary>
			public const short ECBA = 25;
			public const short EFFT = 25;
		}

		public class Dac164
		{
			/// <summary>
			/// A public const that copies an internal one, so code outside the assembly still gets
			/// group 10 through Dac164.GroupId.
			/// </summary>
			public const short GroupId = FGH.GroupId.Dac164;

			public class FunctionId
			{
				public const int Initialize = 1;
				public const int Delete = 2;
				public const int New = 7;
				public const int QueryInterfaceGetSetValue = 8;
				public const int GetValue = 9;
				public const int SetValue = 10;
			}
		}

		public class HighSpeedAdc
		{
			public const short GroupId = FGH.GroupId.AdcHighSpeed;

			/// <summary>
			/// Ids 0 to 3 address HighSpeedAdc and ids 4 to 6 address HighSpeedMemoryStream, both
			/// in group 13.
			/// </summary>
			public class FunctionId
			{
				public const int HighSpeedAdc_Create = 0;
				public const int HighSpeedAdc_Release = 1;
				public const int HighSpeedAdc_GetValue = 2;
				public const int HighSpeedAdc_SetValue = 3;
				public const int HighSpeedMemoryStream_Create = 4;
				public const int HighSpeedMemoryStream_GetValue = 5;
				public const int HighSpeedMemoryStream_SetValue = 6;
			}
		}

		public class BaseStat
		{
			public const short GroupId = FGH.GroupId.BaseStat;

			/// <summary>
			/// One table under group 17 mixes BaseStat and BasePGStat calls, with sparse numbers
			/// from 0 to 30.
			/// </summary>
			public class FunctionId
			{
				public const int BaseStat_New = 0;
				public const int BaseStat_Delete = 2;
				public const int BaseStat_Initialize = 3;
				public const int BAseStat_WriteBandwidth = 6;
				public const int BaseStat_GetBandwidth = 7;
				public const int BaseStat_WriteCellRelay = 10;
				public const int BaseStat_GetCellRelay = 11;
				public const int BaseStat_WriteFBRelay = 12;
				public const int BaseStat_GetFBRelay = 13;
				public const int BaseStat_ReadCurrentCellStatus = 14;
				public const int BaseStat_ChangeCurrentRange = 17;
				public const int BaseStat_GetCurrentRange = 18;
				public const int BasePGStat_New = 19;
				public const int BasePGStat_SetSetting = 21;
				public const int BasePGStat_GetSetting = 22;
				public const int BasePGStat_ReadSetting = 23;
				public const int BaseStat_ReadCurrentOverload = 25;
				public const int BaseStat_WriteCurrentRange = 28;

				public const int BaseStat_GetValue = 29;
				public const int BaseStat_SetValue = 30;
			}
		}

		public class EI
		{
			public const short GroupId = FGH.GroupId.EI;

			/// <summary>
			/// Group 18 ids for EI, its setpoint and control, and the Create* calculation objects;
			/// EIControl below adds 34 and 35, numbers not used here.
			/// </summary>
			public class FunctionId
			{
				public const int EI_Create = 5;
				public const int EI_Release = 6;
				public const int EI_GetValue = 28;
				public const int EI_SetValue = 29;
				public const int EISetpoint_GetValue = 32;
				public const int EISetpoint_SetValue = 33;
				public const int EI_GetIEICtrl = 36;
				public const int EIControl_Release = 37;
				public const int EISetpointControl_GetResultingSetpoint = 60;
				public const int EI_GetSetpointControl = 62;
				public const int EISetpoint_Release = 70;
				public const int CreateCalcPower = 100;
				public const int CreateCalcResistance = 101;
				public const int CreateSetpointParameter = 102;
				public const int CreateCalcDerivative = 103;
				public const int CalcDerivative_Reset = 104;
				public const int CalcDerivative_Calculate = 105;
			}
		}
		public class EIControl
		{
			public const short GroupId = FGH.GroupId.EI;
			public class FunctionId
			{
				public const int GetValue = 34;
				public const int SetValue = 35;
			}
		}

		public class AST
		{
			/// <summary>
			/// Group 0 is shared with GetSetValue, AtsAst, LDD and Profile; Profile's 5 and
			/// GetSetValue's 17 to 19 fall in gaps of this table.
			/// </summary>
			public const short GroupId = FGH.GroupId.AST;

			public class FunctionId
			{
				//*** ISaAst 4     
				public const int Ast_GetVersion = 1;
				public const int Ast_GetAppName = 2;
				public const int Ast_GetAppVersion = 3;
				public const int Ast_GetObjectCounter = 4;
				public const int Ast_GetValue = 15;
				public const int Ast_SetValue = 16;

				//*** ISaAst 5  ( Levels items, shorts ) 
				// levels	
				public const int Level_GetValue = 23;
				public const int Level_SetValue = 24;
				public const int LevelItem_Create = 25;
				public const int LevelShort_Create = 26;

				//*** ISaAst 6  ( Sampling item ) 
				public const int Monitor_GetValue = 28;
				public const int Monitor_SetValue = 29;
				public const int Hold_Create = 30;

				//*** ISaAst 7
				public const int EmbObjGetValue = 31;
				/// <summary>
				/// 31 and 32 are also the GetValue and SetValue numbers of AtsAst and LDD in the
				/// same group 0.
				/// </summary>
				public const int EmbObjSetValue = 32;

			}
		}

		public class T8254
		{
			public const short GroupId = FGH.GroupId.T8254;

			/// <summary>
			/// Initialize is 0, and the counter test calls run from 27 to 30 in group 3.
			/// </summary>
			public class FunctionId
			{
				public const int Initialize = 0;
				public const int BasicTestCounter02 = 27;
				public const int SyncTestCounter02 = 28;
				public const int PollTestCounter = 29;
				public const int LatchTestCounter = 30;
			}
		}

		public class FileIO
		{
			public const short GroupId = FGH.GroupId.FileIO;

			/// <summary>
			/// Ids 0 to 9 run without gaps; IsFolder is 12.
			/// </summary>
			public class FunctionId
			{
				public const int OpenFile = 0;
				public const int ReadFile = 1;
				public const int WriteFile = 2;
				public const int CloseFile = 3;
				public const int DeleteFile = 4;
				public const int ExecuteFile = 5;
				public const int CopyFile = 6;
				public const int FolderEnumCreate = 7;
				public const int FolderEnumRelease = 8;
				public const int FolderEnumGetNextItem = 9;
				public const int IsFolder = 12;
			}
		}
		public class Booster
		{
			public const short GroupId = FGH.GroupId.Booster;
			/// <summary>
			/// SetValue is 34 and GetValue is 35 here, while the group-25 classes use GetValue 16
			/// and SetValue 17, so copy these pairs by name, not by position.
			/// </summary>
			public class FunctionId
			{
				public const int Create = 33;
				public const int SetValue = 34;
				public const int GetValue = 35;
			}
		}
		public class FunctionHandler
		{
			public const short GroupId = FGH.GroupId.FunctionHandler;
			/// <summary>
			/// Besides GetValue 37 and SetValue 36, only the interrupt, create and release calls
			/// are listed for group 6.
			/// </summary>
			public class FunctionId
			{
				public const int InterruptFunctionHandler = 5;
				public const int CreateFunctionHandler = 11;
				public const int ReleaseFunctionHandler = 17;

				public const int SetValue = 36;
				public const int GetValue = 37;
			}
		}

		public class Sequencer
		{
			public const short GroupId = FGH.GroupId.Sequencer;

			public class FunctionId
			{
				/// <summary>
				/// Sequencer uses 0 and 1 for create and release, and 34 and 35 for SetValue and
				/// GetValue, in group 6.
				/// </summary>
				public const int CreateSequencer = 0;
				public const int Release = 1;

				public const int SetValue = 34;
				public const int GetValue = 35;
			}
		}

		public class GetSetValue
		{
			public const short GroupId = FGH.GroupId.GetSetValue;

			/// <summary>
			/// Numbers run downward: GetValue 17, SetValue 18, Create 19, all in group 0.
			/// </summary>
			public class FunctionId
			{
				public const int Create = 19;
				public const int SetValue = 18;
				public const int GetValue = 17;
			}
		}

		public class ADK
		{
			public const short GroupId = FGH.GroupId.ADK;

			/// <summary>
			/// Ids 0 to 11 are contiguous, and every one except GetAdkVersion is a Create call for
			/// group 12.
			/// </summary>
			public class FunctionId
			{
				public const int GetAdkVersion = 0;
				public const int CreateLevelShortSetpoint = 1;
				public const int CreateLvlMonSampler = 2;
				public const int CreateLinearScanMonitor = 3;
				public const int CreateLinearScanAdc164 = 4;
				public const int CreateLinearScanAdcHs = 5;
				public const int CreateHighSpeedLevelCollectionShortSetpoint = 6;
				public const int CreateFHVaDiff = 7;
				public const int CreateMonitorBufferStore = 8;
				public const int CreateFHHardSyncSystat = 9;
				public const int CreatePotentiometricStrippingAnalysis = 10;
				public const int CreateERepeat = 11;
			}
		}

		public class Options
		{
			public const short GroupId = FGH.GroupId.Options;

			/// <summary>
			/// GetValue 7 is below SetValue 8 though listed after it; 1 and 9 to 14 create option
			/// objects.
			/// </summary>
			public class FunctionId
			{
				public const int CreateOptionList = 1;
				public const int SetValue = 8;
				public const int GetValue = 7;
				public const int CreateGetSetValueOption = 9;
				public const int CreateOptionFunctionHandler = 10;
				public const int CreateOptionAutomaticCurrentranging = 11;
				public const int CreateOptionCounter = 12;
				public const int CreateOptionCutOff = 13;
				public const int CreateOptionAutomaticIntegrationRC = 14;
			}
		}

		public class Eqcm
		{
			public const short GroupId = FGH.GroupId.Eqcm;
			/// <summary>
			/// Eqcm and BipotArray below take consecutive triples, 4 to 6 and 7 to 9, for Create,
			/// GetValue and SetValue in group 25.
			/// </summary>
			public class FunctionId
			{
				public const int Create = 4;
				public const int GetValue = 5;
				public const int SetValue = 6;
			}
		}

		public class IA
		{
			public const short GroupId = FGH.GroupId.IA;
			/// <summary>
			/// IA adds Release to that pattern at 10 to 13, and IAMemoryStreamer continues with 14
			/// and 15, so neither uses the shared 16 and 17.
			/// </summary>
			public class FunctionId
			{
				public const int Create = 10;
				public const int Release = 11;
				public const int GetValue = 12;
				public const int SetValue = 13;
			}
		}

		public class IAMemoryStreamer
		{
			public const short GroupId = FGH.GroupId.IA;
			public class FunctionId
			{
				public const int GetValue = 14;
				public const int SetValue = 15;
			}
		}

		public class BipotArray
		{
			public const short GroupId = FGH.GroupId.BipotArray;
			public class FunctionId
			{
				public const int Create = 7;
				public const int GetValue = 8;
				public const int SetValue = 9;
			}
		}

		public class Scangen
		{
			public const short GroupId = FGH.GroupId.Scangen;

			public class FunctionId
			{
				public const int Create = 0;
				public const int Release = 1;
				public const int GetValue = 2;
				public const int SetValue = 3;
			}
		}

		public class PX1000
		{
			public const short GroupId = FGH.GroupId.PX1000;

			public class FunctionId
			{
				public const int Create = 0;
				public const int Release = 1;
				public const int GetValue = 2;
				public const int SetValue = 3;
			}
		}

		public class Adc164
		{
			public const short GroupId = FGH.GroupId.ADC164;
			/// <summary>
			/// Group 14, apart from Dac164's 10; ids 1 to 12 skip only 6, and Create is 9.
			/// </summary>
			public class FunctionId
			{
				public const int Initialize = 1;
				public const int Delete = 2;
				public const int IsConnected = 3;
				public const int SampleMeanFixed = 4;
				public const int SampleMeanGain = 5;
				public const int SampleOneFixed = 7;
				public const int SampleOneGain = 8;
				public const int Create = 9;
				public const int SampleSD = 10;
				public const int SampleMeanGainSwitching = 11;
				public const int GetSampleBuffers = 12;
			}
		}

		public class AdcHighSpeed
		{
			/// <summary>
			/// Same group 13 and the same numbers 0 to 3 as HighSpeedAdc's Create, Release,
			/// GetValue and SetValue, so both names reach the same calls.
			/// </summary>
			public const short GroupId = FGH.GroupId.AdcHighSpeed;

			public class FunctionId
			{
				public const int Create = 0;
				public const int Release = 1;
				public const int GetValue = 2;
				public const int SetValue = 3;
			}
		}

		public class Dio
		{
			public const short GroupId = FGH.GroupId.DIO;
			/// <summary>
			/// Dio ids start at 16 and skip 17 and 19, in group 11.
			/// </summary>
			public class FunctionId
			{
				public const int ConnectorTest = 16;
				public const int New = 18;
				public const int GetValue = 20;
				public const int SetValue = 21;
				public const int Release = 22;
			}
		}

		public class RenteriaIO
		{
			public const short GroupId = FGH.GroupId.RenteriaIO;
			/// <summary>
			/// Only GetValue 4 and SetValue 5 are listed for group 2.
			/// </summary>
			public class FunctionId
			{
				public const int GetValue = 4;
				public const int SetValue = 5;
			}
		}

		public class EmbeddedObjectViaEcdFgh
		{
			public const short GroupId = FGH.GroupId.EmbeddedObjectViaEcdFgh;
			/// <summary>
			/// Lists only the group-25 pair, 16 and 17, that ECD and the other group-25 modules
			/// share, with no Create id of its own.
			/// </summary>
			public class FunctionId
			{
				public const int GetValue = 16;
				public const int SetValue = 17;
			}
		}

		public class ECD
		{
			public const short GroupId = FGH.GroupId.ECD;
			public class FunctionId
			{
				/// <summary>
				/// 25 is a create id no other type of group 25 takes.
				/// </summary>
				public const int Create = 25;
				public const int GetValue = 16;
				public const int SetValue = 17;
			}
		}

		public class PxEcn
		{
			public const short GroupId = FGH.GroupId.PxEcn;
			/// <summary>
			/// PxEcn, Mux, IME663, FI20 and RedirectDictionary differ only in Create, 18 to 22;
			/// their GetValue and SetValue are the shared 16 and 17.
			/// </summary>
			public class FunctionId
			{
				public const int Create = 18;
				public const int GetValue = 16;
				public const int SetValue = 17;
			}
		}

		public class Mux
		{
			public const short GroupId = FGH.GroupId.Mux;
			public class FunctionId
			{
				public const int Create = 19;
				public const int GetValue = 16;
				public const int SetValue = 17;
			}
		}

		public class IME663
		{
			public const short GroupId = FGH.GroupId.IME663;

			public class FunctionId
			{
				public const int Create = 20;

				// Module GetValue / SetValue Methods
				public const int GetValue = 16;
				public const int SetValue = 17;
			}

		}

		public class FI20
		{
			/// <summary>
			/// The FI20 constructor hands this group with SetValue 17 and GetValue 16 to
			/// InitializeIndices, in that order, and Create 21 to CreateEmbeddedObject.
			/// </summary>
			public const short GroupId = FGH.GroupId.FI20;

			public class FunctionId
			{
				public const int Create = 21;

				// FI20 GetValue / SetValue Methods
				public const int GetValue = 16;
				public const int SetValue = 17;
			}

		}

		public class RedirectDictionary
		{
			public const short GroupId = FGH.GroupId.RedirectDictionary;
			public class FunctionId
			{
				public const int Create = 22;
				public const int GetValue = 16;
				public const int SetValue = 17;
			}
		}

		public class EPowerPStat
		{
			public const short GroupId = FGH.GroupId.EPowerPStat;
			public class FunctionId
			{
				public const int Create = 36;
				public const int SetValue = 37;
				public const int GetValue = 38;
			}
		}
		public class ECBA
		{
			public const short GroupId = FGH.GroupId.ECBA;
			public class FunctionId
			{
				public const int Create = 24;
				public const int SetValue = 17;
				public const int GetValue = 16;
			}
		}

		public class EFFT
		{
			public const short GroupId = FGH.GroupId.EFFT;
			public class FunctionId
			{
				public const int Create = 27;
				public const int SetValue = 17;
				public const int GetValue = 16;
			}
		}

		public class EVAPulse
		{
			/// <summary>
			/// Takes ECBA's group number, 25, instead of an entry of its own in FGH.GroupId.
			/// </summary>
			public const short GroupId = FGH.GroupId.ECBA;
			public class FunctionId
			{
				public const int Create = 28;
				public const int SetValue = 17;
				public const int GetValue = 16;
			}
		}

		public class EACPulse
		{
			public const short GroupId = FGH.GroupId.ECBA;
			public class FunctionId
			{
				public const int Create = 29;
				public const int SetValue = 17;
				public const int GetValue = 16;
			}
		}

		public class AtsAst
		{

			/// <summary>
			/// Uses the internal group 0 shared with AST; GetValueOld 20 and SetValueOld 21 stand
			/// beside the current 31 and 32.
			/// </summary>
			public const short GroupId = FGH.GroupId.AtsAst;

			public class FunctionId
			{

				public const int CreateIsaAts = 33;

				//*** ISaAts
				public const int GetValue = 31;
				public const int SetValue = 32;

				public const int GetValueOld = 20;
				public const int SetValueOld = 21;

				/// <summary>
				/// These two are typed short, while every other function id in FGH is int.
				/// </summary>
				public const short FUNCTION_INDEX_INIT_TRIMDACS_V2 = 22;
				public const short FUNCTION_INDEX_WriteTypedTrimDacValue = 23;
			}
		}

		public class LDD
		{
			/// <summary>
			/// A literal 0 rather than FGH.GroupId.AST, so it does not follow edits to that table;
			/// 31 and 32 match AtsAst's GetValue and SetValue.
			/// </summary>
			public const short GroupId = 0;
			public class FunctionId
			{
				public const int CreateLDD = 34;
				public const int GetValue = 31;
				public const int SetValue = 32;
			}
		}

		public class AtsAdk
		{
			/// <summary>
			/// Named GroupIdAtsAdk, not GroupId, and set to a literal 25 equal to
			/// FGH.GroupId.AtsAdk; CreateDioAts 23 sits among the group-25 Create ids.
			/// </summary>
			public const short GroupIdAtsAdk = 25;

			public class FunctionId
			{
				public const int CreateDioAts = 23;
			}
		}
		public class AdvTest
		{
			public const short GroupId = FGH.GroupId.AdvTest;
			/// <summary>
			/// Group 30 mixes test calls with GetValue 33 and SetValue 34; ids 19 to 22 are not
			/// used in this table.
			/// </summary>
			public class FunctionId
			{
				public const int BusTest_One = 0;
				public const int BusTest_Two = 1;
				public const int ComBit_Start = 2;
				public const int IntLat_New = 3;
				public const int IntLat_Initialize = 4;
				public const int IntLat_GetData = 5;
				public const int IntLat_Delete = 6;
				public const int IntLat_StartAISR = 7;
				public const int IntLat_StopAISR = 8;
				public const int LockOut_New = 9;
				public const int LockOut_Start = 10;
				public const int LockOut_GetStatus = 11;
				public const int LockOut_Delete = 12;
				public const int MemTest_New = 13;
				public const int MemTest_VerifyMem = 14;
				public const int MemTest_StartAISR = 15;
				public const int MemTest_StopAISR = 16;
				public const int MemTest_ReadVars = 17;
				public const int MemTest_Delete = 18;
				public const int Throughput_New = 23;
				public const int Throughput_Initialize = 24;
				public const int Throughput_DeInitialize = 25;
				public const int Throughput_StartAISR = 26;
				public const int Throughput_StopAISR = 27;
				public const int Throughput_Delete = 28;
				public const int ComBit_Set = 29;
				public const int MemTest_InitMem = 30;
				public const int Performence_DoTest = 31;

				//ISaPerformance
				public const int Adc750r5_TimedMeas = 32;

				public const int GetValue = 33;
				public const int SetValue = 34;

				public const int M101_BusTest = 35;
				public const int M101_SyncbitTest = 36;

				// ECI10M
				public const int ECI10M_BusTest_New = 37;
				public const int ECI10M_BusTest_Start = 38;
				public const int ECI10M_BusTest_GetStatus = 39;
				public const int ECI10M_BusTest_Delete = 40;
			}
		}

		public class Profile
		{
			/// <summary>
			/// Profile reuses AST's group 0 with CreateObject 5; Delete sits in a separate
			/// GetSetValueIndex table, apart from the function ids.
			/// </summary>
			public const short GroupId = FGH.GroupId.AST;

			public class FunctionId
			{
				public const int CreateObject = 5;
			}
			public class GetSetValueIndex
			{
				public const int Delete = 0;
			}
		}

		public class External
		{
			/// <summary>
			/// Gives 25 as a literal rather than through FGH.GroupId, with the group's common
			/// GetValue 16 and SetValue 17.
			/// </summary>
			public const short GroupId = 25;
			public class FunctionId
			{
				public const int Create = 25;
				public const int SetValue = 17;
				public const int GetValue = 16;
			}

		}
		public class DSGS
		{
			/// <summary>
			/// Also a literal 25, with Create 26 and the common 16 and 17.
			/// </summary>
			public const short GroupId = 25;

			public class FunctionId
			{
				public const int Create = 26;
				public const int SetValue = 17;
				public const int GetValue = 16;
			}

		}
	}
}
