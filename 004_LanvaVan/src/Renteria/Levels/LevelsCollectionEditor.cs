/*
 * Collection editor for level lists. It offers five level types for new entries. After an edit, it
 * asks the root record container of the edited list to reapply its sampler, so poll and duration
 * changes take effect.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;

using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Renteria.Levels
{
	/// <summary>
	/// Collection editor for levels.
	/// </summary>
	public class LevelsCollectionEditor : CollectionEditor
	{
        private readonly Type[] _types;
		public LevelsCollectionEditor() : this(typeof(CommandCollection))
        {
		}

        public LevelsCollectionEditor(Type type) : base (type)
        {
            List<Type> types = new List<Type>();

            // Only these five level types can be created from the editor.
            types.Add(typeof (LevelShortSetpoint));
            types.Add(typeof (RecordLevelsContainer));
            types.Add(typeof (HighspeedLevelsContainer));
            types.Add(typeof (LevelsContainer));
            types.Add(typeof (LevelShort));
            
            _types = types.ToArray();
        }

		protected override Type[] CreateNewItemTypes()
		{
            return _types;
        }

        
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // The parent is saved before editing. Afterwards, when the root is a record container
            // in the NotReady state, its sampler is reapplied to itself; otherwise nothing further
            // happens.
            LevelsContainer previousParent = null;
            if (value is CommandCollection)
            {
                previousParent = (value as CommandCollection).Parent as LevelsContainer;
            }
            object result = base.EditValue (context, provider, value);
            if (previousParent != null)
            {
                RecordLevelsContainer recordLevels = LevelBase.FindRootLevel(previousParent) as RecordLevelsContainer;
                if (recordLevels != null && recordLevels.CommandState == CommandState.NotReady)
                {
                    recordLevels.SetSampler(recordLevels.Sampler); //reflect duration and poll times
                }
            }
            return result;
        }

	}
}
