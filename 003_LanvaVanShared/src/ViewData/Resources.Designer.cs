namespace LanvaVan.Shared.ViewData {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LanvaVan.Shared.ViewData.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string RenteriaRDE {
            get {
                return ResourceManager.GetString("RenteriaRDE", resourceCulture);
            }
        }
        
        internal static string RenteriaRDE_Channel {
            get {
                return ResourceManager.GetString("RenteriaRDE_Channel", resourceCulture);
            }
        }
        
        internal static string RenteriaRDE_Value {
            get {
                return ResourceManager.GetString("RenteriaRDE_Value", resourceCulture);
            }
        }
        
        internal static string RenteriaRDEoff {
            get {
                return ResourceManager.GetString("RenteriaRDEoff", resourceCulture);
            }
        }
        
        internal static string CalculateCharge {
            get {
                return ResourceManager.GetString("CalculateCharge", resourceCulture);
            }
        }
        
        internal static string CircleFitCommand {
            get {
                return ResourceManager.GetString("CircleFitCommand", resourceCulture);
            }
        }
        
        internal static string CircleFitCommand_CorrectedY {
            get {
                return ResourceManager.GetString("CircleFitCommand_CorrectedY", resourceCulture);
            }
        }
        
        internal static string CircleFitCommand_FittedY {
            get {
                return ResourceManager.GetString("CircleFitCommand_FittedY", resourceCulture);
            }
        }
        
        internal static string CircleFitCommand_PointSelectionStyle {
            get {
                return ResourceManager.GetString("CircleFitCommand_PointSelectionStyle", resourceCulture);
            }
        }
        
        internal static string CircleFitCommand_ResultX {
            get {
                return ResourceManager.GetString("CircleFitCommand_ResultX", resourceCulture);
            }
        }
        
        internal static string CircleFitCommand_X {
            get {
                return ResourceManager.GetString("CircleFitCommand_X", resourceCulture);
            }
        }
        
        internal static string CircleFitCommand_Y {
            get {
                return ResourceManager.GetString("CircleFitCommand_Y", resourceCulture);
            }
        }
        
        internal static string ClearPlotCommand {
            get {
                return ResourceManager.GetString("ClearPlotCommand", resourceCulture);
            }
        }
        
        internal static string ClearPlotCommand_Plot {
            get {
                return ResourceManager.GetString("ClearPlotCommand_Plot", resourceCulture);
            }
        }
        
        internal static string CM_Correctedtime {
            get {
                return ResourceManager.GetString("CM_Correctedtime", resourceCulture);
            }
        }
        
        internal static string CM_Levelcount {
            get {
                return ResourceManager.GetString("CM_Levelcount", resourceCulture);
            }
        }
        
        internal static string Conditioning_Potential {
            get {
                return ResourceManager.GetString("Conditioning_Potential", resourceCulture);
            }
        }
        
        internal static string Conditioning_Time {
            get {
                return ResourceManager.GetString("Conditioning_Time", resourceCulture);
            }
        }
        
        internal static string ConvolutionCommand {
            get {
                return ResourceManager.GetString("ConvolutionCommand", resourceCulture);
            }
        }
        
        internal static string ConvolutionCommand_ConvolutionType {
            get {
                return ResourceManager.GetString("ConvolutionCommand_ConvolutionType", resourceCulture);
            }
        }
        
        internal static string ConvolutionCommand_Current {
            get {
                return ResourceManager.GetString("ConvolutionCommand_Current", resourceCulture);
            }
        }
        
        internal static string ConvolutionCommand_Diffusion {
            get {
                return ResourceManager.GetString("ConvolutionCommand_Diffusion", resourceCulture);
            }
        }
        
        internal static string ConvolutionCommand_Order {
            get {
                return ResourceManager.GetString("ConvolutionCommand_Order", resourceCulture);
            }
        }
        
        internal static string ConvolutionCommand_Radius {
            get {
                return ResourceManager.GetString("ConvolutionCommand_Radius", resourceCulture);
            }
        }
        
        internal static string ConvolutionCommand_RateConstant {
            get {
                return ResourceManager.GetString("ConvolutionCommand_RateConstant", resourceCulture);
            }
        }
        
        internal static string ConvolutionCommand_Time {
            get {
                return ResourceManager.GetString("ConvolutionCommand_Time", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_CorrosionRate {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_CorrosionRate", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_Density {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_Density", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_EBegin {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_EBegin", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_ECorrosionCalc {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_ECorrosionCalc", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_ECorrosionObs {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_ECorrosionObs", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_EEnd {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_EEnd", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_EquivalentWeight {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_EquivalentWeight", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_I_Corrosion {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_I_Corrosion", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_iCorrosion {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_iCorrosion", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_InputX {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_InputX", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_InputY {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_InputY", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_NumberOfIterations {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_NumberOfIterations", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_PointAnodic1 {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_PointAnodic1", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_PointAnodic2 {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_PointAnodic2", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_PointCathodic1 {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_PointCathodic1", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_PointCathodic2 {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_PointCathodic2", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_PolarizationResistance {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_PolarizationResistance", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_SlopeAnodic {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_SlopeAnodic", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_SlopeCathodic {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_SlopeCathodic", resourceCulture);
            }
        }
        
        internal static string CorrosionRateFitCommand_SurfaceArea {
            get {
                return ResourceManager.GetString("CorrosionRateFitCommand_SurfaceArea", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_CorrosionRate {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_CorrosionRate", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_Density {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_Density", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_EBegin {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_EBegin", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_ECorrosionCalc {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_ECorrosionCalc", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_ECorrosionObs {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_ECorrosionObs", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_EEnd {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_EEnd", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_EquivalentWeight {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_EquivalentWeight", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_I_Corrosion {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_I_Corrosion", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_iCorrosion {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_iCorrosion", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_InputX {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_InputX", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_InputY {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_InputY", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_PointAnodic1 {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_PointAnodic1", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_PointAnodic2 {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_PointAnodic2", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_PointCathodic1 {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_PointCathodic1", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_PointCathodic2 {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_PointCathodic2", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_PolarizationResistance {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_PolarizationResistance", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_SlopeAnodic {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_SlopeAnodic", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_SlopeCathodic {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_SlopeCathodic", resourceCulture);
            }
        }
        
        internal static string CorrosionRateTafelSlopeCommand_SurfaceArea {
            get {
                return ResourceManager.GetString("CorrosionRateTafelSlopeCommand_SurfaceArea", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164 {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_InitialDirection {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_InitialDirection", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_IntervalTime_µs {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_IntervalTime_µs", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_LowerVertex {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_LowerVertex", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_NumberOfStopCrossings {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_NumberOfStopCrossings", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_Sampler {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_Sampler", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_ScanRate {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_ScanRate", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_SetpointApplied {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_SetpointApplied", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_StartValue {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_StartValue", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_StepValue {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_StepValue", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_StopOnStartValueOrVertex {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_StopOnStartValueOrVertex", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdc164_UpperVertex {
            get {
                return ResourceManager.GetString("CVLinearScanAdc164_UpperVertex", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_Channel1 {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_Channel1", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_Channel2 {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_Channel2", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_HighSpeedAdcSettings {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_HighSpeedAdcSettings", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_InitialDirection {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_InitialDirection", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_IntervalTime_µs {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_IntervalTime_µs", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_LowerVertex {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_LowerVertex", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_NumberOfStopCrossings {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_NumberOfStopCrossings", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_ScanRate {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_ScanRate", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_StartValue {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_StartValue", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_StepValue {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_StepValue", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_StopOnStartValueOrVertex {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_StopOnStartValueOrVertex", resourceCulture);
            }
        }
        
        internal static string CVLinearScanAdcHs_UpperVertex {
            get {
                return ResourceManager.GetString("CVLinearScanAdcHs_UpperVertex", resourceCulture);
            }
        }
        
        internal static string DecimalSeparator {
            get {
                return ResourceManager.GetString("DecimalSeparator", resourceCulture);
            }
        }
        
        internal static string Deposition_Potential {
            get {
                return ResourceManager.GetString("Deposition_Potential", resourceCulture);
            }
        }
        
        internal static string Deposition_Time {
            get {
                return ResourceManager.GetString("Deposition_Time", resourceCulture);
            }
        }
        
        internal static string DetermineIntegratorDrift {
            get {
                return ResourceManager.GetString("DetermineIntegratorDrift", resourceCulture);
            }
        }
        
        internal static string DifferentialNormalPulse {
            get {
                return ResourceManager.GetString("DifferentialNormalPulse", resourceCulture);
            }
        }
        
        internal static string DifferentialNormalPulse_Calcdnpvpulse1SetpointApplied {
            get {
                return ResourceManager.GetString("DifferentialNormalPulse_Calcdnpvpulse1SetpointApplied", resourceCulture);
            }
        }
        
        internal static string DifferentialNormalPulse_Pulse1Time {
            get {
                return ResourceManager.GetString("DifferentialNormalPulse_Pulse1Time", resourceCulture);
            }
        }
        
        internal static string DifferentialNormalPulse_Pulse2Time {
            get {
                return ResourceManager.GetString("DifferentialNormalPulse_Pulse2Time", resourceCulture);
            }
        }
        
        internal static string DifferentialNormalPulse_Pulse2Value {
            get {
                return ResourceManager.GetString("DifferentialNormalPulse_Pulse2Value", resourceCulture);
            }
        }
        
        internal static string DifferentialPulse {
            get {
                return ResourceManager.GetString("DifferentialPulse", resourceCulture);
            }
        }
        
        internal static string DifferentialPulse_dpvpulse0SetpointApplied {
            get {
                return ResourceManager.GetString("DifferentialPulse_dpvpulse0SetpointApplied", resourceCulture);
            }
        }
        
        internal static string DifferentialPulse_PulseTime {
            get {
                return ResourceManager.GetString("DifferentialPulse_PulseTime", resourceCulture);
            }
        }
        
        internal static string DifferentialPulse_PulseValue {
            get {
                return ResourceManager.GetString("DifferentialPulse_PulseValue", resourceCulture);
            }
        }
        
        internal static string DigitalIO_get {
            get {
                return ResourceManager.GetString("DigitalIO_get", resourceCulture);
            }
        }
        
        internal static string DigitalIO_get_DeviceName {
            get {
                return ResourceManager.GetString("DigitalIO_get_DeviceName", resourceCulture);
            }
        }
        
        internal static string DigitalIO_get_Response {
            get {
                return ResourceManager.GetString("DigitalIO_get_Response", resourceCulture);
            }
        }
        
        internal static string DigitalIO_set {
            get {
                return ResourceManager.GetString("DigitalIO_set", resourceCulture);
            }
        }
        
        internal static string DigitalIO_set_DeviceName {
            get {
                return ResourceManager.GetString("DigitalIO_set_DeviceName", resourceCulture);
            }
        }
        
        internal static string DigitalIO_set_Input {
            get {
                return ResourceManager.GetString("DigitalIO_set_Input", resourceCulture);
            }
        }
        
        internal static string Dosino_DeviceName {
            get {
                return ResourceManager.GetString("Dosino_DeviceName", resourceCulture);
            }
        }
        
        internal static string Dosino_Response {
            get {
                return ResourceManager.GetString("Dosino_Response", resourceCulture);
            }
        }
        
        internal static string Dosino_Special {
            get {
                return ResourceManager.GetString("Dosino_Special", resourceCulture);
            }
        }
        
        internal static string DosinoClose {
            get {
                return ResourceManager.GetString("DosinoClose", resourceCulture);
            }
        }
        
        internal static string DosinoDose {
            get {
                return ResourceManager.GetString("DosinoDose", resourceCulture);
            }
        }
        
        internal static string DosinoDose_Input {
            get {
                return ResourceManager.GetString("DosinoDose_Input", resourceCulture);
            }
        }
        
        internal static string DosinoDose_Input_1 {
            get {
                return ResourceManager.GetString("DosinoDose_Input_1", resourceCulture);
            }
        }
        
        internal static string DosinoEmpty {
            get {
                return ResourceManager.GetString("DosinoEmpty", resourceCulture);
            }
        }
        
        internal static string DosinoExchange {
            get {
                return ResourceManager.GetString("DosinoExchange", resourceCulture);
            }
        }
        
        internal static string DosinoFill {
            get {
                return ResourceManager.GetString("DosinoFill", resourceCulture);
            }
        }
        
        internal static string DosinoInitialize {
            get {
                return ResourceManager.GetString("DosinoInitialize", resourceCulture);
            }
        }
        
        internal static string DosinoInitialize_DeviceType {
            get {
                return ResourceManager.GetString("DosinoInitialize_DeviceType", resourceCulture);
            }
        }
        
        internal static string DosinoInitialize_Settings {
            get {
                return ResourceManager.GetString("DosinoInitialize_Settings", resourceCulture);
            }
        }
        
        internal static string DosinoPrepare {
            get {
                return ResourceManager.GetString("DosinoPrepare", resourceCulture);
            }
        }
        
        internal static string DosinoPrepare_Input {
            get {
                return ResourceManager.GetString("DosinoPrepare_Input", resourceCulture);
            }
        }
        
        internal static string DosinoToEnd {
            get {
                return ResourceManager.GetString("DosinoToEnd", resourceCulture);
            }
        }
        
        internal static string DosinoToEnd_Input {
            get {
                return ResourceManager.GetString("DosinoToEnd_Input", resourceCulture);
            }
        }
        
        internal static string Dotnet_AssemblyFile {
            get {
                return ResourceManager.GetString("Dotnet_AssemblyFile", resourceCulture);
            }
        }
        
        internal static string Dotnet_ClassName {
            get {
                return ResourceManager.GetString("Dotnet_ClassName", resourceCulture);
            }
        }
        
        internal static string Dotnet_FieldName {
            get {
                return ResourceManager.GetString("Dotnet_FieldName", resourceCulture);
            }
        }
        
        internal static string Dotnet_Instance {
            get {
                return ResourceManager.GetString("Dotnet_Instance", resourceCulture);
            }
        }
        
        internal static string Dotnet_MethodName {
            get {
                return ResourceManager.GetString("Dotnet_MethodName", resourceCulture);
            }
        }
        
        internal static string DotnetCast {
            get {
                return ResourceManager.GetString("DotnetCast", resourceCulture);
            }
        }
        
        internal static string DotnetCast_ReturnValue {
            get {
                return ResourceManager.GetString("DotnetCast_ReturnValue", resourceCulture);
            }
        }
        
        internal static string DotnetClass {
            get {
                return ResourceManager.GetString("DotnetClass", resourceCulture);
            }
        }
        
        internal static string DotnetCreator {
            get {
                return ResourceManager.GetString("DotnetCreator", resourceCulture);
            }
        }
        
        internal static string DotnetField {
            get {
                return ResourceManager.GetString("DotnetField", resourceCulture);
            }
        }
        
        internal static string DotnetField_Direction {
            get {
                return ResourceManager.GetString("DotnetField_Direction", resourceCulture);
            }
        }
        
        internal static string DotnetField_ReturnValue {
            get {
                return ResourceManager.GetString("DotnetField_ReturnValue", resourceCulture);
            }
        }
        
        internal static string DotnetFieldStatic {
            get {
                return ResourceManager.GetString("DotnetFieldStatic", resourceCulture);
            }
        }
        
        internal static string DotnetFieldStatic_Direction {
            get {
                return ResourceManager.GetString("DotnetFieldStatic_Direction", resourceCulture);
            }
        }
        
        internal static string DotnetFieldStatic_ReturnValue {
            get {
                return ResourceManager.GetString("DotnetFieldStatic_ReturnValue", resourceCulture);
            }
        }
        
        internal static string DotnetInvoker {
            get {
                return ResourceManager.GetString("DotnetInvoker", resourceCulture);
            }
        }
        
        internal static string EfmMeasurement_CausalityFactor2 {
            get {
                return ResourceManager.GetString("EfmMeasurement_CausalityFactor2", resourceCulture);
            }
        }
        
        internal static string EfmMeasurement_CausalityFactor3 {
            get {
                return ResourceManager.GetString("EfmMeasurement_CausalityFactor3", resourceCulture);
            }
        }
        
        internal static string EfmMeasurement_CorrosionRate {
            get {
                return ResourceManager.GetString("EfmMeasurement_CorrosionRate", resourceCulture);
            }
        }
        
        internal static string EfmMeasurement_CurrentDensity {
            get {
                return ResourceManager.GetString("EfmMeasurement_CurrentDensity", resourceCulture);
            }
        }
        
        internal static string EfmMeasurement_iCorrosion {
            get {
                return ResourceManager.GetString("EfmMeasurement_iCorrosion", resourceCulture);
            }
        }
        
        internal static string EfmMeasurement_jCorrosion {
            get {
                return ResourceManager.GetString("EfmMeasurement_jCorrosion", resourceCulture);
            }
        }
        
        internal static string EfmMeasurement_PolarizationResistance {
            get {
                return ResourceManager.GetString("EfmMeasurement_PolarizationResistance", resourceCulture);
            }
        }
        
        internal static string EfmMeasurement_SlopeAnodic {
            get {
                return ResourceManager.GetString("EfmMeasurement_SlopeAnodic", resourceCulture);
            }
        }
        
        internal static string EfmMeasurement_SlopeCathodic {
            get {
                return ResourceManager.GetString("EfmMeasurement_SlopeCathodic", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand_CorrectedY {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand_CorrectedY", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand_CPE {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand_CPE", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand_FittedY {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand_FittedY", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand_n {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand_n", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand_PointSelectionStyle {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand_PointSelectionStyle", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand_ResultX {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand_ResultX", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand_Rp {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand_Rp", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand_Rs {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand_Rs", resourceCulture);
            }
        }
        
        internal static string ElectrochemicalCircleFitCommand_SelectedPoints {
            get {
                return ResourceManager.GetString("ElectrochemicalCircleFitCommand_SelectedPoints", resourceCulture);
            }
        }
        
        internal static string Equilibration_Time {
            get {
                return ResourceManager.GetString("Equilibration_Time", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStart {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStart", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStart_IntegrationTime {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStart_IntegrationTime", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStart_NrAverages {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStart_NrAverages", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStart_SerialNumber {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStart_SerialNumber", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStart_StartWaveLength {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStart_StartWaveLength", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStart_StopWaveLength {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStart_StopWaveLength", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStop {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStop", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStop_Lambda {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStop_Lambda", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStop_Reference_In {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStop_Reference_In", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStop_Reference_Out {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStop_Reference_Out", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStop_Scan {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStop_Scan", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStop_SerialNumber {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStop_SerialNumber", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStop_Step {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStop_Step", resourceCulture);
            }
        }
        
        internal static string ExecCommandWelderenStop_Values {
            get {
                return ResourceManager.GetString("ExecCommandWelderenStop_Values", resourceCulture);
            }
        }
        
        internal static string ExecCommandForeach {
            get {
                return ResourceManager.GetString("ExecCommandForeach", resourceCulture);
            }
        }
        
        internal static string ExecCommandForeach_NrOfRepeats {
            get {
                return ResourceManager.GetString("ExecCommandForeach_NrOfRepeats", resourceCulture);
            }
        }
        
        internal static string ExecCommandForeach_ParameterToSet {
            get {
                return ResourceManager.GetString("ExecCommandForeach_ParameterToSet", resourceCulture);
            }
        }
        
        internal static string ExecCommandForeach_Values {
            get {
                return ResourceManager.GetString("ExecCommandForeach_Values", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameter {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameter", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameter_IncrementValue {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameter_IncrementValue", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameter_Parameter1ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameter_Parameter1ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameter_Parameter2ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameter_Parameter2ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameter_Parameter3ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameter_Parameter3ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameter_Parameter4ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameter_Parameter4ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameter_Parameter5ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameter_Parameter5ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameterWithSignal {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameterWithSignal", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameterWithSignal_Factor {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameterWithSignal_Factor", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameterWithSignal_Parameter1ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameterWithSignal_Parameter1ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameterWithSignal_Parameter2ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameterWithSignal_Parameter2ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameterWithSignal_Parameter3ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameterWithSignal_Parameter3ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameterWithSignal_Parameter4ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameterWithSignal_Parameter4ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameterWithSignal_Parameter5ToIncrement {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameterWithSignal_Parameter5ToIncrement", resourceCulture);
            }
        }
        
        internal static string ExecCommandIncrementParameterWithSignal_Signal {
            get {
                return ResourceManager.GetString("ExecCommandIncrementParameterWithSignal_Signal", resourceCulture);
            }
        }
        
        internal static string ExecCommandInputBox {
            get {
                return ResourceManager.GetString("ExecCommandInputBox", resourceCulture);
            }
        }
        
        internal static string ExecCommandInputBox_Message {
            get {
                return ResourceManager.GetString("ExecCommandInputBox_Message", resourceCulture);
            }
        }
        
        internal static string ExecCommandInputBox_TimeLimit {
            get {
                return ResourceManager.GetString("ExecCommandInputBox_TimeLimit", resourceCulture);
            }
        }
        
        internal static string ExecCommandInputBox_Title {
            get {
                return ResourceManager.GetString("ExecCommandInputBox_Title", resourceCulture);
            }
        }
        
        internal static string ExecCommandInputBox_UseTimeLimit {
            get {
                return ResourceManager.GetString("ExecCommandInputBox_UseTimeLimit", resourceCulture);
            }
        }
        
        internal static string ExecCommandInputBox_Value {
            get {
                return ResourceManager.GetString("ExecCommandInputBox_Value", resourceCulture);
            }
        }
        
        internal static string ExecCommandMessageBox {
            get {
                return ResourceManager.GetString("ExecCommandMessageBox", resourceCulture);
            }
        }
        
        internal static string ExecCommandMessageBox_Message {
            get {
                return ResourceManager.GetString("ExecCommandMessageBox_Message", resourceCulture);
            }
        }
        
        internal static string ExecCommandMessageBox_TimeLimit {
            get {
                return ResourceManager.GetString("ExecCommandMessageBox_TimeLimit", resourceCulture);
            }
        }
        
        internal static string ExecCommandMessageBox_Title {
            get {
                return ResourceManager.GetString("ExecCommandMessageBox_Title", resourceCulture);
            }
        }
        
        internal static string ExecCommandMessageBox_UseTimeLimit {
            get {
                return ResourceManager.GetString("ExecCommandMessageBox_UseTimeLimit", resourceCulture);
            }
        }
        
        internal static string ExecCommandMultiParamForeach {
            get {
                return ResourceManager.GetString("ExecCommandMultiParamForeach", resourceCulture);
            }
        }
        
        internal static string ExecCommandMultiParamForeach_NrOfRepeats {
            get {
                return ResourceManager.GetString("ExecCommandMultiParamForeach_NrOfRepeats", resourceCulture);
            }
        }
        
        internal static string ExecCommandMultiParamForeach_Table {
            get {
                return ResourceManager.GetString("ExecCommandMultiParamForeach_Table", resourceCulture);
            }
        }
        
        internal static string ExecCommandPlaySound {
            get {
                return ResourceManager.GetString("ExecCommandPlaySound", resourceCulture);
            }
        }
        
        internal static string ExecCommandPlaySound_Filename {
            get {
                return ResourceManager.GetString("ExecCommandPlaySound_Filename", resourceCulture);
            }
        }
        
        internal static string ExecCommandPlaySound_Sound {
            get {
                return ResourceManager.GetString("ExecCommandPlaySound_Sound", resourceCulture);
            }
        }
        
        internal static string ExecCommandRepeatCount {
            get {
                return ResourceManager.GetString("ExecCommandRepeatCount", resourceCulture);
            }
        }
        
        internal static string ExecCommandRepeatCount_NrOfRepeats {
            get {
                return ResourceManager.GetString("ExecCommandRepeatCount_NrOfRepeats", resourceCulture);
            }
        }
        
        internal static string ExecCommandSaveProcedure {
            get {
                return ResourceManager.GetString("ExecCommandSaveProcedure", resourceCulture);
            }
        }
        
        internal static string ExecCommandSaveProcedureAs {
            get {
                return ResourceManager.GetString("ExecCommandSaveProcedureAs", resourceCulture);
            }
        }
        
        internal static string ExecCommandSaveProcedureAs_FileName {
            get {
                return ResourceManager.GetString("ExecCommandSaveProcedureAs_FileName", resourceCulture);
            }
        }
        
        internal static string ExecCommandSequence {
            get {
                return ResourceManager.GetString("ExecCommandSequence", resourceCulture);
            }
        }
        
        internal static string ExecCommandSpectroSingleShot {
            get {
                return ResourceManager.GetString("ExecCommandSpectroSingleShot", resourceCulture);
            }
        }
        
        internal static string ExecCommandTimedRepeat {
            get {
                return ResourceManager.GetString("ExecCommandTimedRepeat", resourceCulture);
            }
        }
        
        internal static string ExecCommandTimedRepeat_Duration {
            get {
                return ResourceManager.GetString("ExecCommandTimedRepeat_Duration", resourceCulture);
            }
        }
        
        internal static string ExecCommandTimedRepeat_IntervalTime {
            get {
                return ResourceManager.GetString("ExecCommandTimedRepeat_IntervalTime", resourceCulture);
            }
        }
        
        internal static string ExecCommandTimedRepeat_NrOfRepeats {
            get {
                return ResourceManager.GetString("ExecCommandTimedRepeat_NrOfRepeats", resourceCulture);
            }
        }
        
        internal static string ExecCommandTimedRepeat_Time {
            get {
                return ResourceManager.GetString("ExecCommandTimedRepeat_Time", resourceCulture);
            }
        }
        
        internal static string ExponentialFitCommand {
            get {
                return ResourceManager.GetString("ExponentialFitCommand", resourceCulture);
            }
        }
        
        internal static string ExponentialFitCommand_CorrectedY {
            get {
                return ResourceManager.GetString("ExponentialFitCommand_CorrectedY", resourceCulture);
            }
        }
        
        internal static string ExponentialFitCommand_FittedY {
            get {
                return ResourceManager.GetString("ExponentialFitCommand_FittedY", resourceCulture);
            }
        }
        
        internal static string ExponentialFitCommand_PointSelectionStyle {
            get {
                return ResourceManager.GetString("ExponentialFitCommand_PointSelectionStyle", resourceCulture);
            }
        }
        
        internal static string ExponentialFitCommand_ResultX {
            get {
                return ResourceManager.GetString("ExponentialFitCommand_ResultX", resourceCulture);
            }
        }
        
        internal static string ExponentialFitCommand_X {
            get {
                return ResourceManager.GetString("ExponentialFitCommand_X", resourceCulture);
            }
        }
        
        internal static string ExponentialFitCommand_Y {
            get {
                return ResourceManager.GetString("ExponentialFitCommand_Y", resourceCulture);
            }
        }
        
        internal static string ExportToExcelCommand {
            get {
                return ResourceManager.GetString("ExportToExcelCommand", resourceCulture);
            }
        }
        
        internal static string ExportToExcelCommand_Filename {
            get {
                return ResourceManager.GetString("ExportToExcelCommand_Filename", resourceCulture);
            }
        }
        
        internal static string ExportToRelaxIS_H_Imaginary {
            get {
                return ResourceManager.GetString("ExportToRelaxIS_H_Imaginary", resourceCulture);
            }
        }
        
        internal static string ExportToRelaxIS_H_Real {
            get {
                return ResourceManager.GetString("ExportToRelaxIS_H_Real", resourceCulture);
            }
        }
        
        internal static string ExportToZViewCommand {
            get {
                return ResourceManager.GetString("ExportToZViewCommand", resourceCulture);
            }
        }
        
        internal static string ExportToZViewCommand_Filename {
            get {
                return ResourceManager.GetString("ExportToZViewCommand_Filename", resourceCulture);
            }
        }
        
        internal static string ExportToZViewCommand_Frequency {
            get {
                return ResourceManager.GetString("ExportToZViewCommand_Frequency", resourceCulture);
            }
        }
        
        internal static string ExportToZViewCommand_H_Imaginary {
            get {
                return ResourceManager.GetString("ExportToZViewCommand_H_Imaginary", resourceCulture);
            }
        }
        
        internal static string ExportToZViewCommand_H_Real {
            get {
                return ResourceManager.GetString("ExportToZViewCommand_H_Real", resourceCulture);
            }
        }
        
        internal static string ExtendedSequence {
            get {
                return ResourceManager.GetString("ExtendedSequence", resourceCulture);
            }
        }
        
        internal static string ExtendedSequence_AutomaticCurrentRanging {
            get {
                return ResourceManager.GetString("ExtendedSequence_AutomaticCurrentRanging", resourceCulture);
            }
        }
        
        internal static string ExtendedSequence_Cutoffs {
            get {
                return ResourceManager.GetString("ExtendedSequence_Cutoffs", resourceCulture);
            }
        }
        
        internal static string ExtendedSequence_EndStatusRenteria {
            get {
                return ResourceManager.GetString("ExtendedSequence_EndStatusRenteria", resourceCulture);
            }
        }
        
        internal static string ExtendedSequence_Instrument {
            get {
                return ResourceManager.GetString("ExtendedSequence_Instrument", resourceCulture);
            }
        }
        
        internal static string ExtendedSequence_InstrumentDescription {
            get {
                return ResourceManager.GetString("ExtendedSequence_InstrumentDescription", resourceCulture);
            }
        }
        
        internal static string ExtendedSequence_Options {
            get {
                return ResourceManager.GetString("ExtendedSequence_Options", resourceCulture);
            }
        }
        
        internal static string ExtendedSequence_Remarks {
            get {
                return ResourceManager.GetString("ExtendedSequence_Remarks", resourceCulture);
            }
        }
        
        internal static string ExtendedSequence_Sampler {
            get {
                return ResourceManager.GetString("ExtendedSequence_Sampler", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommand_0 {
            get {
                return ResourceManager.GetString("ExternalDeviceCommand_0", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommand_1 {
            get {
                return ResourceManager.GetString("ExternalDeviceCommand_1", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommand_2 {
            get {
                return ResourceManager.GetString("ExternalDeviceCommand_2", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommand_3 {
            get {
                return ResourceManager.GetString("ExternalDeviceCommand_3", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommand_4 {
            get {
                return ResourceManager.GetString("ExternalDeviceCommand_4", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommand_Command {
            get {
                return ResourceManager.GetString("ExternalDeviceCommand_Command", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommand_DeviceName {
            get {
                return ResourceManager.GetString("ExternalDeviceCommand_DeviceName", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandClose {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandClose", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandClose_DeviceName {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandClose_DeviceName", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandInitialize {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandInitialize", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandInitialize_DeviceName {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandInitialize_DeviceName", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandInitialize_DeviceType {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandInitialize_DeviceType", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandInitialize_Settings {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandInitialize_Settings", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandReceive {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandReceive", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandReceive_Command {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandReceive_Command", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandReceive_DeviceName {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandReceive_DeviceName", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandSend {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandSend", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandSpecial {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandSpecial", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandSpecial_DeviceName {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandSpecial_DeviceName", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandSpecial_Input {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandSpecial_Input", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandSpecial_Response {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandSpecial_Response", resourceCulture);
            }
        }
        
        internal static string ExternalDeviceCommandSpecial_Special {
            get {
                return ResourceManager.GetString("ExternalDeviceCommandSpecial_Special", resourceCulture);
            }
        }
        
        internal static string FHACVoltammetry {
            get {
                return ResourceManager.GetString("FHACVoltammetry", resourceCulture);
            }
        }
        
        internal static string FHCCPotentiometricStrippingAnalysis {
            get {
                return ResourceManager.GetString("FHCCPotentiometricStrippingAnalysis", resourceCulture);
            }
        }
        
        internal static string FHCCPotentiometricStrippingAnalysis_ConstantCurrent {
            get {
                return ResourceManager.GetString("FHCCPotentiometricStrippingAnalysis_ConstantCurrent", resourceCulture);
            }
        }
        
        internal static string FHCCPotentiometricStrippingAnalysis_FilterTime {
            get {
                return ResourceManager.GetString("FHCCPotentiometricStrippingAnalysis_FilterTime", resourceCulture);
            }
        }
        
        internal static string FHCCPotentiometricStrippingAnalysis_PotentialStopCriterion {
            get {
                return ResourceManager.GetString("FHCCPotentiometricStrippingAnalysis_PotentialStopCriterion", resourceCulture);
            }
        }
        
        internal static string FHCCPotentiometricStrippingAnalysis_TimeStopCriterion {
            get {
                return ResourceManager.GetString("FHCCPotentiometricStrippingAnalysis_TimeStopCriterion", resourceCulture);
            }
        }
        
        internal static string FHCCPotentiometricStrippingAnalysis_UseLowpassFilter {
            get {
                return ResourceManager.GetString("FHCCPotentiometricStrippingAnalysis_UseLowpassFilter", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2 {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_IntervalTime {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_IntervalTime", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_LowerVertex {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_LowerVertex", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_NrofStopCrossings {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_NrofStopCrossings", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_Sampler {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_Sampler", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_Scanrate {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_Scanrate", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_Setpoint_applied {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_Setpoint_applied", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_StartValue {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_StartValue", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_Step {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_Step", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_StopValue {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_StopValue", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2_UpperVertex {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2_UpperVertex", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_IntervalTime {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_IntervalTime", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_LowerVertex {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_LowerVertex", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_NrofStopCrossings {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_NrofStopCrossings", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_Sampler {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_Sampler", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_Scanrate {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_Scanrate", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_Setpoint_applied {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_Setpoint_applied", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_StartValue {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_StartValue", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_Step {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_Step", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_StopValue {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_StopValue", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetry2Galvanostatic_UpperVertex {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetry2Galvanostatic_UpperVertex", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_IntervalTime {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_IntervalTime", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_LowerVertex {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_LowerVertex", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_NrOfStopCrossings {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_NrOfStopCrossings", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_Sampler {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_Sampler", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_Scanrate {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_Scanrate", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_SetpointApplied {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_SetpointApplied", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_StartValue {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_StartValue", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_Step {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_Step", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_StopValue {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_StopValue", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantPower_UpperVertex {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantPower_UpperVertex", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_IntervalTime {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_IntervalTime", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_LowerVertex {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_LowerVertex", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_NrOfStopCrossings {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_NrOfStopCrossings", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_Sampler {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_Sampler", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_Scanrate {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_Scanrate", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_SetpointApplied {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_SetpointApplied", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_StartValue {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_StartValue", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_Step {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_Step", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_StopValue {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_StopValue", resourceCulture);
            }
        }
        
        internal static string FHCyclicVoltammetryConstantResistance_UpperVertex {
            get {
                return ResourceManager.GetString("FHCyclicVoltammetryConstantResistance_UpperVertex", resourceCulture);
            }
        }
        
        internal static string FHEcdOffset {
            get {
                return ResourceManager.GetString("FHEcdOffset", resourceCulture);
            }
        }
        
        internal static string FHEcdOffset_OffsetCurrent {
            get {
                return ResourceManager.GetString("FHEcdOffset_OffsetCurrent", resourceCulture);
            }
        }
        
        internal static string FHEqcmOffset {
            get {
                return ResourceManager.GetString("FHEqcmOffset", resourceCulture);
            }
        }
        
        internal static string FHGetSetValues {
            get {
                return ResourceManager.GetString("FHGetSetValues", resourceCulture);
            }
        }
        
        internal static string FHGetSetValues_GetSetValues {
            get {
                return ResourceManager.GetString("FHGetSetValues_GetSetValues", resourceCulture);
            }
        }
        
        internal static string FHGetSetValuesExternal {
            get {
                return ResourceManager.GetString("FHGetSetValuesExternal", resourceCulture);
            }
        }
        
        internal static string FHHardSyncSystat {
            get {
                return ResourceManager.GetString("FHHardSyncSystat", resourceCulture);
            }
        }
        
        internal static string FHHardSyncSystat_Abortable {
            get {
                return ResourceManager.GetString("FHHardSyncSystat_Abortable", resourceCulture);
            }
        }
        
        internal static string FHHardSyncSystat_AbortAfterTimeOut {
            get {
                return ResourceManager.GetString("FHHardSyncSystat_AbortAfterTimeOut", resourceCulture);
            }
        }
        
        internal static string FHHardSyncSystat_TimeLimit {
            get {
                return ResourceManager.GetString("FHHardSyncSystat_TimeLimit", resourceCulture);
            }
        }
        
        internal static string FHLevel {
            get {
                return ResourceManager.GetString("FHLevel", resourceCulture);
            }
        }
        
        internal static string FHLevel_Duration {
            get {
                return ResourceManager.GetString("FHLevel_Duration", resourceCulture);
            }
        }
        
        internal static string FHLevel_FastIntervalTime {
            get {
                return ResourceManager.GetString("FHLevel_FastIntervalTime", resourceCulture);
            }
        }
        
        internal static string FHLevel_Sampler {
            get {
                return ResourceManager.GetString("FHLevel_Sampler", resourceCulture);
            }
        }
        
        internal static string FHLevel_SampleTime {
            get {
                return ResourceManager.GetString("FHLevel_SampleTime", resourceCulture);
            }
        }
        
        internal static string FHLevel_TotalNrOfDataPointsToMeasure {
            get {
                return ResourceManager.GetString("FHLevel_TotalNrOfDataPointsToMeasure", resourceCulture);
            }
        }
        
        internal static string FHLevel_UseFastOptions {
            get {
                return ResourceManager.GetString("FHLevel_UseFastOptions", resourceCulture);
            }
        }
        
        internal static string FHLevelConstantPower {
            get {
                return ResourceManager.GetString("FHLevelConstantPower", resourceCulture);
            }
        }
        
        internal static string FHLevelConstantResistance {
            get {
                return ResourceManager.GetString("FHLevelConstantResistance", resourceCulture);
            }
        }
        
        internal static string FHLevelGalvanostatic {
            get {
                return ResourceManager.GetString("FHLevelGalvanostatic", resourceCulture);
            }
        }
        
        internal static string FHLevelOcp {
            get {
                return ResourceManager.GetString("FHLevelOcp", resourceCulture);
            }
        }
        
        internal static string FHLevelOcp_OcpValue {
            get {
                return ResourceManager.GetString("FHLevelOcp_OcpValue", resourceCulture);
            }
        }
        
        internal static string FHLinearSweep {
            get {
                return ResourceManager.GetString("FHLinearSweep", resourceCulture);
            }
        }
        
        internal static string FHLinearSweep_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("FHLinearSweep_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string FHLinearSweep_IntervalTime {
            get {
                return ResourceManager.GetString("FHLinearSweep_IntervalTime", resourceCulture);
            }
        }
        
        internal static string FHLinearSweep_Sampler {
            get {
                return ResourceManager.GetString("FHLinearSweep_Sampler", resourceCulture);
            }
        }
        
        internal static string FHLinearSweep_Scanrate {
            get {
                return ResourceManager.GetString("FHLinearSweep_Scanrate", resourceCulture);
            }
        }
        
        internal static string FHLinearSweep_Setpoint_applied {
            get {
                return ResourceManager.GetString("FHLinearSweep_Setpoint_applied", resourceCulture);
            }
        }
        
        internal static string FHLinearSweep_StartValue {
            get {
                return ResourceManager.GetString("FHLinearSweep_StartValue", resourceCulture);
            }
        }
        
        internal static string FHLinearSweep_Step {
            get {
                return ResourceManager.GetString("FHLinearSweep_Step", resourceCulture);
            }
        }
        
        internal static string FHLinearSweep_StopValue {
            get {
                return ResourceManager.GetString("FHLinearSweep_StopValue", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantPower {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantPower", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantPower_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantPower_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantPower_IntervalTime {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantPower_IntervalTime", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantPower_Sampler {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantPower_Sampler", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantPower_Scanrate {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantPower_Scanrate", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantPower_SetpointApplied {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantPower_SetpointApplied", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantPower_StartValue {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantPower_StartValue", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantPower_Step {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantPower_Step", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantPower_StopValue {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantPower_StopValue", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantResistance {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantResistance", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantResistance_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantResistance_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantResistance_IntervalTime {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantResistance_IntervalTime", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantResistance_Sampler {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantResistance_Sampler", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantResistance_Scanrate {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantResistance_Scanrate", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantResistance_SetpointApplied {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantResistance_SetpointApplied", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantResistance_StartValue {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantResistance_StartValue", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantResistance_Step {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantResistance_Step", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepConstantResistance_StopValue {
            get {
                return ResourceManager.GetString("FHLinearSweepConstantResistance_StopValue", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepGalvanostatic {
            get {
                return ResourceManager.GetString("FHLinearSweepGalvanostatic", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepGalvanostatic_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("FHLinearSweepGalvanostatic_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepGalvanostatic_IntervalTime {
            get {
                return ResourceManager.GetString("FHLinearSweepGalvanostatic_IntervalTime", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepGalvanostatic_Sampler {
            get {
                return ResourceManager.GetString("FHLinearSweepGalvanostatic_Sampler", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepGalvanostatic_Scanrate {
            get {
                return ResourceManager.GetString("FHLinearSweepGalvanostatic_Scanrate", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepGalvanostatic_Setpoint_applied {
            get {
                return ResourceManager.GetString("FHLinearSweepGalvanostatic_Setpoint_applied", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepGalvanostatic_StartValue {
            get {
                return ResourceManager.GetString("FHLinearSweepGalvanostatic_StartValue", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepGalvanostatic_Step {
            get {
                return ResourceManager.GetString("FHLinearSweepGalvanostatic_Step", resourceCulture);
            }
        }
        
        internal static string FHLinearSweepGalvanostatic_StopValue {
            get {
                return ResourceManager.GetString("FHLinearSweepGalvanostatic_StopValue", resourceCulture);
            }
        }
        
        internal static string FHPotentiometricStrippingAnalysis {
            get {
                return ResourceManager.GetString("FHPotentiometricStrippingAnalysis", resourceCulture);
            }
        }
        
        internal static string FHPotentiometricStrippingAnalysis_FilterTime {
            get {
                return ResourceManager.GetString("FHPotentiometricStrippingAnalysis_FilterTime", resourceCulture);
            }
        }
        
        internal static string FHPotentiometricStrippingAnalysis_PotentialStopCriterion {
            get {
                return ResourceManager.GetString("FHPotentiometricStrippingAnalysis_PotentialStopCriterion", resourceCulture);
            }
        }
        
        internal static string FHPotentiometricStrippingAnalysis_TimeStopCriterion {
            get {
                return ResourceManager.GetString("FHPotentiometricStrippingAnalysis_TimeStopCriterion", resourceCulture);
            }
        }
        
        internal static string FHPotentiometricStrippingAnalysis_UseLowpassFilter {
            get {
                return ResourceManager.GetString("FHPotentiometricStrippingAnalysis_UseLowpassFilter", resourceCulture);
            }
        }
        
        internal static string FHPreCurrentRangingCV {
            get {
                return ResourceManager.GetString("FHPreCurrentRangingCV", resourceCulture);
            }
        }
        
        internal static string FHPreCurrentRangingCV_TotalNrOfDataPointsToMeasure {
            get {
                return ResourceManager.GetString("FHPreCurrentRangingCV_TotalNrOfDataPointsToMeasure", resourceCulture);
            }
        }
        
        internal static string FHPurgeWait {
            get {
                return ResourceManager.GetString("FHPurgeWait", resourceCulture);
            }
        }
        
        internal static string FHRefDetermination {
            get {
                return ResourceManager.GetString("FHRefDetermination", resourceCulture);
            }
        }
        
        internal static string FHRefDetermination_dEdtLimit {
            get {
                return ResourceManager.GetString("FHRefDetermination_dEdtLimit", resourceCulture);
            }
        }
        
        internal static string FHRefDetermination_ReferenceValue {
            get {
                return ResourceManager.GetString("FHRefDetermination_ReferenceValue", resourceCulture);
            }
        }
        
        internal static string FHRefDetermination_Sampler {
            get {
                return ResourceManager.GetString("FHRefDetermination_Sampler", resourceCulture);
            }
        }
        
        internal static string FHRefDetermination_Timeout {
            get {
                return ResourceManager.GetString("FHRefDetermination_Timeout", resourceCulture);
            }
        }
        
        internal static string FHRefDetermination_UseAverageOcp {
            get {
                return ResourceManager.GetString("FHRefDetermination_UseAverageOcp", resourceCulture);
            }
        }
        
        internal static string FHSampler {
            get {
                return ResourceManager.GetString("FHSampler", resourceCulture);
            }
        }
        
        internal static string FHSampler_Sampler {
            get {
                return ResourceManager.GetString("FHSampler_Sampler", resourceCulture);
            }
        }
        
        internal static string FHSetReference {
            get {
                return ResourceManager.GetString("FHSetReference", resourceCulture);
            }
        }
        
        internal static string FHSetReference_ReferenceValue {
            get {
                return ResourceManager.GetString("FHSetReference_ReferenceValue", resourceCulture);
            }
        }
        
        internal static string FHSetSetpointCurrent {
            get {
                return ResourceManager.GetString("FHSetSetpointCurrent", resourceCulture);
            }
        }
        
        internal static string FHSetSetpointCurrent_SetpointValue {
            get {
                return ResourceManager.GetString("FHSetSetpointCurrent_SetpointValue", resourceCulture);
            }
        }
        
        internal static string FHSetSetpointPotential {
            get {
                return ResourceManager.GetString("FHSetSetpointPotential", resourceCulture);
            }
        }
        
        internal static string FHSetSetpointPotential_SetpointValue {
            get {
                return ResourceManager.GetString("FHSetSetpointPotential_SetpointValue", resourceCulture);
            }
        }
        
        internal static string FHSetSetpointPower {
            get {
                return ResourceManager.GetString("FHSetSetpointPower", resourceCulture);
            }
        }
        
        internal static string FHSetSetpointPower_SetpointValue {
            get {
                return ResourceManager.GetString("FHSetSetpointPower_SetpointValue", resourceCulture);
            }
        }
        
        internal static string FHSetSetpointResistance {
            get {
                return ResourceManager.GetString("FHSetSetpointResistance", resourceCulture);
            }
        }
        
        internal static string FHSetSetpointResistance_SetpointValue {
            get {
                return ResourceManager.GetString("FHSetSetpointResistance_SetpointValue", resourceCulture);
            }
        }
        
        internal static string FHSetValueDac164 {
            get {
                return ResourceManager.GetString("FHSetValueDac164", resourceCulture);
            }
        }
        
        internal static string FHSetValueDac164_Channel {
            get {
                return ResourceManager.GetString("FHSetValueDac164_Channel", resourceCulture);
            }
        }
        
        internal static string FHSetValueDac164_Multiplier {
            get {
                return ResourceManager.GetString("FHSetValueDac164_Multiplier", resourceCulture);
            }
        }
        
        internal static string FHSetValueDac164_Offset {
            get {
                return ResourceManager.GetString("FHSetValueDac164_Offset", resourceCulture);
            }
        }
        
        internal static string FHSetValueDac164_Unit {
            get {
                return ResourceManager.GetString("FHSetValueDac164_Unit", resourceCulture);
            }
        }
        
        internal static string FHSetValueDac164_Value {
            get {
                return ResourceManager.GetString("FHSetValueDac164_Value", resourceCulture);
            }
        }
        
        internal static string FHSetValueDac164_Voltage {
            get {
                return ResourceManager.GetString("FHSetValueDac164_Voltage", resourceCulture);
            }
        }
        
        internal static string FHSetVoltageDac164 {
            get {
                return ResourceManager.GetString("FHSetVoltageDac164", resourceCulture);
            }
        }
        
        internal static string FHSetVoltageDac164_Channel {
            get {
                return ResourceManager.GetString("FHSetVoltageDac164_Channel", resourceCulture);
            }
        }
        
        internal static string FHSetVoltageDac164_Voltage {
            get {
                return ResourceManager.GetString("FHSetVoltageDac164_Voltage", resourceCulture);
            }
        }
        
        internal static string FHSoftSync {
            get {
                return ResourceManager.GetString("FHSoftSync", resourceCulture);
            }
        }
        
        internal static string FHSoftSync_AbortAfterTimeOut {
            get {
                return ResourceManager.GetString("FHSoftSync_AbortAfterTimeOut", resourceCulture);
            }
        }
        
        internal static string FHSoftSync_GroupName {
            get {
                return ResourceManager.GetString("FHSoftSync_GroupName", resourceCulture);
            }
        }
        
        internal static string FHSoftSync_NrOfParticipants {
            get {
                return ResourceManager.GetString("FHSoftSync_NrOfParticipants", resourceCulture);
            }
        }
        
        internal static string FHSoftSync_TimeLimit {
            get {
                return ResourceManager.GetString("FHSoftSync_TimeLimit", resourceCulture);
            }
        }
        
        internal static string FHSoftSync_UseTimeLimit {
            get {
                return ResourceManager.GetString("FHSoftSync_UseTimeLimit", resourceCulture);
            }
        }
        
        internal static string FHSwitchCell {
            get {
                return ResourceManager.GetString("FHSwitchCell", resourceCulture);
            }
        }
        
        internal static string FHSwitchCell_CellState {
            get {
                return ResourceManager.GetString("FHSwitchCell_CellState", resourceCulture);
            }
        }
        
        internal static string FHWait {
            get {
                return ResourceManager.GetString("FHWait", resourceCulture);
            }
        }
        
        internal static string FHWait_Time {
            get {
                return ResourceManager.GetString("FHWait_Time", resourceCulture);
            }
        }
        
        internal static string FIA_AmplitudeRms {
            get {
                return ResourceManager.GetString("FIA_AmplitudeRms", resourceCulture);
            }
        }
        
        internal static string FIA_AmplitudeUnit {
            get {
                return ResourceManager.GetString("FIA_AmplitudeUnit", resourceCulture);
            }
        }
        
        internal static string FIAMeasExternal {
            get {
                return ResourceManager.GetString("FIAMeasExternal", resourceCulture);
            }
        }
        
        internal static string FIAMeasGalvanostatic {
            get {
                return ResourceManager.GetString("FIAMeasGalvanostatic", resourceCulture);
            }
        }
        
        internal static string FIAMeasPotentiostatic {
            get {
                return ResourceManager.GetString("FIAMeasPotentiostatic", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement {
            get {
                return ResourceManager.GetString("FIAMeasurement", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_DsgAmplitude {
            get {
                return ResourceManager.GetString("FIAMeasurement_DsgAmplitude", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_DsgFrequency {
            get {
                return ResourceManager.GetString("FIAMeasurement_DsgFrequency", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_DsgWaveShape {
            get {
                return ResourceManager.GetString("FIAMeasurement_DsgWaveShape", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_FIASampler {
            get {
                return ResourceManager.GetString("FIAMeasurement_FIASampler", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_Frequency {
            get {
                return ResourceManager.GetString("FIAMeasurement_Frequency", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_InputSelectionEx {
            get {
                return ResourceManager.GetString("FIAMeasurement_InputSelectionEx", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_IntegrationCycles {
            get {
                return ResourceManager.GetString("FIAMeasurement_IntegrationCycles", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_IntegrationTime {
            get {
                return ResourceManager.GetString("FIAMeasurement_IntegrationTime", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_LowestBandwidth {
            get {
                return ResourceManager.GetString("FIAMeasurement_LowestBandwidth", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_RawFrequencies {
            get {
                return ResourceManager.GetString("FIAMeasurement_RawFrequencies", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_RawTime {
            get {
                return ResourceManager.GetString("FIAMeasurement_RawTime", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_SteadyStateFraction {
            get {
                return ResourceManager.GetString("FIAMeasurement_SteadyStateFraction", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_SteadyStateMaximumTime {
            get {
                return ResourceManager.GetString("FIAMeasurement_SteadyStateMaximumTime", resourceCulture);
            }
        }
        
        internal static string FIAMeasurement_SteadyStateMinimumCycles {
            get {
                return ResourceManager.GetString("FIAMeasurement_SteadyStateMinimumCycles", resourceCulture);
            }
        }
        
        internal static string FIAScan {
            get {
                return ResourceManager.GetString("FIAScan", resourceCulture);
            }
        }
        
        internal static string FIAScan_Amplitude {
            get {
                return ResourceManager.GetString("FIAScan_Amplitude", resourceCulture);
            }
        }
        
        internal static string FIAScan_EstimatedDurationScan {
            get {
                return ResourceManager.GetString("FIAScan_EstimatedDurationScan", resourceCulture);
            }
        }
        
        internal static string FIAScan_Frequency {
            get {
                return ResourceManager.GetString("FIAScan_Frequency", resourceCulture);
            }
        }
        
        internal static string FIAScan_NrOfRepeats {
            get {
                return ResourceManager.GetString("FIAScan_NrOfRepeats", resourceCulture);
            }
        }
        
        internal static string FIAScan_Table {
            get {
                return ResourceManager.GetString("FIAScan_Table", resourceCulture);
            }
        }
        
        internal static string FIAScan_Wavetype {
            get {
                return ResourceManager.GetString("FIAScan_Wavetype", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_AdmittanceOrImpedanceData {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_AdmittanceOrImpedanceData", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_AdmittanceOrImpedanceFit {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_AdmittanceOrImpedanceFit", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_ChiSquare {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_ChiSquare", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_CircuitValues {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_CircuitValues", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_Convergence {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_Convergence", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_FitOrSimulation {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_FitOrSimulation", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_InConnection {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_InConnection", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_MaxChangeChiSquare {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_MaxChangeChiSquare", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_MaxNumberOfIterationNoImprovement {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_MaxNumberOfIterationNoImprovement", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_MaxNumberOfIterations {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_MaxNumberOfIterations", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_NumberOfIterations {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_NumberOfIterations", resourceCulture);
            }
        }
        
        internal static string FitAndSimulationCommand_UseWeightFactor {
            get {
                return ResourceManager.GetString("FitAndSimulationCommand_UseWeightFactor", resourceCulture);
            }
        }
        
        internal static string FRAAnalysis_H_Imaginary {
            get {
                return ResourceManager.GetString("FRAAnalysis_H_Imaginary", resourceCulture);
            }
        }
        
        internal static string FRAAnalysis_H_ImaginaryError {
            get {
                return ResourceManager.GetString("FRAAnalysis_H_ImaginaryError", resourceCulture);
            }
        }
        
        internal static string FRAAnalysis_H_Modulus {
            get {
                return ResourceManager.GetString("FRAAnalysis_H_Modulus", resourceCulture);
            }
        }
        
        internal static string FRAAnalysis_H_Phase {
            get {
                return ResourceManager.GetString("FRAAnalysis_H_Phase", resourceCulture);
            }
        }
        
        internal static string FRAAnalysis_H_Real {
            get {
                return ResourceManager.GetString("FRAAnalysis_H_Real", resourceCulture);
            }
        }
        
        internal static string FRAAnalysis_H_RealError {
            get {
                return ResourceManager.GetString("FRAAnalysis_H_RealError", resourceCulture);
            }
        }
        
        internal static string FRAAnalysis_InputFrequency {
            get {
                return ResourceManager.GetString("FRAAnalysis_InputFrequency", resourceCulture);
            }
        }
        
        internal static string FRAAnalysis_InputImaginary {
            get {
                return ResourceManager.GetString("FRAAnalysis_InputImaginary", resourceCulture);
            }
        }
        
        internal static string FRAAnalysis_InputReal {
            get {
                return ResourceManager.GetString("FRAAnalysis_InputReal", resourceCulture);
            }
        }
        
        internal static string FraSignalReader {
            get {
                return ResourceManager.GetString("FraSignalReader", resourceCulture);
            }
        }
        
        internal static string FraSignalReader_Filename {
            get {
                return ResourceManager.GetString("FraSignalReader_Filename", resourceCulture);
            }
        }
        
        internal static string FraSignalReader_Frequencies {
            get {
                return ResourceManager.GetString("FraSignalReader_Frequencies", resourceCulture);
            }
        }
        
        internal static string FraSignalReader_H_Imaginary {
            get {
                return ResourceManager.GetString("FraSignalReader_H_Imaginary", resourceCulture);
            }
        }
        
        internal static string FraSignalReader_H_Modulus {
            get {
                return ResourceManager.GetString("FraSignalReader_H_Modulus", resourceCulture);
            }
        }
        
        internal static string FraSignalReader_H_Phase {
            get {
                return ResourceManager.GetString("FraSignalReader_H_Phase", resourceCulture);
            }
        }
        
        internal static string FraSignalReader_H_Real {
            get {
                return ResourceManager.GetString("FraSignalReader_H_Real", resourceCulture);
            }
        }
        
        internal static string GeneralSettingsTable {
            get {
                return ResourceManager.GetString("GeneralSettingsTable", resourceCulture);
            }
        }
        
        internal static string GetArray_FirstItem {
            get {
                return ResourceManager.GetString("GetArray_FirstItem", resourceCulture);
            }
        }
        
        internal static string GetArray_Item {
            get {
                return ResourceManager.GetString("GetArray_Item", resourceCulture);
            }
        }
        
        internal static string GetArray_LastItem {
            get {
                return ResourceManager.GetString("GetArray_LastItem", resourceCulture);
            }
        }
        
        internal static string GetArray_Size {
            get {
                return ResourceManager.GetString("GetArray_Size", resourceCulture);
            }
        }
        
        internal static string GetArrayItem {
            get {
                return ResourceManager.GetString("GetArrayItem", resourceCulture);
            }
        }
        
        internal static string GetArraySize {
            get {
                return ResourceManager.GetString("GetArraySize", resourceCulture);
            }
        }
        
        internal static string GetFirstArrayItem {
            get {
                return ResourceManager.GetString("GetFirstArrayItem", resourceCulture);
            }
        }
        
        internal static string GetLastArrayItem {
            get {
                return ResourceManager.GetString("GetLastArrayItem", resourceCulture);
            }
        }
        
        internal static string GetSetValuesNewDrop {
            get {
                return ResourceManager.GetString("GetSetValuesNewDrop", resourceCulture);
            }
        }
        
        internal static string GetSetValuesStirrer {
            get {
                return ResourceManager.GetString("GetSetValuesStirrer", resourceCulture);
            }
        }
        
        internal static string GroupAnalysisBaseline {
            get {
                return ResourceManager.GetString("GroupAnalysisBaseline", resourceCulture);
            }
        }
        
        internal static string GroupAnalysisCorrosion {
            get {
                return ResourceManager.GetString("GroupAnalysisCorrosion", resourceCulture);
            }
        }
        
        internal static string GroupAnalysisFRA {
            get {
                return ResourceManager.GetString("GroupAnalysisFRA", resourceCulture);
            }
        }
        
        internal static string GroupControl {
            get {
                return ResourceManager.GetString("GroupControl", resourceCulture);
            }
        }
        
        internal static string GroupDataAnalysis {
            get {
                return ResourceManager.GetString("GroupDataAnalysis", resourceCulture);
            }
        }
        
        internal static string GroupDataHandling {
            get {
                return ResourceManager.GetString("GroupDataHandling", resourceCulture);
            }
        }
        
        internal static string GroupExternal {
            get {
                return ResourceManager.GetString("GroupExternal", resourceCulture);
            }
        }
        
        internal static string GroupMeasCM {
            get {
                return ResourceManager.GetString("GroupMeasCM", resourceCulture);
            }
        }
        
        internal static string GroupMeasCV {
            get {
                return ResourceManager.GetString("GroupMeasCV", resourceCulture);
            }
        }
        
        internal static string GroupMeasFRA {
            get {
                return ResourceManager.GetString("GroupMeasFRA", resourceCulture);
            }
        }
        
        internal static string GroupMeasPSA {
            get {
                return ResourceManager.GetString("GroupMeasPSA", resourceCulture);
            }
        }
        
        internal static string GroupMeasurement {
            get {
                return ResourceManager.GetString("GroupMeasurement", resourceCulture);
            }
        }
        
        internal static string GroupMeasVA {
            get {
                return ResourceManager.GetString("GroupMeasVA", resourceCulture);
            }
        }
        
        internal static string GroupVelvivel {
            get {
                return ResourceManager.GetString("GroupVelvivel", resourceCulture);
            }
        }
        
        internal static string GroupPlots {
            get {
                return ResourceManager.GetString("GroupPlots", resourceCulture);
            }
        }
        
        internal static string GroupPlotsFRA {
            get {
                return ResourceManager.GetString("GroupPlotsFRA", resourceCulture);
            }
        }
        
        internal static string HiddenCommand {
            get {
                return ResourceManager.GetString("HiddenCommand", resourceCulture);
            }
        }
        
        internal static string HighspeedLevelsContainer {
            get {
                return ResourceManager.GetString("HighspeedLevelsContainer", resourceCulture);
            }
        }
        
        internal static string HighspeedLevelsContainer_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("HighspeedLevelsContainer_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string HighspeedLevelsContainer_Channel1 {
            get {
                return ResourceManager.GetString("HighspeedLevelsContainer_Channel1", resourceCulture);
            }
        }
        
        internal static string HighspeedLevelsContainer_Channel2 {
            get {
                return ResourceManager.GetString("HighspeedLevelsContainer_Channel2", resourceCulture);
            }
        }
        
        internal static string HighspeedLevelsContainer_Commands {
            get {
                return ResourceManager.GetString("HighspeedLevelsContainer_Commands", resourceCulture);
            }
        }
        
        internal static string HighspeedLevelsContainer_Duration {
            get {
                return ResourceManager.GetString("HighspeedLevelsContainer_Duration", resourceCulture);
            }
        }
        
        internal static string HighspeedLevelsContainer_HighSpeedAdcSettings {
            get {
                return ResourceManager.GetString("HighspeedLevelsContainer_HighSpeedAdcSettings", resourceCulture);
            }
        }
        
        internal static string HighspeedLevelsContainer_SampleTime {
            get {
                return ResourceManager.GetString("HighspeedLevelsContainer_SampleTime", resourceCulture);
            }
        }
        
        internal static string HighspeedLevelsContainerGalv {
            get {
                return ResourceManager.GetString("HighspeedLevelsContainerGalv", resourceCulture);
            }
        }
        
        internal static string HOptionAutomaticCurrentRanging {
            get {
                return ResourceManager.GetString("HOptionAutomaticCurrentRanging", resourceCulture);
            }
        }
        
        internal static string HSequence {
            get {
                return ResourceManager.GetString("HSequence", resourceCulture);
            }
        }
        
        internal static string HSequenceBasicGStatCM {
            get {
                return ResourceManager.GetString("HSequenceBasicGStatCM", resourceCulture);
            }
        }
        
        internal static string HSequenceBasicGStatCV {
            get {
                return ResourceManager.GetString("HSequenceBasicGStatCV", resourceCulture);
            }
        }
        
        internal static string HSequenceBasicPStatCM {
            get {
                return ResourceManager.GetString("HSequenceBasicPStatCM", resourceCulture);
            }
        }
        
        internal static string HSequenceBasicPStatCV {
            get {
                return ResourceManager.GetString("HSequenceBasicPStatCV", resourceCulture);
            }
        }
        
        internal static string HSequenceBasicPStatPA {
            get {
                return ResourceManager.GetString("HSequenceBasicPStatPA", resourceCulture);
            }
        }
        
        internal static string HSequenceBasicPStatVA {
            get {
                return ResourceManager.GetString("HSequenceBasicPStatVA", resourceCulture);
            }
        }
        
        internal static string HSequenceConstantPowerCM {
            get {
                return ResourceManager.GetString("HSequenceConstantPowerCM", resourceCulture);
            }
        }
        
        internal static string HSequenceConstantPowerCV {
            get {
                return ResourceManager.GetString("HSequenceConstantPowerCV", resourceCulture);
            }
        }
        
        internal static string HSequenceConstantResistanceCM {
            get {
                return ResourceManager.GetString("HSequenceConstantResistanceCM", resourceCulture);
            }
        }
        
        internal static string HSequenceConstantResistanceCV {
            get {
                return ResourceManager.GetString("HSequenceConstantResistanceCV", resourceCulture);
            }
        }
        
        internal static string IinterruptCommand {
            get {
                return ResourceManager.GetString("IinterruptCommand", resourceCulture);
            }
        }
        
        internal static string IinterruptCommand_EndXExp {
            get {
                return ResourceManager.GetString("IinterruptCommand_EndXExp", resourceCulture);
            }
        }
        
        internal static string IinterruptCommand_EndXLinear {
            get {
                return ResourceManager.GetString("IinterruptCommand_EndXLinear", resourceCulture);
            }
        }
        
        internal static string IinterruptCommand_InterruptTime {
            get {
                return ResourceManager.GetString("IinterruptCommand_InterruptTime", resourceCulture);
            }
        }
        
        internal static string IinterruptCommand_StartXExp {
            get {
                return ResourceManager.GetString("IinterruptCommand_StartXExp", resourceCulture);
            }
        }
        
        internal static string IinterruptCommand_StartXLinear {
            get {
                return ResourceManager.GetString("IinterruptCommand_StartXLinear", resourceCulture);
            }
        }
        
        internal static string IinterruptFast {
            get {
                return ResourceManager.GetString("IinterruptFast", resourceCulture);
            }
        }
        
        internal static string IndexerCommand {
            get {
                return ResourceManager.GetString("IndexerCommand", resourceCulture);
            }
        }
        
        internal static string IrDropCorrection {
            get {
                return ResourceManager.GetString("IrDropCorrection", resourceCulture);
            }
        }
        
        internal static string IrDropCorrection_CorrectedPotential {
            get {
                return ResourceManager.GetString("IrDropCorrection_CorrectedPotential", resourceCulture);
            }
        }
        
        internal static string IrDropCorrection_Current {
            get {
                return ResourceManager.GetString("IrDropCorrection_Current", resourceCulture);
            }
        }
        
        internal static string IrDropCorrection_Potential {
            get {
                return ResourceManager.GetString("IrDropCorrection_Potential", resourceCulture);
            }
        }
        
        internal static string IrDropCorrection_Ru {
            get {
                return ResourceManager.GetString("IrDropCorrection_Ru", resourceCulture);
            }
        }
        
        internal static string KronigKramersCommand {
            get {
                return ResourceManager.GetString("KronigKramersCommand", resourceCulture);
            }
        }
        
        internal static string KronigKramersCommand_Fext {
            get {
                return ResourceManager.GetString("KronigKramersCommand_Fext", resourceCulture);
            }
        }
        
        internal static string KronigKramersCommand_NumberOfCircuits {
            get {
                return ResourceManager.GetString("KronigKramersCommand_NumberOfCircuits", resourceCulture);
            }
        }
        
        internal static string KronigKramersCommand_TestOn {
            get {
                return ResourceManager.GetString("KronigKramersCommand_TestOn", resourceCulture);
            }
        }
        
        internal static string KronigKramersCommand_TestType {
            get {
                return ResourceManager.GetString("KronigKramersCommand_TestType", resourceCulture);
            }
        }
        
        internal static string KronigKramersCommand_UseDefaultNumberOfCircuits {
            get {
                return ResourceManager.GetString("KronigKramersCommand_UseDefaultNumberOfCircuits", resourceCulture);
            }
        }
        
        internal static string Levels {
            get {
                return ResourceManager.GetString("Levels", resourceCulture);
            }
        }
        
        internal static string Levels_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("Levels_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string Levels_Commands {
            get {
                return ResourceManager.GetString("Levels_Commands", resourceCulture);
            }
        }
        
        internal static string Levels_Duration {
            get {
                return ResourceManager.GetString("Levels_Duration", resourceCulture);
            }
        }
        
        internal static string Levels_Repeats {
            get {
                return ResourceManager.GetString("Levels_Repeats", resourceCulture);
            }
        }
        
        internal static string Levels_Sampler {
            get {
                return ResourceManager.GetString("Levels_Sampler", resourceCulture);
            }
        }
        
        internal static string LevelsGalvanostatic {
            get {
                return ResourceManager.GetString("LevelsGalvanostatic", resourceCulture);
            }
        }
        
        internal static string MathDifferentiation {
            get {
                return ResourceManager.GetString("MathDifferentiation", resourceCulture);
            }
        }
        
        internal static string MathDifferentiation_DerivativeResultX {
            get {
                return ResourceManager.GetString("MathDifferentiation_DerivativeResultX", resourceCulture);
            }
        }
        
        internal static string MathDifferentiation_DerivativeResultY {
            get {
                return ResourceManager.GetString("MathDifferentiation_DerivativeResultY", resourceCulture);
            }
        }
        
        internal static string MathDifferentiation_InputX {
            get {
                return ResourceManager.GetString("MathDifferentiation_InputX", resourceCulture);
            }
        }
        
        internal static string MathDifferentiation_InputY {
            get {
                return ResourceManager.GetString("MathDifferentiation_InputY", resourceCulture);
            }
        }
        
        internal static string MathDifferentiation_Order {
            get {
                return ResourceManager.GetString("MathDifferentiation_Order", resourceCulture);
            }
        }
        
        internal static string MathDifferentiationMP {
            get {
                return ResourceManager.GetString("MathDifferentiationMP", resourceCulture);
            }
        }
        
        internal static string MathFft {
            get {
                return ResourceManager.GetString("MathFft", resourceCulture);
            }
        }
        
        internal static string MathFft_FftResultX {
            get {
                return ResourceManager.GetString("MathFft_FftResultX", resourceCulture);
            }
        }
        
        internal static string MathFft_FftResultYImaginary {
            get {
                return ResourceManager.GetString("MathFft_FftResultYImaginary", resourceCulture);
            }
        }
        
        internal static string MathFft_FftResultYReal {
            get {
                return ResourceManager.GetString("MathFft_FftResultYReal", resourceCulture);
            }
        }
        
        internal static string MathFft_InputX {
            get {
                return ResourceManager.GetString("MathFft_InputX", resourceCulture);
            }
        }
        
        internal static string MathFft_InputY {
            get {
                return ResourceManager.GetString("MathFft_InputY", resourceCulture);
            }
        }
        
        internal static string MathIntegration {
            get {
                return ResourceManager.GetString("MathIntegration", resourceCulture);
            }
        }
        
        internal static string MathIntegration_Fast {
            get {
                return ResourceManager.GetString("MathIntegration_Fast", resourceCulture);
            }
        }
        
        internal static string MathIntegration_InputX {
            get {
                return ResourceManager.GetString("MathIntegration_InputX", resourceCulture);
            }
        }
        
        internal static string MathIntegration_InputY {
            get {
                return ResourceManager.GetString("MathIntegration_InputY", resourceCulture);
            }
        }
        
        internal static string MathIntegration_ResultX {
            get {
                return ResourceManager.GetString("MathIntegration_ResultX", resourceCulture);
            }
        }
        
        internal static string MathIntegration_ResultY {
            get {
                return ResourceManager.GetString("MathIntegration_ResultY", resourceCulture);
            }
        }
        
        internal static string MathIntegrationMP {
            get {
                return ResourceManager.GetString("MathIntegrationMP", resourceCulture);
            }
        }
        
        internal static string MathInterpolate {
            get {
                return ResourceManager.GetString("MathInterpolate", resourceCulture);
            }
        }
        
        internal static string MathInterpolate_InputX {
            get {
                return ResourceManager.GetString("MathInterpolate_InputX", resourceCulture);
            }
        }
        
        internal static string MathInterpolate_InputY {
            get {
                return ResourceManager.GetString("MathInterpolate_InputY", resourceCulture);
            }
        }
        
        internal static string MathInterpolate_InterpolationFactor {
            get {
                return ResourceManager.GetString("MathInterpolate_InterpolationFactor", resourceCulture);
            }
        }
        
        internal static string MathInterpolate_InterpolationResultX {
            get {
                return ResourceManager.GetString("MathInterpolate_InterpolationResultX", resourceCulture);
            }
        }
        
        internal static string MathInterpolate_InterpolationResultY {
            get {
                return ResourceManager.GetString("MathInterpolate_InterpolationResultY", resourceCulture);
            }
        }
        
        internal static string MathInterpolateMP {
            get {
                return ResourceManager.GetString("MathInterpolateMP", resourceCulture);
            }
        }
        
        internal static string MathParser {
            get {
                return ResourceManager.GetString("MathParser", resourceCulture);
            }
        }
        
        internal static string MathRegression {
            get {
                return ResourceManager.GetString("MathRegression", resourceCulture);
            }
        }
        
        internal static string MathRegression_CorrelationCoefficient {
            get {
                return ResourceManager.GetString("MathRegression_CorrelationCoefficient", resourceCulture);
            }
        }
        
        internal static string MathRegression_Direction {
            get {
                return ResourceManager.GetString("MathRegression_Direction", resourceCulture);
            }
        }
        
        internal static string MathRegression_EndX {
            get {
                return ResourceManager.GetString("MathRegression_EndX", resourceCulture);
            }
        }
        
        internal static string MathRegression_FunctionDescription {
            get {
                return ResourceManager.GetString("MathRegression_FunctionDescription", resourceCulture);
            }
        }
        
        internal static string MathRegression_InputX {
            get {
                return ResourceManager.GetString("MathRegression_InputX", resourceCulture);
            }
        }
        
        internal static string MathRegression_InputY {
            get {
                return ResourceManager.GetString("MathRegression_InputY", resourceCulture);
            }
        }
        
        internal static string MathRegression_PolynomialOrder {
            get {
                return ResourceManager.GetString("MathRegression_PolynomialOrder", resourceCulture);
            }
        }
        
        internal static string MathRegression_RegressionMethod {
            get {
                return ResourceManager.GetString("MathRegression_RegressionMethod", resourceCulture);
            }
        }
        
        internal static string MathRegression_RegressionMode {
            get {
                return ResourceManager.GetString("MathRegression_RegressionMode", resourceCulture);
            }
        }
        
        internal static string MathRegression_Result {
            get {
                return ResourceManager.GetString("MathRegression_Result", resourceCulture);
            }
        }
        
        internal static string MathRegression_StartX {
            get {
                return ResourceManager.GetString("MathRegression_StartX", resourceCulture);
            }
        }
        
        internal static string MathShrink {
            get {
                return ResourceManager.GetString("MathShrink", resourceCulture);
            }
        }
        
        internal static string MathShrink_InputX {
            get {
                return ResourceManager.GetString("MathShrink_InputX", resourceCulture);
            }
        }
        
        internal static string MathShrink_InputY {
            get {
                return ResourceManager.GetString("MathShrink_InputY", resourceCulture);
            }
        }
        
        internal static string MathShrink_NewSize {
            get {
                return ResourceManager.GetString("MathShrink_NewSize", resourceCulture);
            }
        }
        
        internal static string MathShrink_ShrinkResultX {
            get {
                return ResourceManager.GetString("MathShrink_ShrinkResultX", resourceCulture);
            }
        }
        
        internal static string MathShrink_ShrinkResultY {
            get {
                return ResourceManager.GetString("MathShrink_ShrinkResultY", resourceCulture);
            }
        }
        
        internal static string MathShrink_ShrinkType {
            get {
                return ResourceManager.GetString("MathShrink_ShrinkType", resourceCulture);
            }
        }
        
        internal static string MathShrinkMP {
            get {
                return ResourceManager.GetString("MathShrinkMP", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column1 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column1", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column10 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column10", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column2 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column2", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column3 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column3", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column4 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column4", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column5 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column5", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column6 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column6", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column7 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column7", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column8 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column8", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Column9 {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Column9", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Delimiter {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Delimiter", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_Filename {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_Filename", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_NumberOfSignals {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_NumberOfSignals", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiReader_SkipNrOfLines {
            get {
                return ResourceManager.GetString("MathSignalAsciiReader_SkipNrOfLines", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column1 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column1", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column10 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column10", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column2 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column2", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column3 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column3", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column4 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column4", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column5 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column5", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column6 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column6", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column7 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column7", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column8 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column8", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Column9 {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Column9", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_CreatedFilename {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_CreatedFilename", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Delimiter {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Delimiter", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_FileMode {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_FileMode", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Filename {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Filename", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_NumberOfSignals {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_NumberOfSignals", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_Remarks {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_Remarks", resourceCulture);
            }
        }
        
        internal static string MathSignalAsciiWriter_WriteColumnHeaders {
            get {
                return ResourceManager.GetString("MathSignalAsciiWriter_WriteColumnHeaders", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator {
            get {
                return ResourceManager.GetString("MathSignalGenerator", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_Function {
            get {
                return ResourceManager.GetString("MathSignalGenerator_Function", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_MaximumX {
            get {
                return ResourceManager.GetString("MathSignalGenerator_MaximumX", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_MaximumY {
            get {
                return ResourceManager.GetString("MathSignalGenerator_MaximumY", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_MinimumX {
            get {
                return ResourceManager.GetString("MathSignalGenerator_MinimumX", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_MinimumY {
            get {
                return ResourceManager.GetString("MathSignalGenerator_MinimumY", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_NumberOfPeriods {
            get {
                return ResourceManager.GetString("MathSignalGenerator_NumberOfPeriods", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_PhaseInDegrees {
            get {
                return ResourceManager.GetString("MathSignalGenerator_PhaseInDegrees", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_ResultLength {
            get {
                return ResourceManager.GetString("MathSignalGenerator_ResultLength", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_ResultX {
            get {
                return ResourceManager.GetString("MathSignalGenerator_ResultX", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_ResultY {
            get {
                return ResourceManager.GetString("MathSignalGenerator_ResultY", resourceCulture);
            }
        }
        
        internal static string MathSignalGenerator_SignalType {
            get {
                return ResourceManager.GetString("MathSignalGenerator_SignalType", resourceCulture);
            }
        }
        
        internal static string MathSignalReader {
            get {
                return ResourceManager.GetString("MathSignalReader", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column1 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column1", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column10 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column10", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column2 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column2", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column3 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column3", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column4 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column4", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column5 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column5", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column6 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column6", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column7 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column7", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column8 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column8", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Column9 {
            get {
                return ResourceManager.GetString("MathSignalReader_Column9", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_Filename {
            get {
                return ResourceManager.GetString("MathSignalReader_Filename", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_ImportResultX {
            get {
                return ResourceManager.GetString("MathSignalReader_ImportResultX", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_ImportResultY {
            get {
                return ResourceManager.GetString("MathSignalReader_ImportResultY", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_NumberOfSignals {
            get {
                return ResourceManager.GetString("MathSignalReader_NumberOfSignals", resourceCulture);
            }
        }
        
        internal static string MathSignalReader_SkipNrOfLines {
            get {
                return ResourceManager.GetString("MathSignalReader_SkipNrOfLines", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft {
            get {
                return ResourceManager.GetString("MathSmoothFft", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft_FilterType {
            get {
                return ResourceManager.GetString("MathSmoothFft_FilterType", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft_Frequency1 {
            get {
                return ResourceManager.GetString("MathSmoothFft_Frequency1", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft_Frequency2 {
            get {
                return ResourceManager.GetString("MathSmoothFft_Frequency2", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft_InputX {
            get {
                return ResourceManager.GetString("MathSmoothFft_InputX", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft_InputY {
            get {
                return ResourceManager.GetString("MathSmoothFft_InputY", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft_ResultX {
            get {
                return ResourceManager.GetString("MathSmoothFft_ResultX", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft_ResultY {
            get {
                return ResourceManager.GetString("MathSmoothFft_ResultY", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft_X {
            get {
                return ResourceManager.GetString("MathSmoothFft_X", resourceCulture);
            }
        }
        
        internal static string MathSmoothFft_Y {
            get {
                return ResourceManager.GetString("MathSmoothFft_Y", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_DerivativeOrder {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_DerivativeOrder", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_InputX {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_InputX", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_InputY {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_InputY", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_NrPointsLeft {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_NrPointsLeft", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_NrPointsRight {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_NrPointsRight", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_PolynomialOrder {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_PolynomialOrder", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_SGLevel {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_SGLevel", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_SmoothResultX {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_SmoothResultX", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_SmoothResultY {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_SmoothResultY", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolay_SpikeRejection {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolay_SpikeRejection", resourceCulture);
            }
        }
        
        internal static string MathSmoothSavitzkyGolayMP {
            get {
                return ResourceManager.GetString("MathSmoothSavitzkyGolayMP", resourceCulture);
            }
        }
        
        internal static string MovingAverageFitCommand {
            get {
                return ResourceManager.GetString("MovingAverageFitCommand", resourceCulture);
            }
        }
        
        internal static string MovingAverageFitCommand_CorrectedY {
            get {
                return ResourceManager.GetString("MovingAverageFitCommand_CorrectedY", resourceCulture);
            }
        }
        
        internal static string MovingAverageFitCommand_FittedY {
            get {
                return ResourceManager.GetString("MovingAverageFitCommand_FittedY", resourceCulture);
            }
        }
        
        internal static string MovingAverageFitCommand_GeneralSettingsTable {
            get {
                return ResourceManager.GetString("MovingAverageFitCommand_GeneralSettingsTable", resourceCulture);
            }
        }
        
        internal static string MovingAverageFitCommand_InputX {
            get {
                return ResourceManager.GetString("MovingAverageFitCommand_InputX", resourceCulture);
            }
        }
        
        internal static string MovingAverageFitCommand_InputY {
            get {
                return ResourceManager.GetString("MovingAverageFitCommand_InputY", resourceCulture);
            }
        }
        
        internal static string MovingAverageFitCommand_ResultX {
            get {
                return ResourceManager.GetString("MovingAverageFitCommand_ResultX", resourceCulture);
            }
        }
        
        internal static string MovingAverageFitCommand_WindowSize {
            get {
                return ResourceManager.GetString("MovingAverageFitCommand_WindowSize", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_InputE {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_InputE", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_InputI {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_InputI", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_InputT {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_InputT", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_KurtosisE {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_KurtosisE", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_KurtosisI {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_KurtosisI", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_LocalizationIndex {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_LocalizationIndex", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_NoiseAnalysisMethod {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_NoiseAnalysisMethod", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_NoiseResistance {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_NoiseResistance", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_NrOfMemsCoefficients {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_NrOfMemsCoefficients", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_OutputE {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_OutputE", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_OutputF {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_OutputF", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_OutputI {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_OutputI", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_OutputZ {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_OutputZ", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_SkewnessE {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_SkewnessE", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_SkewnessI {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_SkewnessI", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_SubtractBaseline {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_SubtractBaseline", resourceCulture);
            }
        }
        
        internal static string NoiseAnalysisCommand_WindowFunction {
            get {
                return ResourceManager.GetString("NoiseAnalysisCommand_WindowFunction", resourceCulture);
            }
        }
        
        internal static string NormalPulse {
            get {
                return ResourceManager.GetString("NormalPulse", resourceCulture);
            }
        }
        
        internal static string NormalPulse_Calcnormpulse1SetpointApplied {
            get {
                return ResourceManager.GetString("NormalPulse_Calcnormpulse1SetpointApplied", resourceCulture);
            }
        }
        
        internal static string NormalPulse_PulseTime {
            get {
                return ResourceManager.GetString("NormalPulse_PulseTime", resourceCulture);
            }
        }
        
        internal static string NrOfSignificants {
            get {
                return ResourceManager.GetString("NrOfSignificants", resourceCulture);
            }
        }
        
        internal static string Options {
            get {
                return ResourceManager.GetString("Options", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand {
            get {
                return ResourceManager.GetString("PeakSearchCommand", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_Area {
            get {
                return ResourceManager.GetString("PeakSearchCommand_Area", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_BaseEnd {
            get {
                return ResourceManager.GetString("PeakSearchCommand_BaseEnd", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_BaseStart {
            get {
                return ResourceManager.GetString("PeakSearchCommand_BaseStart", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_BaseType {
            get {
                return ResourceManager.GetString("PeakSearchCommand_BaseType", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_Derivative {
            get {
                return ResourceManager.GetString("PeakSearchCommand_Derivative", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_EndX {
            get {
                return ResourceManager.GetString("PeakSearchCommand_EndX", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_Height {
            get {
                return ResourceManager.GetString("PeakSearchCommand_Height", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_InputX {
            get {
                return ResourceManager.GetString("PeakSearchCommand_InputX", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_InputY {
            get {
                return ResourceManager.GetString("PeakSearchCommand_InputY", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_MinimumHeight {
            get {
                return ResourceManager.GetString("PeakSearchCommand_MinimumHeight", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_MinimumWidth {
            get {
                return ResourceManager.GetString("PeakSearchCommand_MinimumWidth", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_PeakType {
            get {
                return ResourceManager.GetString("PeakSearchCommand_PeakType", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_Position {
            get {
                return ResourceManager.GetString("PeakSearchCommand_Position", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_SearchMode {
            get {
                return ResourceManager.GetString("PeakSearchCommand_SearchMode", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_StartX {
            get {
                return ResourceManager.GetString("PeakSearchCommand_StartX", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_TopHalfTopDifference {
            get {
                return ResourceManager.GetString("PeakSearchCommand_TopHalfTopDifference", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_WidthHalfHeight {
            get {
                return ResourceManager.GetString("PeakSearchCommand_WidthHalfHeight", resourceCulture);
            }
        }
        
        internal static string PeakSearchCommand_WindowNrOfPoints {
            get {
                return ResourceManager.GetString("PeakSearchCommand_WindowNrOfPoints", resourceCulture);
            }
        }
        
        internal static string PlotsAccuracy {
            get {
                return ResourceManager.GetString("PlotsAccuracy", resourceCulture);
            }
        }
        
        internal static string PlotsAllFraData {
            get {
                return ResourceManager.GetString("PlotsAllFraData", resourceCulture);
            }
        }
        
        internal static string PlotsBodeModulus {
            get {
                return ResourceManager.GetString("PlotsBodeModulus", resourceCulture);
            }
        }
        
        internal static string PlotsBodePhase {
            get {
                return ResourceManager.GetString("PlotsBodePhase", resourceCulture);
            }
        }
        
        internal static string PlotsCalcLevich {
            get {
                return ResourceManager.GetString("PlotsCalcLevich", resourceCulture);
            }
        }
        
        internal static string PlotsdeltaIvsE {
            get {
                return ResourceManager.GetString("PlotsdeltaIvsE", resourceCulture);
            }
        }
        
        internal static string PlotsDerivative {
            get {
                return ResourceManager.GetString("PlotsDerivative", resourceCulture);
            }
        }
        
        internal static string PlotsEacvst {
            get {
                return ResourceManager.GetString("PlotsEacvst", resourceCulture);
            }
        }
        
        internal static string PlotsEcnEpsd {
            get {
                return ResourceManager.GetString("PlotsEcnEpsd", resourceCulture);
            }
        }
        
        internal static string PlotsEcnImp {
            get {
                return ResourceManager.GetString("PlotsEcnImp", resourceCulture);
            }
        }
        
        internal static string PlotsEcnIpsd {
            get {
                return ResourceManager.GetString("PlotsEcnIpsd", resourceCulture);
            }
        }
        
        internal static string PlotsEpsilon {
            get {
                return ResourceManager.GetString("PlotsEpsilon", resourceCulture);
            }
        }
        
        internal static string PlotsEresvst {
            get {
                return ResourceManager.GetString("PlotsEresvst", resourceCulture);
            }
        }
        
        internal static string PlotsEvsI {
            get {
                return ResourceManager.GetString("PlotsEvsI", resourceCulture);
            }
        }
        
        internal static string PlotsEvsLogi {
            get {
                return ResourceManager.GetString("PlotsEvsLogi", resourceCulture);
            }
        }
        
        internal static string PlotsEvsP {
            get {
                return ResourceManager.GetString("PlotsEvsP", resourceCulture);
            }
        }
        
        internal static string PlotsEvsR {
            get {
                return ResourceManager.GetString("PlotsEvsR", resourceCulture);
            }
        }
        
        internal static string PlotsEvst {
            get {
                return ResourceManager.GetString("PlotsEvst", resourceCulture);
            }
        }
        
        internal static string PlotsFft {
            get {
                return ResourceManager.GetString("PlotsFft", resourceCulture);
            }
        }
        
        internal static string PlotsFftSmooth {
            get {
                return ResourceManager.GetString("PlotsFftSmooth", resourceCulture);
            }
        }
        
        internal static string PlotsFraGeoCap {
            get {
                return ResourceManager.GetString("PlotsFraGeoCap", resourceCulture);
            }
        }
        
        internal static string PlotsFraRs {
            get {
                return ResourceManager.GetString("PlotsFraRs", resourceCulture);
            }
        }
        
        internal static string PlotsFreqvsE {
            get {
                return ResourceManager.GetString("PlotsFreqvsE", resourceCulture);
            }
        }
        
        internal static string PlotsIacvsE {
            get {
                return ResourceManager.GetString("PlotsIacvsE", resourceCulture);
            }
        }
        
        internal static string PlotsIacvst {
            get {
                return ResourceManager.GetString("PlotsIacvst", resourceCulture);
            }
        }
        
        internal static string PlotsIintvsE {
            get {
                return ResourceManager.GetString("PlotsIintvsE", resourceCulture);
            }
        }
        
        internal static string PlotsIivsE {
            get {
                return ResourceManager.GetString("PlotsIivsE", resourceCulture);
            }
        }
        
        internal static string PlotsIMPS {
            get {
                return ResourceManager.GetString("PlotsIMPS", resourceCulture);
            }
        }
        
        internal static string PlotsIntegrate {
            get {
                return ResourceManager.GetString("PlotsIntegrate", resourceCulture);
            }
        }
        
        internal static string PlotsIresvst {
            get {
                return ResourceManager.GetString("PlotsIresvst", resourceCulture);
            }
        }
        
        internal static string PlotsIrvsE {
            get {
                return ResourceManager.GetString("PlotsIrvsE", resourceCulture);
            }
        }
        
        internal static string PlotsIvsE {
            get {
                return ResourceManager.GetString("PlotsIvsE", resourceCulture);
            }
        }
        
        internal static string PlotsIvsP {
            get {
                return ResourceManager.GetString("PlotsIvsP", resourceCulture);
            }
        }
        
        internal static string PlotsIvsR {
            get {
                return ResourceManager.GetString("PlotsIvsR", resourceCulture);
            }
        }
        
        internal static string PlotsIvst {
            get {
                return ResourceManager.GetString("PlotsIvst", resourceCulture);
            }
        }
        
        internal static string PlotsIWE2vsE {
            get {
                return ResourceManager.GetString("PlotsIWE2vsE", resourceCulture);
            }
        }
        
        internal static string PlotsKouteckyLevich {
            get {
                return ResourceManager.GetString("PlotsKouteckyLevich", resourceCulture);
            }
        }
        
        internal static string PlotsLevich {
            get {
                return ResourceManager.GetString("PlotsLevich", resourceCulture);
            }
        }
        
        internal static string PlotsLevichSelCurrent {
            get {
                return ResourceManager.GetString("PlotsLevichSelCurrent", resourceCulture);
            }
        }
        
        internal static string PlotsLissajous {
            get {
                return ResourceManager.GetString("PlotsLissajous", resourceCulture);
            }
        }
        
        internal static string PlotsLogEvsLogt {
            get {
                return ResourceManager.GetString("PlotsLogEvsLogt", resourceCulture);
            }
        }
        
        internal static string PlotsLogivsE {
            get {
                return ResourceManager.GetString("PlotsLogivsE", resourceCulture);
            }
        }
        
        internal static string PlotsLogIvsLogt {
            get {
                return ResourceManager.GetString("PlotsLogIvsLogt", resourceCulture);
            }
        }
        
        internal static string PlotsMottCp {
            get {
                return ResourceManager.GetString("PlotsMottCp", resourceCulture);
            }
        }
        
        internal static string PlotsMottCs {
            get {
                return ResourceManager.GetString("PlotsMottCs", resourceCulture);
            }
        }
        
        internal static string PlotsNyquist {
            get {
                return ResourceManager.GetString("PlotsNyquist", resourceCulture);
            }
        }
        
        internal static string PlotsNyquistAdmittance {
            get {
                return ResourceManager.GetString("PlotsNyquistAdmittance", resourceCulture);
            }
        }
        
        internal static string PlotsPower {
            get {
                return ResourceManager.GetString("PlotsPower", resourceCulture);
            }
        }
        
        internal static string PlotsPvst {
            get {
                return ResourceManager.GetString("PlotsPvst", resourceCulture);
            }
        }
        
        internal static string PlotsQvsE {
            get {
                return ResourceManager.GetString("PlotsQvsE", resourceCulture);
            }
        }
        
        internal static string PlotsQvst {
            get {
                return ResourceManager.GetString("PlotsQvst", resourceCulture);
            }
        }
        
        internal static string PlotsRagone {
            get {
                return ResourceManager.GetString("PlotsRagone", resourceCulture);
            }
        }
        
        internal static string PlotsResidual {
            get {
                return ResourceManager.GetString("PlotsResidual", resourceCulture);
            }
        }
        
        internal static string PlotsResidualImaginary {
            get {
                return ResourceManager.GetString("PlotsResidualImaginary", resourceCulture);
            }
        }
        
        internal static string PlotsResidualReal {
            get {
                return ResourceManager.GetString("PlotsResidualReal", resourceCulture);
            }
        }
        
        internal static string PlotsRvst {
            get {
                return ResourceManager.GetString("PlotsRvst", resourceCulture);
            }
        }
        
        internal static string PlotsSGSmooth {
            get {
                return ResourceManager.GetString("PlotsSGSmooth", resourceCulture);
            }
        }
        
        internal static string PlotsValuesVsWavelength {
            get {
                return ResourceManager.GetString("PlotsValuesVsWavelength", resourceCulture);
            }
        }
        
        internal static string PlotsYivsE {
            get {
                return ResourceManager.GetString("PlotsYivsE", resourceCulture);
            }
        }
        
        internal static string PlotsYrvsE {
            get {
                return ResourceManager.GetString("PlotsYrvsE", resourceCulture);
            }
        }
        
        internal static string PlotsYvsE {
            get {
                return ResourceManager.GetString("PlotsYvsE", resourceCulture);
            }
        }
        
        internal static string PolynomialFixedOrderFitCommand {
            get {
                return ResourceManager.GetString("PolynomialFixedOrderFitCommand", resourceCulture);
            }
        }
        
        internal static string PolynomialFixedOrderFitCommand_CorrectedY {
            get {
                return ResourceManager.GetString("PolynomialFixedOrderFitCommand_CorrectedY", resourceCulture);
            }
        }
        
        internal static string PolynomialFixedOrderFitCommand_FittedY {
            get {
                return ResourceManager.GetString("PolynomialFixedOrderFitCommand_FittedY", resourceCulture);
            }
        }
        
        internal static string PolynomialFixedOrderFitCommand_PointSelectionStyle {
            get {
                return ResourceManager.GetString("PolynomialFixedOrderFitCommand_PointSelectionStyle", resourceCulture);
            }
        }
        
        internal static string PolynomialFixedOrderFitCommand_PolynomialFixedOrder {
            get {
                return ResourceManager.GetString("PolynomialFixedOrderFitCommand_PolynomialFixedOrder", resourceCulture);
            }
        }
        
        internal static string PolynomialFixedOrderFitCommand_ResultX {
            get {
                return ResourceManager.GetString("PolynomialFixedOrderFitCommand_ResultX", resourceCulture);
            }
        }
        
        internal static string PolynomialFixedOrderFitCommand_X {
            get {
                return ResourceManager.GetString("PolynomialFixedOrderFitCommand_X", resourceCulture);
            }
        }
        
        internal static string PolynomialFixedOrderFitCommand_Y {
            get {
                return ResourceManager.GetString("PolynomialFixedOrderFitCommand_Y", resourceCulture);
            }
        }
        
        internal static string PolynomialMaxOrderFitCommand {
            get {
                return ResourceManager.GetString("PolynomialMaxOrderFitCommand", resourceCulture);
            }
        }
        
        internal static string PolynomialMaxOrderFitCommand_CorrectedY {
            get {
                return ResourceManager.GetString("PolynomialMaxOrderFitCommand_CorrectedY", resourceCulture);
            }
        }
        
        internal static string PolynomialMaxOrderFitCommand_FittedY {
            get {
                return ResourceManager.GetString("PolynomialMaxOrderFitCommand_FittedY", resourceCulture);
            }
        }
        
        internal static string PolynomialMaxOrderFitCommand_PointSelectionStyle {
            get {
                return ResourceManager.GetString("PolynomialMaxOrderFitCommand_PointSelectionStyle", resourceCulture);
            }
        }
        
        internal static string PolynomialMaxOrderFitCommand_PolynomialMaximumOrder {
            get {
                return ResourceManager.GetString("PolynomialMaxOrderFitCommand_PolynomialMaximumOrder", resourceCulture);
            }
        }
        
        internal static string PolynomialMaxOrderFitCommand_ResultX {
            get {
                return ResourceManager.GetString("PolynomialMaxOrderFitCommand_ResultX", resourceCulture);
            }
        }
        
        internal static string PolynomialMaxOrderFitCommand_X {
            get {
                return ResourceManager.GetString("PolynomialMaxOrderFitCommand_X", resourceCulture);
            }
        }
        
        internal static string PolynomialMaxOrderFitCommand_Y {
            get {
                return ResourceManager.GetString("PolynomialMaxOrderFitCommand_Y", resourceCulture);
            }
        }
        
        internal static string PotentialBIPOT {
            get {
                return ResourceManager.GetString("PotentialBIPOT", resourceCulture);
            }
        }
        
        internal static string PotentialBIPOT_Channel {
            get {
                return ResourceManager.GetString("PotentialBIPOT_Channel", resourceCulture);
            }
        }
        
        internal static string PotentialBIPOT_Value {
            get {
                return ResourceManager.GetString("PotentialBIPOT_Value", resourceCulture);
            }
        }
        
        internal static string PotentialScanData {
            get {
                return ResourceManager.GetString("PotentialScanData", resourceCulture);
            }
        }
        
        internal static string PxMeasTemp {
            get {
                return ResourceManager.GetString("PxMeasTemp", resourceCulture);
            }
        }
        
        internal static string PxMeasTemp_MeasTemp {
            get {
                return ResourceManager.GetString("PxMeasTemp_MeasTemp", resourceCulture);
            }
        }
        
        internal static string SampledDC {
            get {
                return ResourceManager.GetString("SampledDC", resourceCulture);
            }
        }
        
        internal static string SampledDC_CalcSetpointApplied {
            get {
                return ResourceManager.GetString("SampledDC_CalcSetpointApplied", resourceCulture);
            }
        }
        
        internal static string SampleProcessor_DeviceName {
            get {
                return ResourceManager.GetString("SampleProcessor_DeviceName", resourceCulture);
            }
        }
        
        internal static string SampleProcessor_DeviceType {
            get {
                return ResourceManager.GetString("SampleProcessor_DeviceType", resourceCulture);
            }
        }
        
        internal static string SampleProcessor_Response {
            get {
                return ResourceManager.GetString("SampleProcessor_Response", resourceCulture);
            }
        }
        
        internal static string SampleProcessor_Settings {
            get {
                return ResourceManager.GetString("SampleProcessor_Settings", resourceCulture);
            }
        }
        
        internal static string SampleProcessor_Special {
            get {
                return ResourceManager.GetString("SampleProcessor_Special", resourceCulture);
            }
        }
        
        internal static string SampleProcessorClose {
            get {
                return ResourceManager.GetString("SampleProcessorClose", resourceCulture);
            }
        }
        
        internal static string SampleProcessorInitialize {
            get {
                return ResourceManager.GetString("SampleProcessorInitialize", resourceCulture);
            }
        }
        
        internal static string SampleProcessorInject {
            get {
                return ResourceManager.GetString("SampleProcessorInject", resourceCulture);
            }
        }
        
        internal static string SampleProcessorInject_Value {
            get {
                return ResourceManager.GetString("SampleProcessorInject_Value", resourceCulture);
            }
        }
        
        internal static string SampleProcessorLift {
            get {
                return ResourceManager.GetString("SampleProcessorLift", resourceCulture);
            }
        }
        
        internal static string SampleProcessorLift_0 {
            get {
                return ResourceManager.GetString("SampleProcessorLift_0", resourceCulture);
            }
        }
        
        internal static string SampleProcessorLift_1 {
            get {
                return ResourceManager.GetString("SampleProcessorLift_1", resourceCulture);
            }
        }
        
        internal static string SampleProcessorMove {
            get {
                return ResourceManager.GetString("SampleProcessorMove", resourceCulture);
            }
        }
        
        internal static string SampleProcessorMove_0 {
            get {
                return ResourceManager.GetString("SampleProcessorMove_0", resourceCulture);
            }
        }
        
        internal static string SampleProcessorMove_1 {
            get {
                return ResourceManager.GetString("SampleProcessorMove_1", resourceCulture);
            }
        }
        
        internal static string SampleProcessorPerPump {
            get {
                return ResourceManager.GetString("SampleProcessorPerPump", resourceCulture);
            }
        }
        
        internal static string SampleProcessorPerPump_Value {
            get {
                return ResourceManager.GetString("SampleProcessorPerPump_Value", resourceCulture);
            }
        }
        
        internal static string SampleProcessorPump {
            get {
                return ResourceManager.GetString("SampleProcessorPump", resourceCulture);
            }
        }
        
        internal static string SampleProcessorPump_0 {
            get {
                return ResourceManager.GetString("SampleProcessorPump_0", resourceCulture);
            }
        }
        
        internal static string SampleProcessorPump_1 {
            get {
                return ResourceManager.GetString("SampleProcessorPump_1", resourceCulture);
            }
        }
        
        internal static string SampleProcessorStir {
            get {
                return ResourceManager.GetString("SampleProcessorStir", resourceCulture);
            }
        }
        
        internal static string SampleProcessorStir_0 {
            get {
                return ResourceManager.GetString("SampleProcessorStir_0", resourceCulture);
            }
        }
        
        internal static string SampleProcessorStir_1 {
            get {
                return ResourceManager.GetString("SampleProcessorStir_1", resourceCulture);
            }
        }
        
        internal static string SampleProcessorSwing {
            get {
                return ResourceManager.GetString("SampleProcessorSwing", resourceCulture);
            }
        }
        
        internal static string SampleProcessorSwing_0 {
            get {
                return ResourceManager.GetString("SampleProcessorSwing_0", resourceCulture);
            }
        }
        
        internal static string SampleProcessorSwing_1 {
            get {
                return ResourceManager.GetString("SampleProcessorSwing_1", resourceCulture);
            }
        }
        
        internal static string SampleProcessorValve {
            get {
                return ResourceManager.GetString("SampleProcessorValve", resourceCulture);
            }
        }
        
        internal static string SampleProcessorValve_0 {
            get {
                return ResourceManager.GetString("SampleProcessorValve_0", resourceCulture);
            }
        }
        
        internal static string SampleProcessorValve_1 {
            get {
                return ResourceManager.GetString("SampleProcessorValve_1", resourceCulture);
            }
        }
        
        internal static string ScanSelector {
            get {
                return ResourceManager.GetString("ScanSelector", resourceCulture);
            }
        }
        
        internal static string ScanSelector_Boundaries {
            get {
                return ResourceManager.GetString("ScanSelector_Boundaries", resourceCulture);
            }
        }
        
        internal static string ScanSelector_Source {
            get {
                return ResourceManager.GetString("ScanSelector_Source", resourceCulture);
            }
        }
        
        internal static string SelectedPoints {
            get {
                return ResourceManager.GetString("SelectedPoints", resourceCulture);
            }
        }
        
        internal static string SelectedTafelPoints {
            get {
                return ResourceManager.GetString("SelectedTafelPoints", resourceCulture);
            }
        }
        
        internal static string SignalBuilderCommand {
            get {
                return ResourceManager.GetString("SignalBuilderCommand", resourceCulture);
            }
        }
        
        internal static string SignalSetCommand {
            get {
                return ResourceManager.GetString("SignalSetCommand", resourceCulture);
            }
        }
        
        internal static string SignalSetCommand_IsRealtimePlot {
            get {
                return ResourceManager.GetString("SignalSetCommand_IsRealtimePlot", resourceCulture);
            }
        }
        
        internal static string SignalSetCommand_RealtimePlot {
            get {
                return ResourceManager.GetString("SignalSetCommand_RealtimePlot", resourceCulture);
            }
        }
        
        internal static string SignalSetCommand_X {
            get {
                return ResourceManager.GetString("SignalSetCommand_X", resourceCulture);
            }
        }
        
        internal static string SignalSetCommand_Y {
            get {
                return ResourceManager.GetString("SignalSetCommand_Y", resourceCulture);
            }
        }
        
        internal static string SignalSetCommand_Z {
            get {
                return ResourceManager.GetString("SignalSetCommand_Z", resourceCulture);
            }
        }
        
        internal static string SignalWindowerCommand {
            get {
                return ResourceManager.GetString("SignalWindowerCommand", resourceCulture);
            }
        }
        
        internal static string SignalWindowerCommand_Boundaries {
            get {
                return ResourceManager.GetString("SignalWindowerCommand_Boundaries", resourceCulture);
            }
        }
        
        internal static string SignalWindowerCommand_Source {
            get {
                return ResourceManager.GetString("SignalWindowerCommand_Source", resourceCulture);
            }
        }
        
        internal static string SMTPMailCommand {
            get {
                return ResourceManager.GetString("SMTPMailCommand", resourceCulture);
            }
        }
        
        internal static string SMTPMailCommand_Body {
            get {
                return ResourceManager.GetString("SMTPMailCommand_Body", resourceCulture);
            }
        }
        
        internal static string SMTPMailCommand_From {
            get {
                return ResourceManager.GetString("SMTPMailCommand_From", resourceCulture);
            }
        }
        
        internal static string SMTPMailCommand_Host {
            get {
                return ResourceManager.GetString("SMTPMailCommand_Host", resourceCulture);
            }
        }
        
        internal static string SMTPMailCommand_Subject {
            get {
                return ResourceManager.GetString("SMTPMailCommand_Subject", resourceCulture);
            }
        }
        
        internal static string SMTPMailCommand_To {
            get {
                return ResourceManager.GetString("SMTPMailCommand_To", resourceCulture);
            }
        }
        
        internal static string SquareWave {
            get {
                return ResourceManager.GetString("SquareWave", resourceCulture);
            }
        }
        
        internal static string SquareWave_CalcSetpointApplied {
            get {
                return ResourceManager.GetString("SquareWave_CalcSetpointApplied", resourceCulture);
            }
        }
        
        internal static string SquareWave_Frequency {
            get {
                return ResourceManager.GetString("SquareWave_Frequency", resourceCulture);
            }
        }
        
        internal static string SquareWave_PulseValue {
            get {
                return ResourceManager.GetString("SquareWave_PulseValue", resourceCulture);
            }
        }
        
        internal static string Stirrer_DeviceName {
            get {
                return ResourceManager.GetString("Stirrer_DeviceName", resourceCulture);
            }
        }
        
        internal static string Stirrer_DeviceType {
            get {
                return ResourceManager.GetString("Stirrer_DeviceType", resourceCulture);
            }
        }
        
        internal static string Stirrer_Input {
            get {
                return ResourceManager.GetString("Stirrer_Input", resourceCulture);
            }
        }
        
        internal static string Stirrer_Response {
            get {
                return ResourceManager.GetString("Stirrer_Response", resourceCulture);
            }
        }
        
        internal static string Stirrer_Settings {
            get {
                return ResourceManager.GetString("Stirrer_Settings", resourceCulture);
            }
        }
        
        internal static string Stirrer_Special {
            get {
                return ResourceManager.GetString("Stirrer_Special", resourceCulture);
            }
        }
        
        internal static string StirrerClose {
            get {
                return ResourceManager.GetString("StirrerClose", resourceCulture);
            }
        }
        
        internal static string StirrerInitialize {
            get {
                return ResourceManager.GetString("StirrerInitialize", resourceCulture);
            }
        }
        
        internal static string StirrerSpeed {
            get {
                return ResourceManager.GetString("StirrerSpeed", resourceCulture);
            }
        }
        
        internal static string TextParserCommand {
            get {
                return ResourceManager.GetString("TextParserCommand", resourceCulture);
            }
        }
        
        internal static string TextParserCommand_Format {
            get {
                return ResourceManager.GetString("TextParserCommand_Format", resourceCulture);
            }
        }
        
        internal static string TextParserCommand_Value {
            get {
                return ResourceManager.GetString("TextParserCommand_Value", resourceCulture);
            }
        }
        
        internal static string VAPulse_BaseValue {
            get {
                return ResourceManager.GetString("VAPulse_BaseValue", resourceCulture);
            }
        }
        
        internal static string VAPulse_CalculatedNrOfPoints {
            get {
                return ResourceManager.GetString("VAPulse_CalculatedNrOfPoints", resourceCulture);
            }
        }
        
        internal static string VAPulse_IntervalTime {
            get {
                return ResourceManager.GetString("VAPulse_IntervalTime", resourceCulture);
            }
        }
        
        internal static string VAPulse_Sampler {
            get {
                return ResourceManager.GetString("VAPulse_Sampler", resourceCulture);
            }
        }
        
        internal static string VAPulse_ScanRate {
            get {
                return ResourceManager.GetString("VAPulse_ScanRate", resourceCulture);
            }
        }
        
        internal static string VAPulse_StartValue {
            get {
                return ResourceManager.GetString("VAPulse_StartValue", resourceCulture);
            }
        }
        
        internal static string VAPulse_Step {
            get {
                return ResourceManager.GetString("VAPulse_Step", resourceCulture);
            }
        }
        
        internal static string VAPulse_StopValue {
            get {
                return ResourceManager.GetString("VAPulse_StopValue", resourceCulture);
            }
        }
        
        internal static string WaitForDevice {
            get {
                return ResourceManager.GetString("WaitForDevice", resourceCulture);
            }
        }
        
        internal static string WaitForDevice_DeviceName {
            get {
                return ResourceManager.GetString("WaitForDevice_DeviceName", resourceCulture);
            }
        }
        
        internal static string WaitForDioTrigger {
            get {
                return ResourceManager.GetString("WaitForDioTrigger", resourceCulture);
            }
        }
        
        internal static string WaitForDioTrigger_Connector {
            get {
                return ResourceManager.GetString("WaitForDioTrigger_Connector", resourceCulture);
            }
        }
        
        internal static string WaitForDioTrigger_Mask {
            get {
                return ResourceManager.GetString("WaitForDioTrigger_Mask", resourceCulture);
            }
        }
        
        internal static string WaitForDioTrigger_Port {
            get {
                return ResourceManager.GetString("WaitForDioTrigger_Port", resourceCulture);
            }
        }
        
        internal static string WaitForDioTrigger_TimeLimit {
            get {
                return ResourceManager.GetString("WaitForDioTrigger_TimeLimit", resourceCulture);
            }
        }
        
        internal static string WaitForDioTrigger_TimeOut {
            get {
                return ResourceManager.GetString("WaitForDioTrigger_TimeOut", resourceCulture);
            }
        }
        
        internal static string WaitForRemoteInputs {
            get {
                return ResourceManager.GetString("WaitForRemoteInputs", resourceCulture);
            }
        }
        
        internal static string WaitForRemoteInputs_DeviceName {
            get {
                return ResourceManager.GetString("WaitForRemoteInputs_DeviceName", resourceCulture);
            }
        }
        
        internal static string WaitForRemoteInputs_Mask {
            get {
                return ResourceManager.GetString("WaitForRemoteInputs_Mask", resourceCulture);
            }
        }
        
        internal static string WaitForRemoteInputs_TimeLimit {
            get {
                return ResourceManager.GetString("WaitForRemoteInputs_TimeLimit", resourceCulture);
            }
        }
        
        internal static string WaitForRemoteInputs_TimeOut {
            get {
                return ResourceManager.GetString("WaitForRemoteInputs_TimeOut", resourceCulture);
            }
        }
    }
}
