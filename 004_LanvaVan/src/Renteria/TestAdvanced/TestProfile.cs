/*
 * TestProfile owns an embedded profiling object. Its constructor obtains the object's handle
 * through a temporary TestAdvBase, each property reads or writes one embedded value slot chosen
 * from Index_gsv, and ReleaseEmbeddedObjects deletes the object. GetBuffer reads the buffer
 * address and NrOfTests from the object and copies that many ints of raw memory, and the first of
 * them is First. ReferenceProfile keeps bounds learned from a TestProfile and checks later
 * profiles against them. TestProfileGetSetValue attaches a GetSetValue as the profiled data by
 * setting DataHndl and the profiled method, and derives NameID from its target.
 */
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils.ComponentModel;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;

namespace LanvaVan.Renteria.TestAdvanced
{
    /// <summary>
    /// 
    /// </summary>
    [TypeConverter(typeof(ExpandableNullObjectConverter))]
    public class TestProfile : EmbObjectBase
    {
        /// <summary>
        /// 
        /// </summary>
        public enum TimerX
        {
            /// <summary>
            /// 
            /// </summary>
            Timer0 = 0,
            /// <summary>
            /// 
            /// </summary>
            Timer1 = 1,
            /// <summary>
            /// 
            /// </summary>
            Timer2 = 2
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        public TestProfile(RenteriaConnection connection)
            : base(connection.Ast.Communication.FunctionCallLayer)
        {
            // The handle must be set before any property is used, since every GetValue or SetValue
            // on this object depends on it.
            _handle = CreateEmbeddedObject();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private int CreateEmbeddedObject()
        {
            // create the test profile the first time in embedded
            TestAdvBase t = new TestAdvBase(FunctionCallLayer);
            // Creation is requested by reading value index Min (5) with handle 0 through the
            // advanced-test GetValue, and the returned integer is the new handle.
            int handle = t.GetValue(Index_gsv.Min, 0).intVal;
            // Drops the temporary object's reference on the function call layer as soon as the
            // handle has been obtained.
            t.Release();
            return handle;
        }
        /// <summary>
        /// 
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            Delete();
        }
        /// <summary>
        /// 
        /// </summary>
        private void Delete()
        {
            // Deletion is a read of value index 0, and the result is ignored.
            GetValue(Index_gsv.Delete);
        }
        /// <summary>
        /// 
        /// </summary>
        public string NameID { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public void Profile()
        {
            GetValue(Index_gsv.Profile);
        }
        /// <summary>
        /// 
        /// </summary>
        public virtual bool IsSupported { get { return true; } }
        /// <summary>
        /// 
        /// </summary>
        [Editor(typeof(ExecuteMethodUITypeEditor), typeof(UITypeEditor))]
        public object ProfileCall
        {
            // The getter always returns fixed text, and the setter ignores the assigned value and
            // runs Profile.
            get { return "Calls profile()"; }
            set { Profile(); }
        }
        /// <summary>
        /// 
        /// </summary>
        public void Print()
        {
            GetValue(Index_gsv.Print);
        }
        /// <summary>
        /// 
        /// </summary>
        public int NrOfTests
        {
            // Every read is a round trip to the embedded object, and GetBuffer reads this property
            // twice.
            get
            { return GetValue(Index_gsv.NrOfTests).intVal; }
            set
            { SetValue(Index_gsv.NrOfTests, value); }
        }
        /// <summary>
        /// 
        /// </summary>
        public int DataHndl
        {
            get
            { return GetValue(Index_gsv.DataHndl).intVal; }
            set
            { SetValue(Index_gsv.DataHndl, value); }
        }
        /// <summary>
        /// 
        /// </summary>
        public int Min
        {
            get
            { return GetValue(Index_gsv.Min).intVal; }
            set
            { SetValue(Index_gsv.Min, value); }
        }
        /// <summary>
        /// 
        /// </summary>
        public int Mean
        {
            get
            { return GetValue(Index_gsv.Mean).intVal; }
            set
            { SetValue(Index_gsv.Mean, value); }
        }
        /// <summary>
        /// 
        /// </summary>
        public int Max
        {
            get
            { return GetValue(Index_gsv.Max).intVal; }
            set
            { SetValue(Index_gsv.Max, value); }
        }
        /// <summary>
        /// 
        /// </summary>
        public TimerX UseTimerX
        {
            // The int is cast without any check, so a slot value outside 0 to 2 produces an
            // undefined TimerX value.
            get
            { return (TimerX)GetValue(Index_gsv.UseTimerX).intVal; }
            set
            { SetValue(Index_gsv.UseTimerX, (int)value); }
        }
        /// <summary>
        /// 
        /// </summary>
        public int First
        {
            get
            {
                // Copies the whole buffer to return element 0. When NrOfTests is 0 the array is
                // empty and an IndexOutOfRangeException follows.
                return GetBuffer()[0];
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public int MethodToProfile
        {
            get
            { return GetValue(Index_gsv.MethodToProfile).intVal; }
            set
            { SetValue(Index_gsv.MethodToProfile, value); }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetProfileMethod_NullMeting()
        {
            // Returns the embedded identifier of a method that can be written to MethodToProfile,
            // in the same way the TestProfileGetSetValue constructor uses
            // GetProfileMethod_GetSetValue.
            return GetValue(Index_gsv.Method_NullMeting).intVal;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetProfileMethod_Prepare_T0()
        {
            return GetValue(Index_gsv.Method_Prepare_T0).intVal;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetProfileMethod_Prepare_T1()
        {
            return GetValue(Index_gsv.Method_Prepare_T1).intVal;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetProfileMethod_GetCount_T1()
        {
            return GetValue(Index_gsv.Method_GetCount_T1).intVal;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetProfileMethod_GetSetValue()
        {
            return GetValue(Index_gsv.Method_GetSetValue).intVal;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private int GetPointerToBuffer()
        {
            return GetValue(Index_gsv.PointerToIntBuffer).intVal;
        }

        /// <summary>
        /// Each constant is the valueIndex argument that a property or method of this class sends
        /// with GetValue or SetValue.
        /// </summary>
        class Index_gsv
        {
            public const int Delete = 0;
            public const int Profile = 1;
            public const int Print = 2;
            public const int DataHndl = 3;
            public const int NrOfTests = 4;
            public const int Min = 5;
            public const int Mean = 6;
            public const int Max = 7;
            public const int MethodToProfile = 8;
            public const int Method_NullMeting = 9;
            public const int Method_Prepare_T0 = 10;
            public const int Method_Prepare_T1 = 11;
            public const int Method_GetCount_T1 = 12;
            public const int Method_GetSetValue = 13;
            public const int PointerToIntBuffer = 14;
            public const int UseTimerX = 15;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int[] GetBuffer()
        {
            int pTestBuf = GetPointerToBuffer(); // buffer pointer

            // The length is in bytes, so 50 tests give 200 bytes, which are then copied into 50
            // ints.
            int bufLength = this.NrOfTests * sizeof(int);
            byte[] buf = FunctionCallLayer.GetDataTransferLayer().RetrieveDataBlock(pTestBuf, bufLength);
            int[] intBuf = new int[NrOfTests];
            // Copies the raw bytes in host byte order into the int array, whose size comes from a
            // second read of NrOfTests.
            Buffer.BlockCopy(buf, 0, intBuf, 0, bufLength);


            return intBuf;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each of the four values triggers its own embedded read, and First also fetches the
            // whole buffer.
            return String.Format("[{0}][{1},{2},{3}]", First, Min, Mean, Max);
        }


    }

    /// <summary>
    /// 
    /// </summary>
    public class ReferenceProfile // same as test profile but without embedded object, only used for verify
    {
        /// <summary>
        /// 
        /// </summary>
        public string NameID
        { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public int Min
        { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public int Mean
        {
            get;
            set;
        }
        /// <summary>
        /// 
        /// </summary>
        public int Max
        {
            get;
            set;
        }
        /// <summary>
        /// 
        /// </summary>
        public int NrOfTests
        {
            get;
            set;
        }
        /// <summary>
        /// 
        /// </summary>
        public int First
        {
            get;
            set;
        }
        /// <summary>
        /// 
        /// </summary>
        public TestProfile.TimerX UseTimerX
        {
            get;
            set;
        }
        /// <summary>
        /// 
        /// </summary>
        public ReferenceProfile()
        {
            // Only this constructor sets Timer2. The nameID constructor leaves UseTimerX at the
            // enum default, Timer0.
            UseTimerX = TestProfile.TimerX.Timer2;
        }
        /// <summary>
        /// 
        /// </summary>
        public ReferenceProfile(string nameID)
        {
            NameID = nameID;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="testProfile"></param>
        /// <param name="tolerance"></param>
        public void Learn(TestProfile testProfile, int tolerance = 0)
        {
            this.NrOfTests = testProfile.NrOfTests;
            this.UseTimerX = testProfile.UseTimerX;
            // Min is widened down and Max and First are widened up by the tolerance, while NameID
            // is not copied. With tolerance 3 and a test profile of Min 100, Max 120, Mean 110 and
            // First 130, the result is 97, 123, 110 and 133.
            this.Min = testProfile.Min - tolerance;
            this.Max = testProfile.Max + tolerance;
            this.Mean = testProfile.Mean;  // mean is not tolerant!
            this.First = testProfile.First + tolerance;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tp"></param>
        /// <returns></returns>
        public bool Verify(TestProfile tp)
        {
            // The names must match first. Equals is called on this.NameID, so a null NameID here
            // throws a NullReferenceException.
            if (this.NameID.Equals(tp.NameID) == false)
                return false;
            if (tp.Min < this.Min)  // slower than the slowest
                return false;
            if (tp.Max > this.Max)  // faster than the fastest
                return false;
            // The tested mean must lie inside the learned range. With the bounds 97 to 123, a mean
            // of 124 fails.
            if (tp.Mean > this.Max) // Jitter too high!
                return false;
            if (tp.Mean < this.Min) // Jitter too low!
                return false;

            // With the example bounds above, a profile of Min 98, Max 121, Mean 109 and First 131
            // passes every check.
            if (tp.First > First) // Startup too slow
                return false;

            return true;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return String.Format("[{0}][{1},{2},{3}]", First, Min, Mean, Max);
        }

    }
    /// <summary>
    /// 
    /// </summary>
    public class TestProfileGetSetValue : TestProfile
    {
        GetSetValue _gsValue;
        /// <summary>
        /// 
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="gsv"></param>
        public TestProfileGetSetValue(RenteriaConnection connection, GetSetValue gsv)
            : base(connection)
        {
            // The order matters: the method id is read and written first, then the data object is
            // connected, and only then is NameID built from that data object.
            MethodToProfile = GetProfileMethod_GetSetValue();
            GetSetValue = gsv;
            NameID = CreateNameID();
        }
        /// <summary>
        /// 
        /// </summary>
        protected override void ReleaseEmbeddedObjects()
        {
            // Disconnecting first releases the GetSetValue connection before the base class
            // deletes the embedded profile.
            GetSetValue = null;
            base.ReleaseEmbeddedObjects();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public string CreateNameID()
        {
            if (GetSetValue == null)
            {
                return "null";
            }
            string roleUri = GetSetValue.Target.ToString();
            if (GetSetValue.Target is HEIObjectBase)
            {
                roleUri = ((HEIObjectBase)GetSetValue.Target).RoleUri;

            }
            // Builds text such as target.Name(value), where the target part is the RoleUri for an
            // HEIObjectBase target and the target's ToString output otherwise.
            return String.Format("{0}.{1}({2})", roleUri, GetSetValue.Name, GetSetValue.Value);
        }



        /// <summary>
        /// 
        /// </summary>
        public GetSetValue GetSetValue
        {
            get
            {
                return _gsValue;
            }

            set
            {
                // Null is allowed and clears the link. A non-null value must already be connected,
                // or an ArgumentException is thrown before any state changes.
                if (value != null && value.IsConnected == false)
                {
                    throw new ArgumentException(String.Format("GetSetValue {0} is not connected", value));
                }

                if (_gsValue != null)
                {
                    // The previous connection is released before it is replaced, including when
                    // the same object is assigned again.
                    _gsValue.ReleaseConnection();
                }
                _gsValue = value;
                if (_gsValue != null)
                {
                    // The embedded profile receives the data object's handle, and the data
                    // object's embedded object is then created or referenced.
                    DataHndl = _gsValue.Handle;
                    _gsValue.CreateOrAddRefEmbObject(null);
                }
                else
                {
                    // Clearing the link also sets the embedded data handle to 0.
                    DataHndl = 0;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool IsSupported
        {
            get
            {
                // Delegates to the connected object, so reading this property while GetSetValue is
                // null throws a NullReferenceException.
                return GetSetValue.IsSupportedByTarget();
            }
        }
    }
}
