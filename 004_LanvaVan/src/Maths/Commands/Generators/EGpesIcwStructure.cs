namespace LanvaVan.Maths.Commands.Generators
{
    /// <summary>
    /// The index of each line GpesIcwParser.Parse reads from a .icw settings file. No such file is at
    /// hand, so the layout is assumed: the lines are numbered in the order Parse reads them.
    /// </summary>
    internal enum EGpesIcwStructure
    {
        SelectedTech = 0,
        SelectedSubTech = 1,
        SelectedCurrentRangeIndex = 2,
        FirstConditioningPotential = 3,
        SecondConditioningPotential = 4,
        BoosterOnOff = 5,
        StandbyPotential = 6,
        EcdOnOff = 7,
        SecondSignalMultiplicationFactor = 8,
        SecondSignalOffset = 9,
        MeasurementMode = 10,
        SecondSignalIncluded = 11,
        ThirdConditioningPotential = 12,
        Adc750MultiplicationFactorXData = 13,
        StartPotential = 14,
        FirstVertexPotential = 15,
        SecondVertexPotential = 16,
        PotentialStep = 17,
        ScanRate = 18,
        BeginPotentialLsv = 19,
        EndPotentialLsv = 20,
        StartCurrent = 21,
        FirstVertexCurrent = 22,
        SecondVertexCurrent = 23,
        CurrentStep = 24,
        ScanRateCurrent = 25,
        BeginCurrentLsv = 26,
        EndCurrentLsv = 27,
        VmMode = 28,
        HydordynamicLinearSweep = 29,
        FastScanModeOn = 30,
        Booster20A = 31,
    }
}
