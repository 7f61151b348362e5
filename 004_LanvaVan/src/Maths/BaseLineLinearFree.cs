using System;
using LanvaVan.Maths.Functions;

namespace LanvaVan.Maths
{
    /// <summary>
    /// A linear base line which adapts to the given peak type.
    /// </summary>
    [Serializable]
    public class BaseLineLinearFree : BaseLineLinear
    {
        ///<summary>
        /// Initializes a new instance of the <see cref="BaseLineLinearFree"/> class.
        ///</summary>
        public BaseLineLinearFree()
            : base()
        {            
        }
    }
}
