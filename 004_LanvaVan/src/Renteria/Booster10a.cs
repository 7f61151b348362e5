/*
 * Drives a booster through an embedded object that is created through the function call layer and
 * read or written by numbered value ids via GetValue and SetValue. The constructor sets the
 * Booster group and function ids, creates the embedded object, and only then assigns Dio and
 * DioGroup, because both setters already write values through the new handle. The Dio setter keeps
 * a reference count on the held Dio and forwards its handle to the embedded side. Initialize sets
 * the port directions on the selected connector. The status properties each pick one bit from the
 * byte read under ValueId_ReadStatus.
 */
using System;
using System.Linq;
using LanvaVan.Utils;

using LanvaVan.Renteria.Apk;
using LanvaVan.Properties;

namespace LanvaVan.Renteria
{
    // Booster EObject der einen externen Booster kontroliert
    public class Booster10a : EmbObjectBase
    {
        #region Members
        //gv-Id.
        private const int ValueId_CellOnOff = 0;
        /// <summary>
        /// Read back as 0 for PGstatMode and any other value for BoosterMode; written only as 0 or
        /// 1 by the Mode setter.
        /// </summary>
        private const int ValueId_BoosterMode = 1;
        private const int ValueId_ReadStatus = 2;        // Bit0 =ManCellOn;Bit1 =I-Ofl; Bit3 = Const.I-Blocked
        private const int ValueId_DioHandle = 3;         // Dio zur Kommunikation
        private const int ValueId_DioGroup = 4;          // DioGruppe (P1/P2)
        /// <summary>
        /// Release is done by reading this id; ReleaseEmbeddedObjects writes nothing.
        /// </summary>
        private const int ValueId_Release = 5;
        /// <summary>
        /// Read as a bool by IsBoosterConnected, which HBooster10a.IsAvailable uses while
        /// connected.
        /// </summary>
        private const int ValueId_IsConnected = 6;
        
        /// <summary>
        /// Held with an AddRef while assigned; the Dio setter releases it when it is replaced or
        /// set to null.
        /// </summary>
        private Dio _dio;                       //dio of DioModule
        /// <summary>
        /// Set only by Initialize and never cleared again.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Local copy of the group; the DioGroup setter updates this field and the embedded object
        /// together.
        /// </summary>
        private DioGroup _dioGroup = DioGroup.P1;

        #endregion Members
        #region Con-/Destructors and Creation
        public Booster10a(Dio dio, DioGroup dioGroup, Apk.FunctionCallLayer fcl)
            : base(fcl)
        {
            // The SetValue and GetValue ids must be in place before the Dio and DioGroup
            // assignments below, which write values.
            InitializeIndices(FGH.Booster.GroupId, FGH.Booster.FunctionId.SetValue, FGH.Booster.FunctionId.GetValue);

            //Interface erstellen
            _handle = CreateEmbeddedObject(FGH.Booster.FunctionId.Create);
            // Assigned after the handle exists because the setter writes DioHandle to the embedded
            // object.
            Dio = dio;
            DioGroup = dioGroup;
        }

        #region IDisposable Members
        protected override void ReleaseEmbeddedObjects()
        {
            // Reading ValueId_Release is the only release step for this object.
            GetValue(ValueId_Release);
        }

        protected override void OnFinalRelease(bool disposing)
        {
            // Setting null releases the held Dio reference and, while the function call layer is
            // initialized, writes handle 0 before the base release runs.
            Dio = null;
            base.OnFinalRelease(disposing);
        }
        #endregion

        #endregion Con-/Destructors and Creation

        #region EObject Members

        /// <summary>
        /// Gets or sets the dio.
        /// </summary>
        /// <value>The dio.</value>
        public Dio Dio
        {
            get { return _dio;}
            set
            {
                // The old Dio is released before the new one gets AddRef, which keeps each
                // instance's count balanced across reassignment.
                if (_dio != null)
                {
                    _dio.Release();
                }
                _dio = value;
                if (_dio != null)
                {
                    _dio.AddRef();
                }
                // When the function call layer is not initialized, only the managed reference
                // changes and the embedded side keeps its old handle.
                if (_fcl.IsInitialized)
                {
                    try
                    {
                        // A null Dio is sent as handle 0.
                        DioHandle = _dio != null ? _dio.Handle : 0;
                    }
                    catch (Exception e)
                    {
                        // A failed handle write is traced, not rethrown, so _dio is already
                        // updated even if the embedded side is not.
                        EcoTrace.TraceError(string.Join(Environment.NewLine, e.Message, e.StackTrace), null, "Dio");
                    }
                }
            }
        }

