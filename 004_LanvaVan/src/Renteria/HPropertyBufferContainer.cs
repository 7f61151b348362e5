/*
 * Keeps a set of host-side property buffers in step with an embedded buffer collection and with
 * the command parameters of an exec command. Adding, replacing, removing or clearing entries in
 * the buffer collection raises events. The handlers turn those events into command parameters,
 * derived calculated host buffers and, when connected, embedded buffer entries. The
 * property-to-parameter dictionary records which parameter belongs to which property so later
 * removals can find it. BufferProperties is the main entry point: it makes the collection match a
 * given property list and sizes each buffer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils.ComponentModel;

namespace LanvaVan.Renteria
{
	[Serializable()] 
	[TypeConverter(typeof(ExpandableNullObjectConverter))] 
	[Editor(typeof(PropertyBufferContainerEditorHelper), typeof(System.Drawing.Design.UITypeEditor))] 
	public class HPropertyBufferContainer : HObjectBase, System.Runtime.Serialization.IDeserializationCallback 
	{
		#region members

		/// <summary>
		/// Created lazily by the HPropertyBufferCollection getter; always assign it through that
		/// property so the collection event handlers are attached and detached.
		/// </summary>
		private HPropertyBufferCollection _propertyBufferCollection;

		/// <summary>
		/// List of CalculatedHostBuffers that must be updated based on ADIOM properties
		/// </summary>
		private readonly List<CalculatedHostBuffer> _calculatedHostBuffers = new List<CalculatedHostBuffer>();
		/// <summary>
		/// hash mapping where for each property a corresponding CommandParameter is added.
		/// </summary>
		private readonly Dictionary<HProperty, ICommandParameter> _propertyCPTable = new Dictionary<HProperty, ICommandParameter>();
		/// <summary>
		/// Set once by the constructor; when it is null, no command parameters are created or
		/// removed.
		/// </summary>
		private IExecCommand _command;

		#endregion

		/// <summary>
		/// Added to BufferSizeLimitConst for USB_IF040 and USB_IF050 processors in
		/// CalculateMaxNrOfElements.
		/// </summary>
		internal const Int32 BufferExtraIf040 = 60000000; // IF040 buffer has 64Mb, 1Mb is reserved by Comm, 11% should be added for data error correction by the IF040 over the 52MB network (50MB + 20%)
		internal const Int32 BufferSizeLimitConst = 1400000; // In bytes, about 260K points for SP, 400K*0.75=300K points for USB SP200

		/// <summary>
		/// Copied into the buffer parameters of existing buffers by UseCircularBuffers, and passed
		/// to CreateBufferParameter when BufferProperties creates new buffers.
		/// </summary>
		private Boolean _circularBuffers = true;
		/// <summary>
		/// Reset to the constant in OnDeserialization when it comes back as zero.
		/// </summary>
		private Int32 _bufferSizeLimit = BufferSizeLimitConst; // In bytes, about 260K points for SP, 400K*0.75=300K points for USB SP200

		internal HPropertyBufferContainer(IExecCommand command)
		{
			Command = command;
		}

		/// <summary>
		/// Creates the embedded collection and connects to it first, because AddHPropertyBuffer
		/// reads EPropertyBufferCollection, which is null until connected. It then creates or
		/// add-refs the embedded object of every existing host buffer and adds it, and returns the
		/// result of Release on the new embedded collection.
		/// </summary>
		public override Int32 CreateTheEmbObject(FunctionCallLayer fcl)
		{
			EPropertyBufferCollection epbc = EObjectFactory.CreateEPropertyBufferCollection(fcl);
			ConnectWithEmbObject(epbc);

			foreach (HPropertyBuffer hpb in HPropertyBufferCollection)
			{
				AddHPropertyBuffer(hpb);
			}
			return epbc.Release();
		}

		/// <summary>
		/// Detaches and releases each buffer's embedded counterpart before the base class releases
		/// this object's own connection.
		/// </summary>
		protected override void ReleaseSubComponents()
		{
			foreach (HPropertyBuffer hpb in HPropertyBufferCollection)
			{
				RemoveHPropertyBuffer(hpb);
			}
			base.ReleaseSubComponents();
		}

		public override void SyncEmbeddedToHost()
		{
			foreach (Object h in HPropertyBufferCollection)
			{
				((HPropertyBuffer) h).SyncEmbeddedToHost();
			}
			base.SyncEmbeddedToHost();
		}

		/// <summary>
		/// Forwards the index range unchanged to each buffer; unlike the parameterless overload, it
		/// does not call the base sync.
		/// </summary>
		public void SyncEmbeddedToHost(Int32 startIndex, Int32 nrofElements)
		{
			foreach (Object h in HPropertyBufferCollection)
			{
				((HPropertyBuffer) h).SyncEmbeddedToHost(startIndex, nrofElements);
			}
		}


		public override void SyncHostToEmbedded()
		{
			// The host count is reset to zero before each buffer pushes its state to the embedded
			// side.
			foreach (HPropertyBuffer hpb in HPropertyBufferCollection)
			{
				hpb.Count = 0;
				hpb.SyncHostToEmbedded();
			}
			base.SyncHostToEmbedded();
		}

		private String GetNameForCommandParameter(HProperty p)
		{
			return p.RoleUri;
		}

		/// <summary>
		/// Needs a live connection, because EPropertyBufferCollection is null when disconnected;
		/// callers check IsConnected first.
		/// </summary>
		private void RemoveHPropertyBuffer(HPropertyBuffer pb)
		{
			EPropertyBufferCollection.Remove(pb.EPropertyBuffer);
			pb.ReleaseConnection();
		}

		/// <summary>
		/// Creates the buffer's embedded object on the collection's own function call layer, or
		/// add-refs it if it exists, so that pb.EPropertyBuffer is valid before it is added.
		/// </summary>
		private void AddHPropertyBuffer(HPropertyBuffer pb)
		{
			pb.CreateOrAddRefEmbObject(EPropertyBufferCollection.FunctionCallLayer);
			EPropertyBufferCollection.Add(pb.EPropertyBuffer);
		}

		/// <summary>
		/// Matches by HCalcProperty equality and returns the first hit, or null.
		/// </summary>
		public CalculatedHostBuffer FindCalculatedHostBuffer(HCalcProperty cp)
		{
			if (_calculatedHostBuffers == null)
			{
				return null;
			}
			foreach (CalculatedHostBuffer chb in _calculatedHostBuffers)
			{
				if (cp.Equals(chb.HCalcProperty))
				{
					return chb;
				}
			}
			return null;
		}

		/// <summary>
		/// Can only change while disconnected, otherwise it throws; setting the current value does
		/// nothing, and a new value is pushed to the parameter of every buffer already present.
		/// </summary>
		public Boolean UseCircularBuffers
		{
			get
			{
				return _circularBuffers;
			}
			set
			{
				if (IsConnected)
				{
					throw new Exception("Cannot change buffer type when connected");
				}
				if (value == _circularBuffers)
				{
					return;
				}
				_circularBuffers = value;
				foreach (Object h in HPropertyBufferCollection)
				{
					((HPropertyBuffer) h).BufferParameter.IsCircular = value;
				}
			}
		}

		/// <summary>
		/// Null while disconnected, and also null if the connected embedded object is not an
		/// EPropertyBufferCollection.
		/// </summary>
		public EPropertyBufferCollection EPropertyBufferCollection
		{
			get
			{
				if (IsConnected == false)
				{
					return null;
				}

				return EObjectBase as EPropertyBufferCollection;
			}
		}

		public List<CalculatedHostBuffer> CalculatedHostBuffers
		{
			get
			{
				return _calculatedHostBuffers;
			}
		}

		public CalculatedHostBuffer FindCalculatedHostBuffer(HProperty p)
		{
			foreach (CalculatedHostBuffer chb in CalculatedHostBuffers)
			{
				if (chb.HCalcProperty != null && chb.HCalcProperty.Equals(p))
				{
					return chb;
				}
			}
			return null;
		}

		/// <summary>
		/// Matches by substring: the first calculated buffer whose property name contains the
		/// signal's enum name wins, so a longer name that contains it can match too.
		/// </summary>
		public CalculatedHostBuffer FindCalculatedHostBuffer(SystemSignal signal)
		{
			foreach (CalculatedHostBuffer chb in CalculatedHostBuffers)
			{
				if (chb.HCalcProperty != null && chb.HCalcProperty.Name.Contains(signal.ToString()))
				{
					return chb;
				}
			}
			return null;
		}

		/// <summary>
		/// Matches by object identity between the buffer's array and the parameter value, not by
		/// content; a null parameter gives null.
		/// </summary>
		public CalculatedHostBuffer FindCalculatedHostBuffer(ICommandParameter cp)
		{
			if (cp == null)
			{
				return null;
			}
			foreach (CalculatedHostBuffer chb in CalculatedHostBuffers)
			{
				if (ReferenceEquals(chb.ValueAsArray, cp.Value))
				{
					return chb;
				}
			}
			return null;
		}

		public HPropertyBufferCollection HPropertyBufferCollection
		{
			get
			{
				if (_propertyBufferCollection == null)
				{
					HPropertyBufferCollection = new HPropertyBufferCollection();
				}

				return _propertyBufferCollection;
			}
			// Unhooks the four handlers from the old collection before hooking them to the new
			// one, so events from a replaced collection no longer reach this container.
			private set
			{
				if (_propertyBufferCollection != null)
				{
					_propertyBufferCollection.InsertComplete -= BufferCollection_InsertComplete;
					_propertyBufferCollection.RemoveComplete -= BufferCollection_RemoveComplete;
					_propertyBufferCollection.Set -= BufferCollection_Set;
					_propertyBufferCollection.Clearing -= BufferCollection_Clearing;
				}

				_propertyBufferCollection = value;

				if (_propertyBufferCollection != null)
				{
					_propertyBufferCollection.InsertComplete += BufferCollection_InsertComplete;
					_propertyBufferCollection.RemoveComplete += BufferCollection_RemoveComplete;
					_propertyBufferCollection.Set += BufferCollection_Set;
					_propertyBufferCollection.Clearing += BufferCollection_Clearing;
				}
			}
		}

		/// <summary>
		/// Synchronizes all HPropertyBuffers to the size of the shortest one.
		/// These may easily differ as after an unexpected buffer full during sampling only the 'triggering' buffer is actually filled. 
		/// Properties should therefore be bufferred with the ***Buffer property
		/// </summary>
		public Int32 GlobalBufferSize
		{
			// Returns the smallest required size among the buffers; for example, sizes 500 and 300
			// give 300, and an empty collection gives 0 instead of Int32.MaxValue.
			get
			{
				if (HPropertyBufferCollection.Count == 0)
				{
					return 0;
				}
				Int32 min = Int32.MaxValue;
				foreach (HPropertyBuffer hb in HPropertyBufferCollection)
				{
					min = Math.Min(min, hb.BufferParameter.SizeRequired);
				}
				return min;
			}
			set
			{
				// Forces every buffer to the same required size and sets its SetRequiredSize flag.
				foreach (HPropertyBuffer hb in HPropertyBufferCollection)
				{
					hb.BufferParameter.SetRequiredSize = true;
					hb.BufferParameter.SizeRequired = value;
				}
			}
		}

		/// <summary>
		/// Adds up the element size of one data point over all buffers, plus the caller's external
		/// size.
		/// </summary>
		private Int32 CalcAllDataPointsize(Int32 externalBuffersDatapointSize)
		{
			Int32 result = externalBuffersDatapointSize;
			foreach (HPropertyBuffer hb in HPropertyBufferCollection)
			{
				result += hb.BufferParameter.SizeOfElement;
			}
			return result;
		}

		/// <summary>
		/// Divides the byte budget by the bytes per data point. For example, element sizes 8 and 4
		/// with an external size of 2 give 14 bytes. USB_IF030 then gives 1400000 / 14 = 100000
		/// points, and USB_IF040 gives 61400000 / 14 = 4385714 points after integer division. A
		/// total size of zero returns 0 instead of dividing.
		/// </summary>
		internal Int32 CalculateMaxNrOfElements(Int32 externalBuffersDatapointSize = 0, ProcessorType processor = ProcessorType.USB_IF030)
		{
			Int32 totalSize = CalcAllDataPointsize(externalBuffersDatapointSize);
			if (totalSize == 0)
			{
				return 0;
			}
			return (processor == ProcessorType.USB_IF040 || processor == ProcessorType.USB_IF050 ? BufferSizeLimitConst + BufferExtraIf040 : BufferSizeLimitConst) / totalSize ;
		}

		public void TrimBufferSizes(Int32 requiredSize)
		{
			foreach (CalculatedHostBuffer chb in CalculatedHostBuffers)
			{
				chb.TrimBuffer(requiredSize);
			}
		}

		private void BufferCollection_InsertComplete(Object sender, CollectionEventArgs e)
		{
			OnAddPropertyBuffer((HPropertyBuffer) e.Value);
		}

		/// <summary>
		/// The type tests run in order, so a property of type HCalcEmbeddedProperty goes to its own
		/// branch before the HRawProperty test. Any other property becomes a calculated-property
		/// parameter. The embedded side is only updated while connected; CreateTheEmbObject adds
		/// the buffers later otherwise.
		/// </summary>
		private void OnAddPropertyBuffer(HPropertyBuffer pb)
		{
			if (pb.HProperty is HCalcEmbeddedProperty)
			{
				CalculatedHostBuffer newCHB = new CalculatedHostBuffer(pb.HProperty as HCalcProperty, pb.BufferParameter);
				AddCalculatedHostbuffer(newCHB);
			}
			else if (pb.HProperty is HRawProperty)
			{
				OnAddRawPropertyBuffer(pb);
			}
			else
			{
				OnAddCalcPropertyBuffer(pb);
			}
			if (IsConnected == false)
			{
				return;
			}

			AddHPropertyBuffer(pb);
		}

		private void OnAddCalcPropertyBuffer(HPropertyBuffer pb)
		{
			ICommandParameter commandParameter = CreateCommandParameterFromCalcPropertyBuffer(pb);
			AddToDataArrays13(pb.HProperty, commandParameter);
		}


		/// <summary>
		/// A raw property gets its own parameter; if it also has a calculated property, a
		/// calculated host buffer is built over the same buffer parameter, and that gets a second
		/// parameter.
		/// </summary>
		private void OnAddRawPropertyBuffer(HPropertyBuffer pb)
		{
			HRawProperty hrp = pb.HProperty as HRawProperty;
			if (hrp != null)
			{
				AddRawPropertyToDataArrays(pb);
			}
			HCalcProperty hcp = hrp.CalcProperty;
			if (hcp != null)
			{
				CalculatedHostBuffer chb = new CalculatedHostBuffer(hcp, pb.BufferParameter);
				AddCalculatedHostbuffer(chb);
			}
		}

		private void AddRawPropertyToDataArrays(HPropertyBuffer pb)
		{
			ICommandParameter commandParameter = CreateCommandParameterFromRawPropertyBuffer(pb);
			AddToDataArrays13(pb.HProperty, commandParameter);
		}

		/// <summary>
		/// The buffer joins the list even when no command exists; the returned parameter is created
		/// in both cases but only registered when Command and its parameter list are present.
		/// </summary>
		public ICommandParameter AddCalculatedHostbuffer(CalculatedHostBuffer chb)
		{
			_calculatedHostBuffers.Add(chb);
			CommandParameterDataArray commandParameter = CreateCommandParameterFromCalculatedHostBuffer(chb);
			AddToDataArrays13(chb.HCalcProperty, commandParameter);
			return commandParameter;
		}

		/// <summary>
		/// With a property, removal goes through the dictionary-based path; without one, the
		/// parameter is looked up in the command's list by the buffer's own parameter name.
		/// </summary>
		public void RemoveCalculatedHostbuffer(CalculatedHostBuffer chb)
		{
			_calculatedHostBuffers.Remove(chb);
			if (chb.HCalcProperty != null )
			{
				OnCalcPropertyBufferRemoved(chb.HCalcProperty);
			}
			else if (Command != null && Command.CommandParameters13 != null)
			{
				String name = chb.GetNameForCommandParameter();
				Command.CommandParameters13.Contains(name);
				Command.CommandParameters13.Remove(Command.CommandParameters13[name]);
			}
		}

		private CommandParameterDataArray CreateCommandParameterFromCalculatedHostBuffer(CalculatedHostBuffer hb)
		{
			// Wraps the calculated buffer's array, which is the same array that the
			// FindCalculatedHostBuffer(ICommandParameter) overload compares by reference.
			return new CommandParameterDataArray(hb.GetNameForCommandParameter(), new ParameterObject(hb.ValueAsArray), IParameterDirection.Out, hb.GetUnit(), ParameterType.Signal)
			       	{
			       		Text = hb.GetDisplayText()
			       	};
		}

		/// <summary>
		/// For a raw property, it names the parameter after the linked calculated property; the
		/// display text still comes from the original buffer property. A missing property gives
		/// null.
		/// </summary>
		private ICommandParameter CreateCommandParameterFromCalcPropertyBuffer(HPropertyBuffer pb)
		{
			if (pb.HProperty == null)
			{
				return null;
			}
			HProperty prop = pb.HProperty;
			if (prop is HRawProperty)
			{
				prop = ((HRawProperty) prop).CalcProperty;
			}
			if (prop == null)
			{
				return null;
			}
			ICommandParameter result = new CommandParameterDataArray(GetNameForCommandParameter(prop), pb.BufferParameter, IParameterDirection.Out, ParameterType.Signal);
			HCalcProperty cp = prop as HCalcProperty;
			if (cp != null)
			{
				result.Unit = cp.Unit;
			}
			result.Text = ResourceText.GetDisplayName(pb.HProperty);
			return result;
		}

		private CommandParameterDataArray CreateCommandParameterFromRawPropertyBuffer(HPropertyBuffer pb)
		{
			// A raw parameter gets ParameterType.None, while calculated ones get Signal.
			return new CommandParameterDataArray(GetNameForCommandParameter(pb.HProperty), pb.BufferParameter, IParameterDirection.Out, ParameterType.None)
			       	{
			       		Text = ResourceText.GetDisplayName(pb.HProperty)
			       	};
		}

		private void BufferCollection_RemoveComplete(Object sender, CollectionEventArgs e)
		{
			OnRemovePropertyBuffer((HPropertyBuffer) e.Value);
		}

		/// <summary>
		/// Removes the raw parameter and any linked calculated parameter and host buffer first,
		/// then detaches the embedded buffer only while connected.
		/// </summary>
		private void OnRemovePropertyBuffer(HPropertyBuffer pb)
		{
			if (pb.HProperty is HRawProperty)
			{
				HRawProperty crp = pb.HProperty as HRawProperty;
				RemoveFromDataArrays13(crp);
				if (crp.CalcProperty != null)
				{
					OnCalcPropertyBufferRemoved(crp.CalcProperty);
				}
			}
			else
			{
				OnCalcPropertyBufferRemoved(pb.HProperty as HCalcProperty);
			}
			if (IsConnected == false)
			{
				return;
			}

			RemoveHPropertyBuffer(pb);
		}

		public Dictionary<HProperty, ICommandParameter> PropertyCommandParameterDictionary
		{
			get
			{
				return _propertyCPTable;
			}
		}

		/// <summary>
		/// Scans values linearly with Equals and returns the first key found, or null.
		/// </summary>
		public HProperty FindAssosiatedProperty(ICommandParameter cp)
		{
			foreach (KeyValuePair<HProperty, ICommandParameter> keyValuePair in PropertyCommandParameterDictionary)
			{
				if (keyValuePair.Value.Equals(cp))
				{
					return keyValuePair.Key;
				}
			}
			return null;
		}

		/// <summary>
		/// Registration needs both a command and its parameter list. Dictionary.Add throws if the
		/// property is already mapped, so a property can own only one parameter at a time.
		/// </summary>
		private void AddToDataArrays13(HProperty property, ICommandParameter cp)
		{
			if (Command != null && Command.CommandParameters13 != null)
			{
				cp.Parent = Command;
				Command.CommandParameters13.Add(cp);
				if (property != null)
				{
					_propertyCPTable.Add(property, cp);
				}
			}
		}

		/// <summary>
		/// Removes the parameter from the command only if the command still holds it, and then
		/// drops the dictionary entry either way.
		/// </summary>
		private void RemoveFromDataArrays13(HRawProperty rp)
		{
			if (Command != null && Command.CommandParameters13 != null)
			{
				if (_propertyCPTable.ContainsKey(rp))
				{
					ICommandParameter cp = _propertyCPTable[rp];
					if (Command.CommandParameters13.Contains(cp))
					{
						Command.CommandParameters13.Remove(cp);
					}
					_propertyCPTable.Remove(rp);
				}
			}
		}

		private void RemoveFromDataArrays13(HCalcProperty cp)
		{
			if (Command != null && Command.CommandParameters13 != null)
			{
				if (_propertyCPTable.ContainsKey(cp))
				{
					ICommandParameter command = _propertyCPTable[cp];
					if (Command.CommandParameters13.Contains(command))
					{
						Command.CommandParameters13.Remove(command);
					}
					_propertyCPTable.Remove(cp);
				}
			}
		}

		/// <summary>
		/// Removes both the command parameter and the first calculated host buffer for the
		/// property.
		/// </summary>
		private void OnCalcPropertyBufferRemoved(HCalcProperty cp)
		{
			RemoveFromDataArrays13(cp);
			CalculatedHostBuffer chb = FindCalculatedHostBuffer(cp);
			if (chb != null)
			{
				_calculatedHostBuffers.Remove(chb);
			}
		}

		/// <summary>
		/// A replacement is handled as a removal of the old value followed by an addition of the
		/// new one.
		/// </summary>
		private void BufferCollection_Set(Object sender, CollectionEventArgs e)
		{
			OnRemovePropertyBuffer(e.OldValue as HPropertyBuffer);
			OnAddPropertyBuffer(e.Value as HPropertyBuffer);
		}

		/// <summary>
		/// Runs before the collection is emptied, so every buffer can still be enumerated and
		/// unregistered.
		/// </summary>
		private void BufferCollection_Clearing(Object sender, CollectionEventArgs e)
		{
			foreach (HPropertyBuffer hpb in HPropertyBufferCollection)
			{
				OnRemovePropertyBuffer(hpb);
			}
		}

		/// <summary>
		/// Lists each buffered property followed by a comma, for example "PB:a,b,"; buffers with no
		/// property are skipped.
		/// </summary>
		public override String ToString()
		{
			String s = "PB:";
			foreach (HPropertyBuffer hpb in HPropertyBufferCollection)
			{
				if (hpb.HProperty != null)
				{
					s += hpb.HProperty + ",";
				}
			}
			return s;
		}

		/// <summary>
		/// Takes a snapshot of the command's parameters and rebuilds the buffers from the sampler,
		/// or clears them all when no sampler is given. It returns the parameters present
		/// afterwards that were not in the snapshot, or an empty list when there is no command.
		/// </summary>
		public List<ICommandParameter> BufferProperties(HEISampler sampler, Int32 nrofPoints)
		{
			List<ICommandParameter> oldList = new List<ICommandParameter>();
			if (Command != null)
			{
				oldList.AddRange(Command.CommandParameters13);
			}
			if (sampler == null)
			{
				HPropertyBufferCollection.Clear();
			}
			else
			{
				BufferProperties(sampler.CollectProperties(), nrofPoints, false);
			}

			List<ICommandParameter> removedList = new List<ICommandParameter>();
			if (Command == null)
			{
				return removedList;
			}
			foreach (ICommandParameter cp in Command.CommandParameters13)
			{
				if (oldList.Contains(cp) == false)
				{
					removedList.Add(cp);
				}
			}
			return removedList;
		}

		/// <summary>
		/// Links the pH calculated buffer to the temperature calculated buffer as an input. The
		/// link is removed when temperature is not in the list and added only once when it is.
		/// </summary>
		private void CouplePxProperties(IList<HProperty> properties)
		{
			HRawProperty pHp = ListContains(properties, SystemSignal.pH);
			if (pHp == null)
			{
				return;
			}
			HCalcProperty pCp = pHp.CalcProperty;
			CalculatedHostBuffer chb = FindCalculatedHostBuffer(pCp);
			HRawProperty tempHp = ListContains(properties, SystemSignal.Temperature);
			if (tempHp == null)
			{
				foreach (CalculatedHostBuffer tempChb in FindTemperatureInputBuffers(chb))
				{
					chb.InputBuffers.Remove(tempChb);
				}
				return;
			}
			// if already coupled do nothing..
			if (FindTemperatureInputBuffers(chb).Count > 0)
			{
				return;
			}

			// connect CalcBuffer of Temperature
			HCalcProperty tempCp = tempHp.CalcProperty;
			chb.InputBuffers.Add(FindCalculatedHostBuffer(tempCp));
		}

		/// <summary>
		/// Finds CalculatedHostBuffers that are based on in input Signal temperature.
		/// </summary>
		/// <param name="chb">The host buffer under investigation.</param>
		/// <returns>List with candidates</returns>
		private static List<CalculatedHostBuffer> FindTemperatureInputBuffers(CalculatedHostBuffer chb)
		{
			List<CalculatedHostBuffer> result = new List<CalculatedHostBuffer>();
			foreach (IBuffer buffer in chb.InputBuffers)
			{
				if (buffer is CalculatedHostBuffer)
				{
					if (((CalculatedHostBuffer) buffer).HCalcProperty.Name.Equals(SystemSignal.Temperature.ToString()))
					{
						result.Add((CalculatedHostBuffer) buffer);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Finds RawPropery by name in List of properties.
		/// </summary>
		/// <param name="properties">List with properties</param>
		/// <param name="p">valued searched for</param>
		/// <returns>The raw property</returns>
		private HRawProperty ListContains(IList<HProperty> properties, SystemSignal p)
		{
			String sigName = p.ToString();
			foreach (HProperty hp in properties)
			{
				if (sigName.Equals(hp.Name))
				{
					return hp as HRawProperty;
				}
			}
			return null;
		}


		/// <summary>
		/// Buffers are collected first and removed afterwards so the collection is not changed
		/// while it is being enumerated; each removal triggers the RemoveComplete handler.
		/// </summary>
		public void RemoveProperties(IList<HProperty> properties)
		{
			List<HPropertyBuffer> toRemove = new List<HPropertyBuffer>();
			foreach (HPropertyBuffer buffer in HPropertyBufferCollection)
			{
				if (properties.Contains(buffer.HProperty))
				{
					toRemove.Add(buffer);
				}
			}
			foreach (HPropertyBuffer bufferRemove in toRemove)
			{
				HPropertyBufferCollection.Remove(bufferRemove);
			}
		}

		/// <summary>
		/// Creates buffers for missing properties and grows existing ones, or sets them exactly
		/// when trimSize is true. For example, an existing size of 1000 with 500 points stays 1000
		/// without trimming and becomes 500 with it. Buffers for properties not in the list are
		/// then removed, and pH and temperature are re-coupled last so the calculated buffers they
		/// rely on already exist.
		/// </summary>
		public void BufferProperties(IList<HProperty> properties, Int32 nrofPoints, Boolean trimSize)
		{
			foreach (HProperty hp in properties)
			{
				HPropertyBuffer hpb = HPropertyBufferCollection[hp];
				if (hpb == null)
				{
					hpb = new HPropertyBuffer(hp, HBufferParameterBase.CreateBufferParameter(hp, nrofPoints, UseCircularBuffers));
					HPropertyBufferCollection.Add(hpb);
				}
				if (trimSize || hpb.BufferParameter.SizeRequired < nrofPoints)
				{
					hpb.BufferParameter.SizeRequired = nrofPoints;
				}
			}
			List<HProperty> propertiesToRemove = new List<HProperty>();
			foreach (HPropertyBuffer buffer in HPropertyBufferCollection)
			{
				if (properties.Contains(buffer.HProperty) == false)
				{
					propertiesToRemove.Add(buffer.HProperty);
				}
			}
			RemoveProperties(propertiesToRemove);
			CouplePxProperties(properties);
		}

		public void CalculateAllHostBuffers()
		{
			foreach (CalculatedHostBuffer chb in CalculatedHostBuffers)
			{
				chb.Calculate();
			}
		}

		public void ResetAllHostBuffers()
		{
			foreach (CalculatedHostBuffer chb in CalculatedHostBuffers)
			{
				chb.Reset();
			}
		}

	
		/// <summary>
		/// Assigning the deserialized collection back through the property setter attaches the
		/// collection event handlers to it.
		/// </summary>
		void System.Runtime.Serialization.IDeserializationCallback.OnDeserialization(Object sender)
		{
			if (_propertyBufferCollection != null)
			{
				HPropertyBufferCollection = _propertyBufferCollection;
			}
			
			if (_bufferSizeLimit == 0)
			{
				_bufferSizeLimit = BufferSizeLimitConst;
			}
		}

		/// <summary>
		/// Calls Store on the embedded counterpart of each buffer, through the field rather than
		/// the lazy getter.
		/// </summary>
		public void Store()
		{
			foreach(Object o in _propertyBufferCollection)
			{
				((HPropertyBuffer)o).EPropertyBuffer.Store();
			}
		}

		internal IExecCommand Command
		{
			get
			{
				return _command;
			}
			private set
			{
				_command = value;
			}
		}
	}
}
