namespace LanvaVan.Renteria
{
    /// <summary>
    /// Function groups of the embedded object factories (EObjectFactory). They use group numbers
    /// no other function group in FGH takes.
    /// </summary>
    public enum ID_EI_TYPE : short
    {
        ET_EOBJ_FACTORY = 8,
        ET_EPARAM_FACTORY = 9
    }

    /// <summary>
    /// Handle values with a fixed meaning; a handle of 0 marks an embedded object that does not
    /// exist.
    /// </summary>
    public enum ID_EI_ID : int
    {
        ID_INVALID = 0
    }

    /// <summary>
    /// Function ids in group ID_EI_TYPE.ET_EOBJ_FACTORY.
    /// </summary>
    public enum EI_FCT_FACTORY : short
    {
        EI_FIFUNC_CREATE_RAWPROPERTY = 0,
        EI_FIFUNC_CREATE_CALCPROP = 1,
        EI_FIFUNC_CREATE_DAC_SP = 2,
        EI_FIFUNC_CREATE_PROP_EPAR = 3,
        EI_FIFUNC_CREATE_SP_EPAR = 4,
        EI_FIFUNC_CREATE_PROPBUF = 5,
        EI_FIFUNC_CREATE_PROPBUFCOL = 6,
        EI_FIFUNC_CREATE_SEGMENTITEM = 7
    }

    /// <summary>
    /// Function ids in group ID_EI_TYPE.ET_EPARAM_FACTORY.
    /// </summary>
    public enum EI_FCT_PARAM : short
    {
        EI_FIFUNC_CREATEEPARAM = 0
    }

    /// <summary>
    /// The kind of calculation an embedded calculated property does on its source (the type
    /// argument of EI_FIFUNC_CREATE_CALCPROP).
    /// </summary>
    public enum CalcType : int
    {
        EC_LIN_VOLT = 0,
        EC_IFIX = 1,
        EC_ICAL_PROP_CURRENT = 2,
        EC_QMEAS_PROP_CURRENT = 3,
        EC_QCALC_PROP_CURRENT = 4,
        EC_TIME = 5,
        EC_LIN_SUM_PROP = 6
    }
}
