/*
 * Internal sub-technique codes numbered 1 to 5; no member has the value zero.
 */
namespace LanvaVan.Maths.Commands.Generators
{
    internal enum CV_SubTech { Normal = 0x1, Stationary = 0x2, Averaging = 0x3, CurrentIntegration = 0x4, SCANGEN = 0x5 }
}
