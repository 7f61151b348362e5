/*
 * TestDsgs stores the two parameters of an advanced embedded test, a duration capped at 25 and an
 * interval time, and can resolve a connection by serial number.
 */
using LanvaVan.Renteria.Apk;

namespace LanvaVan.Renteria.TestAdvanced
{
    unsafe class TestDsgs:TestAdvBase
    {
		private int _duration;
        public TestDsgs(RenteriaConnection connection)
            : base(connection)
        {
            Duration = 2;
			IntervalTime = 40;
        }

		public int IntervalTime { get; set; }
		
		public int Duration 
		{
			get { return _duration; }
			set 
			{
				// Only the upper bound is enforced; zero and negative values pass unchanged.
				if (value>25)
				{
					value = 25;
				}
				_duration = value;
			}
		}
		
		private static RenteriaConnection FindConnection(string autolabSerialNr)
        {
            TheRenteria aut = TheRenteria.GetInstance(autolabSerialNr);
            if (aut == null)
            {
                aut = TheRenteria.DefaultInstance;
            }
            return aut.Connection;
        }
    }

    unsafe class HDSGS : HObjectBase
    {
    }
}
