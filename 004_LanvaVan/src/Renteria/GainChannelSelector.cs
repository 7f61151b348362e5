/*
 * Adds a caller-chosen channel value of type TChannelSelect to the base selector; subclasses
 * supply the gains allowed for a channel and the channel number, and ItemRole combines both into a
 * label.
 */
using System;
using System.Collections.Generic;

namespace LanvaVan.Renteria
{
    [Serializable]
    public abstract class GainChannelSelector<TChannelSelect> : GainChannelSelector
    {
        protected GainChannelSelector(int driverChannel, int driverGain)
            : base(driverChannel, driverGain)
        {
        }

        private TChannelSelect _channelSelect;
        public TChannelSelect UserChannel
        {
            get { return _channelSelect; }
            set { _channelSelect = value; }
        }

        /// <summary>
        /// Uses whatever UserChannel was last assigned, so set it before calling.
        /// </summary>
        public List<GainSelectUser> AllowableGains()
        {
            return AllowableGains(UserChannel);
        }

        public abstract List<GainSelectUser> AllowableGains(TChannelSelect userChannel);

        public string ItemRole
        {
            // With ChannelNumber 3 and UserChannel printing as "A" this gives "Channel3.A".
            get { return string.Format("Channel{0}.{1}", ChannelNumber, UserChannel); }
        }

        protected abstract int ChannelNumber { get; }
    }
}
