/*
 * Specializes the level item into a short level whose embedded object is created with
 * LevelShort_Create instead of the base item's own create call.
 */
using System;

using LanvaVan.Renteria;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Levels;

namespace LanvaVan.Renteria.Levels
{
    public class ELevelShort : ELevelItem
    {
        protected ELevelShort(int handle, FunctionCallLayer fcl)
            :base(handle,fcl)
        {
        }

        public ELevelShort(double duration, uint polltime, FunctionCallLayer fcl)
            : this(0, fcl)
        {
            _handle = CreateEmbeddedObject(FGH.AST.FunctionId.LevelShort_Create);
            Duration = duration;
            Polltime_µs = polltime;
        }

        /// <summary>
        /// Takes the duration in whole microseconds, so 100 becomes 0.0001 s before the double
        /// overload stores it.
        /// </summary>
        public ELevelShort(int duration, uint polltime, FunctionCallLayer fcl)
            :this(Convert.ToDouble(duration) * 1e-6, polltime, fcl)
        {
        }

        /// <summary>
        /// The int literal 100 selects the microsecond overload, which gives 100 µs rather than 100
        /// s.
        /// </summary>
        public ELevelShort(FunctionCallLayer fcl)
            :this(100, 10, fcl)
        {
        }

        public override string ToString()
        {
            return ("ELevelShort");
        }
    }
}