        /// <summary>
        /// Routes the Dio handle through ValueId_DioHandle; the Dio setter is the only writer.
        /// </summary>
        int DioHandle
        {
            get { return GetValue(ValueId_DioHandle).intVal; }
            set
            {
                SetValue(ValueId_DioHandle, value);
            }
        }


        public DioGroup DioGroup
        {
            get { return _dioGroup; }
            set
            {
                _dioGroup = value;
                // Sent to the embedded object as a single byte.
                SetValue(ValueId_DioGroup, (byte)value);
            }
        }


        public DioConnector DioConnector
        {
            get
            {
                // Any group other than P1 selects P2.
                if (DioGroup == LanvaVan.Renteria.DioGroup.P1)
                {
                    return Dio.P1;
                }
                else
                {
                    return Dio.P2;
                }
            }
        }


        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        public void Initialize()
        {
            // On a non-Systat Dio, the connector chosen by DioGroup gets ports A and B as outputs
            // and C as input, either through a full Initialize or by resetting the directions if
            // it is already set up.
            if (Dio.DioType != DioType.DioSystat)
            {
                if (DioConnector.IsInitialized == false)
                {
                    DioConnector.Initialize(DioPortDirection.Output, DioPortDirection.Output, DioPortDirection.Input, DioPortDirection.Input);

                }
                else
                {
                    DioConnector.DioPortA.PortDirection = DioPortDirection.Output;
                    DioConnector.DioPortB.PortDirection = DioPortDirection.Output;
                    DioConnector.DioPortC.PortDirection = DioPortDirection.Input;
                    // Both halves of port C are set as well as port C itself.
                    DioConnector.DioPortC_Lower.PortDirection = DioPortDirection.Input;
                    DioConnector.DioPortC_Upper.PortDirection = DioPortDirection.Input;
                }
            }
            else //DioPaioZwitter Panzerbooster
            {
                // Whatever the group, only P1 is configured here: port A as output and port B as
                // input.
                if (DioConnector.IsInitialized == false)
                {
                    Dio.P1.Initialize();
                }
                //Dio.P1 and Dio.P2 are the same DioConnector on this DioModule
                Dio.P1.DioPortA.PortDirection = DioPortDirection.Output;
                Dio.P1.DioPortB.PortDirection = DioPortDirection.Input;
            }
            // Set after either branch without checking any port state.
            _isInitialized = true;
        }

        /// <summary>
        /// Gets or sets the cell.
        /// </summary>
        /// <value>The cell.</value>
        public bool CellOn
        {
            // Any nonzero value reads as on.
            get { return (GetValue(ValueId_CellOnOff).intVal == 0) ? false : true; }
            set
            {
                if (value == true)
                {
                    SetValue(ValueId_CellOnOff, new EmbValue(1));
                }
                else
                {
                    SetValue(ValueId_CellOnOff, new EmbValue(0));
                }
            }
        }
        public BoosterMode Mode
        {
            get
            {
                // 0 means PGstatMode and any other value means BoosterMode, which matches the
                // numeric values of the nested enum.
                return (GetValue(ValueId_BoosterMode).intVal == 0)
                    ? BoosterMode.PGstatMode
                    : BoosterMode.BoosterMode;
            }
            set
            {
                if (value == BoosterMode.PGstatMode)
                {
                    SetValue(ValueId_BoosterMode, new EmbValue(0));
                }
                else
                {
                    SetValue(ValueId_BoosterMode, new EmbValue(1));
                }
            }
        }

        /// <summary>
        /// Every call reads the status byte again, so the bit properties below each do their own
        /// read.
        /// </summary>
        public byte ReadStatusPortC()
        {
            return GetValue(ValueId_ReadStatus).byteVal;
        }

        private bool ReadStatusBitPortC(BitPositions bitNr)
        {
            // Two bit properties read one after another can therefore reflect two different status
            // reads.
            BitNumber b = new BitNumber(ReadStatusPortC());
            return b[bitNr];
        }

        public bool IsManualCellOn
        {
            get
            {
                return ReadStatusBitPortC(BitPositions.BIT00);
            }
        }
        public bool IsIOVL
        {
            get { return ReadStatusBitPortC(BitPositions.BIT01); }
        }
        public bool IsVOVL
        {
            get { return ReadStatusBitPortC(BitPositions.BIT02); }
        }

        /// <summary>
        /// Read fresh from the embedded object on every access.
        /// </summary>
        public bool IsBoosterConnected
        {
            get { return GetValue(ValueId_IsConnected).boolVal; }
        }
        #endregion EObject Members

        #region Nested Classes
#pragma warning disable 1591
        /// <summary>
        /// The numeric values match the 0 and 1 that Mode writes and reads.
        /// </summary>
        public enum BoosterMode
        {
            PGstatMode = 0,
            BoosterMode = 1
        }
#pragma warning restore 1591
        #endregion Nested Classes
    }
}
