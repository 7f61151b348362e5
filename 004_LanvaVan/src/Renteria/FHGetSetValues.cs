using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Renteria.Simulation;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;
using LanvaVan.Utils.Sequencer.Simulation;
using System.Runtime.Serialization;

namespace LanvaVan.Renteria
{
    /// <summary>
    /// Implements a FunctionHandler to execute a list of GetValueCommand/SetValueCommand objects. They are as list in the GetSetValueList property.
    /// A LinkedList has a single Argument - the linked list handle (ushort) which is created in this Handler.
    /// The linked list comes already filled with one or more data from the Circbuffer. 
    /// Additionally you could configure some GetSetCommmands to be executed to set some parameters.
    /// After calling the FH the LinkedList with the data will be returned to the job that calls the FH.
    /// 
    /// Use the FHGetSetValues_Ex when you need the LinkedList back after the FH. In this case you can 
    /// add the semaphore handle to the GetSetValueList to signal the data has been put into the linked list.
    /// </summary>
    [Serializable]
    [Editor(typeof(FHGetSetValuesEditor), typeof(UITypeEditor))]
    public class FHGetSetValues : FunctionHandler, ISimulatable, IDeserializationCallback
    {
        /// <summary>
        /// Old list kept only so older serialized data can be read. The GetSetValues getter moves
        /// its items into _listGetSetValues15 on first access and then sets it to null.
        /// </summary>
        private  List<GetSetValue> _listGetSetValues;

        /// <summary>
        /// The live list. Its insert, remove and set events keep CommandParameters13 in step, so
        /// replace it only through SetNewCollection.
        /// </summary>
        private GenericCollectionWithEvents<GetSetValue> _listGetSetValues15;

        [NonSerialized]
        private LinkedListEmb _embList;

        /// <summary>
        /// Value id on the embedded function handler that holds the linked list handle.
        /// </summary>
        private const int ValueId_LinkedList = 3;


        public FHGetSetValues()
            : base("FHGetSetValues", 0x10105)
        {
            this.ViewDataID = "FHGetSetValues";
            this.SetNewCollection(new GenericCollectionWithEvents<GetSetValue>());
        }
        
        public override void OnPrepare(object[] args)
        {
            foreach (GetSetValue getValue in this.GetSetValues)
            {
                // Every entry is forced into write mode before the handler runs, whatever mode it
                // was edited in.
                getValue.ReadWriteMode = GetSetValue.EnumReadWriteMode.Write;
            }
            base.OnPrepare(args);
        }

        private void CreateSubcomponents(EFunctionHandler fh)
        {
            int handle = fh.GetValue(ValueId_LinkedList).intVal;
            _embList = new LinkedListEmb(handle, fh.FunctionCallLayer);
            // Each entry's embedded object is created or ref counted before its handle goes into
            // the linked list, so the list never holds an unset handle.
            foreach (GetSetValue gsv in this.GetSetValues)
            {
                gsv.CreateOrAddRefEmbObject(true, fh.FunctionCallLayer);
                this._embList.Add(gsv.Handle);
            }
        }
        
        public override void OnStart()
        {
            // An empty list never starts the embedded handler.
            if (this.GetSetValues.Count == 0)
            {
                return; // nothig to do here
            }
            base.OnStart();
        }

        protected override void OnCreateSubcomponents(EFunctionHandler fh, Renteria.Apk.FunctionCallLayer fcl)
        {
            CreateSubcomponents(fh);
            base.OnCreateSubcomponents(fh, fcl);
        }

        protected override void ReleaseSubComponents()
        {
            // Connections are released before the linked list is cleared and released, then the
            // list is dropped.
            foreach (var gsv in GetSetValues)
            {
                gsv.ReleaseConnection();
            }
            if (_embList != null)
            {
                _embList.Clear();
                _embList.Release();
            }
            _embList = null;

            base.ReleaseSubComponents();
        }

        #region Host/Emb sync methods

        public override void SyncHostToEmbedded()
        {
            foreach (GetSetValue getValue in GetSetValues)
            {
                getValue.SyncHostToEmbedded();
            }
            base.SyncHostToEmbedded();
        }
        /// <summary>
        /// !!  Get's called only if no exceptionhas beenthrown
        /// by the embedded function handler during start or execution of the FH
        /// </summary>
        public override void SyncEmbeddedToHost()
        {
            foreach (GetSetValue getValue in GetSetValues)
            {
                getValue.SyncEmbeddedToHost();
            }
            base.SyncEmbeddedToHost();
        }
        #endregion

        #region GetSetValue accessors

