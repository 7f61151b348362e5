/*
 * Declares a generic value-change delegate for sample processors and the contract for an external
 * device. The device is initialized and closed, exchanges string commands through Send and
 * Receive, can be aborted, and runs named special commands that ValidateSpecial can check first.
 */
using LanvaVan.Utils;
using LanvaVan.Utils.Datastore;
using System.Collections.Generic;

namespace LanvaVan.Communication.External
{
    public delegate void SampleProcessorValueChangeEventHandler<T>(object sender, SampleProcessorValueChangeEventArgs<T> e);


    public interface IExternalDevice
    {
        string Name{ get; }
        SettingsTable Settings{get;set;}
        List<string> Specials {get;}
        bool IsReady { get; }
	    bool ParallelOperation{ get; }

        void Initialize();
        void Close();
        int Send(string command);
        string Receive();
        void Abort();
        string Special(string special,string command);
	    string ValidateSpecial(string special,string command);

    }
}
