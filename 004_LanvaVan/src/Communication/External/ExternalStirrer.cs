/*
 * Declares a serializable stirrer type that adds nothing to its ExternalVelvivelOEM base.
 */
using System;
using System.IO.Ports;

namespace LanvaVan.Communication.External
{
    [Serializable()]
    class ExternalStirrer : ExternalVelvivelOEM
    {
        public ExternalStirrer()
        {
        }
    }
}