        #region UI Connectivity

        [Obsolete("Only for developer tool. Don't use!", false)]
        [Editor(typeof(GetSetValueCollectionEditorEx), typeof(UITypeEditor))]
        public List<GetSetValue> GetSetValues14
        {
            get
            {
                var list = new List<GetSetValue>();
                list.AddRange(GetSetValues);
                return list;
            }
            set
            {
                var list = new GenericCollectionWithEvents<GetSetValue>();
                foreach (var item in value)
                {
                    list.Add(item);
                }
                ReplaceGetSetValues(list);
            }
        }

        /// <summary>
        /// IList GetSetValueList as a public property
        /// with Editor and TypeConverter attribute (in property grid)
        /// with XmlIgnore <- see also XmlInclude and GetSetValue.GetValueCommand_Ex|SetValueCommand_Ex 
        /// </summary>
        [Editor(typeof(GetSetValueCollectionEditorEx), typeof(UITypeEditor))]
        public IList<GetSetValue> GetSetValues
        {
            get
            {
                if (_listGetSetValues != null)
                {
                    // When legacy data exists but no live collection does, one is created first so
                    // the migration has a target with events subscribed.
                    if (_listGetSetValues15 == null)
                    {
                        SetNewCollection(new GenericCollectionWithEvents<GetSetValue>());
                    }
                    ReplaceGetSetValues(_listGetSetValues15, _listGetSetValues);
                    _listGetSetValues = null;
                }
                return _listGetSetValues15;
            }
            set
            {
                ReplaceGetSetValues(value);
            }
        }
        #endregion
        /// <summary>
        /// Moves the event subscriptions from the old collection to the new one, so only one
        /// collection ever drives the command parameters.
        /// </summary>
        private void SetNewCollection(GenericCollectionWithEvents<GetSetValue> newList)
        {
            if (_listGetSetValues15 != null)
            {
                UnsubscribeToListEvents(_listGetSetValues15);
            }
            _listGetSetValues15 = newList;

            if (_listGetSetValues15 != null)
            {
                SubscribeToListEvents(_listGetSetValues15);
            }
        }

        private void UnsubscribeToListEvents(GenericCollectionWithEvents<GetSetValue> _listGetSetValues15)
        {
            _listGetSetValues15.InsertComplete -= _listGetSetValues15_InsertComplete;
            _listGetSetValues15.RemoveComplete -= _listGetSetValues15_RemoveComplete;
            _listGetSetValues15.Set -= _listGetSetValues15_Set;
        }
        private void SubscribeToListEvents(GenericCollectionWithEvents<GetSetValue> _listGetSetValues15)
        {
            _listGetSetValues15.InsertComplete += _listGetSetValues15_InsertComplete;
            _listGetSetValues15.RemoveComplete += _listGetSetValues15_RemoveComplete;
            _listGetSetValues15.Set += _listGetSetValues15_Set;
        }

        void _listGetSetValues15_Set(GenericCollectionWithEvents<GetSetValue> sender, GenericCollectionEventArgs<GetSetValue> e)
        {
            // Replacing an item keeps its command parameter, so the new item must have the same
            // unique name. Otherwise ArgumentException is thrown after the change has already
            // happened.
            var cp = CommandParameters13[UniqueName4GetSetValue(e.OldValue)];
            if (!cp.Name.Equals(UniqueName4GetSetValue(e.Value)))
            {
                throw new ArgumentException(string.Format("UniqueName4GetSetValue mismatch {0}, {1}", UniqueName4GetSetValue(e.OldValue), UniqueName4GetSetValue(e.Value)));
            }
            SyncCommandParameterWithGetSetValue(cp, e.Value);
        }
        void _listGetSetValues15_InsertComplete(GenericCollectionWithEvents<GetSetValue> sender, GenericCollectionEventArgs<GetSetValue> e)
        {
            // Command parameters are keyed by unique name, so inserting a name that already exists
            // only resyncs the value and adds no second subscription.
            if (!CommandParameters13.Contains(UniqueName4GetSetValue(e.Value)))
            {
                var cp = CreateCommandParameter(e.Value);
                CommandParameters13.Add(cp);

                SubscribeToCommandParameter(cp);
                SubscribeTogetSetValue(e.Value);
            }
            // The parameter takes its value from the new item: the list is the source on insert.
            SyncCommandParameterWithGetSetValue(e.Value);


        }

