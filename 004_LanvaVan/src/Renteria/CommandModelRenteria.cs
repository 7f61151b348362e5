/*
 * Walks a command tree depth-first and passes one shared sampler, or one shared option object, to
 * each command that supports it and is already flagged as global; commands without the flag keep
 * their own setting.
 */
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils;

namespace LanvaVan.Renteria
{
    public class CommandModelRenteria
    {
        public static void SetGlobalSampler(IExecCommand command, HEISampler sampler)
        {
            var globalSamplerSupport = command as IGlobalSamplerSupport;
            if(globalSamplerSupport != null && globalSamplerSupport.IsGlobalSampler)
            {
                globalSamplerSupport.SetSampler(sampler);
                globalSamplerSupport.IsGlobalSampler = true;
            }
            foreach (ICommand childCommand in command.Commands)
            {
                // The recursion reaches every descendant. A child that is not an IExecCommand
                // makes the cast throw InvalidCastException.
                SetGlobalSampler((IExecCommand)childCommand, sampler);
            }
        }

        public static void SetGlobalOptions(IExecCommand command, Options.HOption option)
        {
            var optionSupport = command as Renteria.IOptionSupport;
            if (optionSupport != null && optionSupport.IsGlobalOption)
            {
                optionSupport.SetOption(option);
                optionSupport.IsGlobalOption = true;
            }
            foreach (ICommand childCommand in command.Commands)
            {
                SetGlobalOptions((IExecCommand)childCommand, option);
            }
        }
    }
}
