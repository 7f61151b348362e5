namespace LanvaVan.NPlot.P3D
{
    /// <summary>
    /// Determines whether an plot object is projected to one of the planes. 
    /// </summary>
    public enum AxisProjectionType
    { 
        /// <summary>
        /// None is 0 and means no projection; values 1 to 3 project onto the minimum side and 4 to
        /// 6 onto the maximum side.
        /// </summary>
        None     = 0,
        
        /// <summary>
        /// Projection is made onto the XY plane, with minimum z-value
        /// </summary>
        XY_ZMin  = 1,
        
        /// <summary>
        /// Projection is made onto the XZ plane, with minimum y-value
        /// </summary>
        XZ_YMin  = 2,
        
        /// <summary>
        /// Projection is made onto the YZ plane, with minimum x-value
        /// </summary>
        YZ_XMin  = 3,

        /// <summary>
        /// Projection is made onto the XY plane, with maximum z-value
        /// </summary>
        XY_ZMax  = 4,
        
        /// <summary>
        /// Projection is made onto the XZ plane, with maximum y-value
        /// </summary>
        XZ_YMax  = 5,

        /// <summary>
        /// Projection is made onto the YZ plane, with maximum x-value
        /// </summary>
        YZ_XMax  = 6
    }
}