        void _listGetSetValues15_RemoveComplete(GenericCollectionWithEvents<GetSetValue> sender, GenericCollectionEventArgs<GetSetValue> e)
        {
            if (CommandParameters13.Contains(UniqueName4GetSetValue(e.Value)))
            {
                // Unsubscribe first
                UnsubscribeTogetSetValue(e.Value);

                var cp = CommandParameters13[UniqueName4GetSetValue(e.Value)];
                UnsubscribeToCommandParameter(cp);
                CommandParameters13.Remove(cp);
            }
        }
        private void SubscribeToCommandParameter(ICommandParameter cp)
        {
            cp.ValueChanged += cp_ValueChanged;
        }

        private void UnsubscribeToCommandParameter(ICommandParameter cp)
        {
            cp.ValueChanged -= cp_ValueChanged;
        }

        /// <summary>
        /// An edit in the sequence parameter is pushed back into the matching entry, giving two way
        /// sync together with gsv_EmbValueChanged.
        /// </summary>
        void cp_ValueChanged(object sender, ValueChangeEventArgs e)
        {
            ICommandParameter cp = sender as ICommandParameter;
            GetSetValue gsValue = FindGetSetValue(GetSetValues, cp.Name);
            if (gsValue != null)
            {
                SyncGetSetValueWithCommandParameter(cp, gsValue);
            }
        }

        private void SubscribeTogetSetValue(GetSetValue gsv)
        {
            gsv.EmbValueChanged += gsv_EmbValueChanged;
        }
        private void UnsubscribeTogetSetValue(GetSetValue gsv)
        {
            gsv.EmbValueChanged -= gsv_EmbValueChanged;
        }

        void gsv_EmbValueChanged(object sender, ValueChangeEventArgs<EmbValue> e)
        {
            string uname = UniqueName4GetSetValue(sender as GetSetValue);
            if (CommandParameters13.Contains(uname))
            {
                CommandParameters13[uname].Value = (sender as GetSetValue).Value;
            }
        }

        #region replace/sync gsValues
        /// <summary>
        /// Returns the first match by unique name, or null when nothing matches.
        /// </summary>
        private static GetSetValue FindGetSetValue(IList<GetSetValue> list, String uniqueName)
        {
            foreach (GetSetValue gsv in list)
            {
                if (uniqueName.Equals(UniqueName4GetSetValue(gsv)))
                {
                    return gsv;
                }
            }
            return null;
        }

        /// <summary>
        /// If gsvNew's name is not in the list, IndexOf returns -1 and the indexer throws.
        /// </summary>
        public void ReplaceGetSetValue(IList<GetSetValue> getsetValuesDest, GetSetValue gsvNew)
        {
            GetSetValue gsvToReplace = FindGetSetValue(getsetValuesDest, UniqueName4GetSetValue(gsvNew));
            int i = getsetValuesDest.IndexOf(gsvToReplace);
            getsetValuesDest[i] = gsvNew;
        }

        public void ReplaceGetSetValues(IList<GetSetValue> getsetValues)
        {
            ReplaceGetSetValues(GetSetValues, getsetValues);
        }

        /// <summary>
        /// iterate over list with source and put unchanged values to destination list
        /// remove left over of destination list (not in source)
        /// insert values at the used index (like source list is)
        /// </summary>
        /// <param name="getsetValuesDest">destination list</param>
        /// <param name="getsetValuesSource">source list</param>
        public void ReplaceGetSetValues(IList<GetSetValue> getsetValuesDest, IList<GetSetValue> getsetValuesSource)
        {
            // List events are turned off while the list is rebuilt, so the temporary Clear and Add
            // calls do not remove or recreate command parameters.
            if (getsetValuesDest is GenericCollectionWithEvents<GetSetValue>)
            {
                UnsubscribeToListEvents(getsetValuesDest as GenericCollectionWithEvents<GetSetValue>);
            }
            var tempOldDestination = new List<GetSetValue>();
            foreach (var gsv in getsetValuesDest)
            {
                tempOldDestination.Add(gsv);
            }

            getsetValuesDest.Clear();
            foreach (GetSetValue gsvSource in getsetValuesSource)
            {
                // Kept items are reordered to match the source. Items absent from the source are
                // appended after them and removed later.
                GetSetValue gsvKept = FindGetSetValue(tempOldDestination, UniqueName4GetSetValue(gsvSource));
                if (gsvKept != null)
                {
                    getsetValuesDest.Add(gsvKept);
                    tempOldDestination.Remove(gsvKept);
                }
            }

            foreach (var gsvDestinationLeftOver in tempOldDestination)
            {
                getsetValuesDest.Add(gsvDestinationLeftOver);
            }
            if (getsetValuesDest is GenericCollectionWithEvents<GetSetValue>)
            {
                SubscribeToListEvents(getsetValuesDest as GenericCollectionWithEvents<GetSetValue>);
            }
            // copy shared values to destination list
            foreach (GetSetValue gsvSource in getsetValuesSource)
            {
                // if gsv already exists replace (Hack to keep gsvSource.Target alive)
                if (FindGetSetValue(getsetValuesDest, UniqueName4GetSetValue(gsvSource)) != null)
                {
                    //!!replace the gsValues is a hack to clear the target source of the gsv
                    ReplaceGetSetValue(getsetValuesDest, gsvSource);
                }
            }
            // remove left over values of dest list
            RemoveRangeExclusive(getsetValuesDest, getsetValuesSource);
            // Source items that are still missing are inserted at their source index. This assumes
            // the earlier indexes are already filled, which holds because the kept items come
            // first in source order.
            foreach (GetSetValue gsvSource in getsetValuesSource)
            {
                if (!getsetValuesDest.Contains(gsvSource))
                {
                    int index = getsetValuesSource.IndexOf(gsvSource);
                    getsetValuesDest.Insert(index, gsvSource);
                }
            }

        }

