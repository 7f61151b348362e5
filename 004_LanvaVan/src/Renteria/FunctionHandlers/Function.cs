/*
 * Functions a handler can run. Autolab_WaitSec is marked obsolete as an error, so any code that
 * names it fails to compile; use Autolab_Wait instead.
 */
using System;

namespace LanvaVan.Renteria.FunctionHandlers
{
    public enum Function
    {
        Technique_CyclicVoltammerty_normal,
        Technique_CyclicVoltammerty_normal2,
        Technique_SquareWave_normal,
        Autolab_SetSetpoint,
        Autolab_SwitchCell,              
        [Obsolete("Use Autolab_Wait i.s.o Autolab_WaitSec",true)]
        Autolab_WaitSec,
        Autolab_Wait,
        Autolab_Sample,
        Dac164_SetVoltage
    }
}
