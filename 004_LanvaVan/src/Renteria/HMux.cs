/*
 * Host-side counterpart of the multiplexer embedded object: it creates the Mux through a function
 * call layer, resets its channel to 0 on initialization and reports itself with the Mux module
 * role. The nested descriptor exposes the channel as the single generic get/set value named
 * "Channel".
 */
namespace LanvaVan.Renteria
{
	using System;
	using LanvaVan.Renteria.Apk;
	using System.Collections.Generic;

	/// <summary>
	/// Handles the multiplexer on host side; mirrors the multiplexer settings for the embedded object.
	/// </summary>
	[Serializable()]
	public class HMux : HRenteriaModuleBase, IGetSetValueDescriptor
	{
		public GetSetValueDescriptor GetGetSetValueDescriptor()
		{
			return new MuxGetSetValueDescriptor(this);
		}

		public class MuxGetSetValueDescriptor : GetSetValueDescriptor
		{
			public class ValueNames
			{
				public const string Channel = "Channel";

				internal static List<string> GetSupportValueNames()
				{
					return new List<string> { Channel };
				}
			}

			public MuxGetSetValueDescriptor(HMux module)
				: base(module)
			{
			}

			private HMux HMux
			{
				get { return this.Target as HMux; }
			}

			public override GetSetValues GetSetValues()
			{
				GetSetValues gsvs = base.GetSetValues();
				// Channel is an Int32 value with default 0, tied to the embedded
				// Mux_GetSet_Channel ID.
				gsvs.Add(new GetSetValueInt32(this.HMux, (int)Mux.ValueId.Mux_GetSet_Channel, ValueNames.Channel, 0));
				return gsvs;
			}

			public override int GetValueID(string name)
			{
				if (name == MuxGetSetValueDescriptor.ValueNames.Channel)
				{
					return (int)Mux.ValueId.Mux_GetSet_Channel;
				}

				// Any other name maps to -1.
				return -1;
			}

			public override List<string> GetSupportValueNames()
			{
				return MuxGetSetValueDescriptor.ValueNames.GetSupportValueNames();
			}
		}

		/// <summary>
		/// Kept only on the host; nothing here writes it to the embedded Mux.
		/// </summary>
		int _maxNrOfChannels;

		#region construction
		public HMux()
			: this(0)
		{
		}

		public HMux(int index)
			: base(index)
		{
		}
		#endregion construction

		protected override EObjectBase CreateEmbeddedObject(FunctionCallLayer fcl)
		{
			return new Mux(fcl);
		}

		internal Mux Mux
		{
			get { return this.EObjectBase as Mux; }
		}

		protected override void OnInitialize()
		{
			// Every initialization puts the multiplexer back on channel 0.
			this.Mux.Channel = 0;
		}

		/// <summary>Returns the module role</summary>
		protected override ModuleRole GetModuleRole()
		{
			return ModuleRole.Mux;
		}

		/// <summary>Returns the autolab module corresponding to this object</summary>
		public override RenteriaModule RenteriaModule
		{
			get
			{
				return RenteriaModule.Mux;
			}
		}

		/// <summary>
		/// Gets or sets the number of channel provided by the MultiPlexer
		/// </summary>
		public int MaxNrOfChannels
		{
			get { return this._maxNrOfChannels; }
			set { this._maxNrOfChannels = value; }
		}
	}
}