        #endregion
        #region CommandParameter creation

        private ICommandParameter CreateCommandParameter(GetSetValue gsValue)
        {
            // The name must match UniqueName4GetSetValue, because every lookup in
            // CommandParameters13 uses that name.
            var cp = new CommandParameter(
                this,
                UniqueName4GetSetValue(gsValue),
                "",
                new ParameterObject(null),
                IParameterDirection.In,
                "",
                ParameterType.Dynamic); // used ParameterType.Dynamic to identify this command parameter in the sequenceEditor 
            cp.Text = DisplayText(gsValue);

            return cp;
        }

        /// <summary>
        /// Returns the displaytext for the commandparameter
        /// For objects that provides the HEIObjectBase interface a "Device.Property"-string is returned.
        /// Otherwise the DisplayText function of the GetSetValue is used.
        /// </summary>
        private string DisplayText(GetSetValue gsValue)
        {
            HEIObjectBase heiObject = gsValue.Target as HEIObjectBase;
            if (heiObject == null)
            {
                return gsValue.DisplayText();
            }
            else
            {
                return string.Format("{0}.{1}", heiObject.GetDisplayName(), gsValue.DisplayText());
            }
        }

        /// <summary>
        /// Returns an unique name for a GetSetValue.
        /// It's kind of a fallback for the HEIObjectsBase roleURI-mechnism.
        /// </summary>
        private static string UniqueName4GetSetValue(GetSetValue gsValue)
        {
            // Targets without a role URI fall back to ToString(), so two targets with the same
            // ToString() text would get the same name and the same parameter.
            HEIObjectBase heiObject = gsValue.Target as HEIObjectBase;
            if (heiObject == null)
            {
                return string.Format("{0}.{1}", gsValue.Target.ToString(), gsValue.Name);

            }
            else
                return string.Format("{0}.{1}", heiObject.RoleUri, gsValue.Name);
        }

        /// <summary>
        /// Sync all the gsValues with the commandparameters
        /// </summary>
        private void SyncCommandParametersWithGetSetValues()
        {
            foreach (GetSetValue gsValue in GetSetValues)
            {
                SyncCommandParameterWithGetSetValue(gsValue);
            }
        }
        private void SyncCommandParameterWithGetSetValue(GetSetValue gsValue)
        {
            // Throws if no command parameter exists under this name.
            SyncCommandParameterWithGetSetValue(CommandParameters13[UniqueName4GetSetValue(gsValue)], gsValue);
        }

        private static void SyncCommandParameterWithGetSetValue(ICommandParameter cp, GetSetValue gsv)
        {
            cp.Value = gsv.Value;
        }

        /// <summary>
        /// Sync all the commandparameters with the GetSetValues.
        /// </summary>
        private void SyncGetSetValueWithCommandParameter()
        {

            foreach (GetSetValue gsValue in GetSetValues)
            {
                SyncGetSetValueWithCommandParameter(gsValue);
            }
                    
        }
        private void SyncGetSetValueWithCommandParameter(GetSetValue gsValue)
        {
            SyncGetSetValueWithCommandParameter(CommandParameters13[UniqueName4GetSetValue(gsValue)], gsValue);
        }
        
        private static void SyncGetSetValueWithCommandParameter(ICommandParameter cp, GetSetValue gsv)
        {
            gsv.Value = cp.Value;
        }

        #endregion

