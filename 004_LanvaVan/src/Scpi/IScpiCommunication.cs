/*
 * SCPI link contract: write a command, or write one and read its reply; Connect takes and returns
 * a link.
 */
using System.IO.Ports;

namespace LanvaVan.Scpi
{
    public delegate void CallBack();

    public interface IScpiCommunication
    {
        void WriteString(string writeString);
        string WriteStringResponse(string writeString);
        IScpiCommunication Connect(IScpiCommunication comm);
    }
}