        /// <summary>
        /// remove all nodes from source that are not in itemsToKeep
        /// </summary>
        private static void RemoveRangeExclusive<T>(IList<T> source, IList<T> itemsToKeep)
        {
            var itemsToRemove = new List<T>();
            foreach (var gsv in source)
            {
                if (!itemsToKeep.Contains(gsv))
                {
                    // don't use remove here cause we modify the collection 
                    itemsToRemove.Add(gsv);
                }
            }
            RemoveRange(source, itemsToRemove);
        }
        public static void RemoveRange<T>(IList<T> source, IList<T> itemsToRemove)
        {
            // Removes the first equal occurrence of each item. Items that are absent are skipped.
            foreach (var item in itemsToRemove)
            {
                source.Remove(item);
            }
        }
        #endregion

        protected override void GetPropertiesToHide(List<string> propertiesToHide)
        {
            base.GetPropertiesToHide(propertiesToHide);

            // keep CommandParameters13 visible
            if (propertiesToHide.Contains("CommandParameters13"))
                propertiesToHide.Remove("CommandParameters13");
        }

        private LinkedListEmb LinkedListEmb
        {
            get { return _embList; }
        }

        #region ISimulatable Members

        public virtual SimulatorBase GetSimulator()
        {
            return new SimFHGetSetValues(this);
        }

        #endregion

        /// <summary>
        /// Convinience function for the use within embedded source code
        /// Creates a new instance of the FHGetSetValues and applies the specified GetSetValue elements.
        /// After starting the FH at 5000 Hz and removing the instance the counter for the specified GetSetValues will be
        /// released.
        /// The function handler will be connected to the FunctionCallLayer of the GetSetValue's first entry.
        /// Will block for the GetSetValues duration.
        /// </summary>
        /// <param name="gsValues">List of GetSetValue</param>
        /// <param name="fcl">interface to the renteria device</param>
        public static void ExecuteGetSetValueList(IList<GetSetValue> gsValues, FunctionCallLayer fcl)
        {
            // Each Add raises InsertComplete, which creates the command parameters before the
            // start.
            var fh = new FHGetSetValues();
            foreach (var gsv in gsValues)
            {
                fh.GetSetValues.Add(gsv);
            }

            fh.SetFcl(fcl);
            try
            {
                // Runs at 5000 Hz and blocks until it finishes.
                fh.Start(5000);
            }
            finally
            {
                foreach (var gsv in gsValues)
                {
                    fh.GetSetValues.Remove(gsv);
                }
            }
        }
        /// <summary>
        /// same as <see cref="ExecuteGetSetValueList"/>
        /// but it checks if all gsValues are connected with an emb. object.
        /// use this when you write your own emb. commands or tests
        /// if all gsValues are NOT connected an exception will be raised otherwise 
        /// the FH is started like above 
        /// </summary>
        /// <param name="gsValues"></param>
        /// <param name="removeNotConnectedTargets"></param>
        
        public static void ExecuteGetSetValueList(IList<GetSetValue> gsValues, bool removeNotConnectedTargets)
        {
            List<GetSetValue> validgsValues = new List<GetSetValue>();
            foreach (GetSetValue gsv in gsValues)
            {
                // Unconnected targets are left out when removeNotConnectedTargets is set, otherwise
                // an exception is thrown. If none are left, nothing runs.
                if (gsv.Target.IsConnected)
                {
                    validgsValues.Add(gsv);
                }
                else if (!removeNotConnectedTargets)
                {
                    throw new ApkExceptionEObjectNotConnected();
                }
            }
            if (validgsValues.Count > 0)
            {
                // All entries run on the FunctionCallLayer of the first connected entry.
                EmbObjectBase emb = validgsValues[0].Target.EObjectBase as EmbObjectBase;
                if (emb == null)
                {
                    throw new ApkExceptionEObjectNotConnected();
                }
                ExecuteGetSetValueList(validgsValues, emb.FunctionCallLayer);
            }
        }

        #region Serialization Callback
        /// <summary>
        /// Event handlers are not serialized, so they are attached again here. The GetSetValues
        /// getter also migrates legacy list data at this point.
        /// </summary>
        public virtual void OnDeserialization(object sender)
        {

            if (_listGetSetValues15 != null)
            {
                SubscribeToListEvents(_listGetSetValues15);
            }
            
            foreach (ICommandParameter cp in CommandParameters13)
            {
                SubscribeToCommandParameter(cp);
            }

            foreach (GetSetValue gsv in GetSetValues)
            {
                SubscribeTogetSetValue(gsv);
            }
        }
        #endregion


    }
}
