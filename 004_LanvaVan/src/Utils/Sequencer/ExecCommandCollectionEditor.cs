using System;
using System.ComponentModel.Design;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// Property grid editor of a command's child commands. The collection holds ICommand, which
	/// cannot be created, so new items are created as sequences.
	/// </summary>
	public class ExecCommandCollectionEditor : CollectionEditor
	{
		private readonly Type[] _types;

		public ExecCommandCollectionEditor(Type type)
			: base(type)
		{
			_types = new Type[] { typeof(ExecCommandSequence) };
		}

		protected override Type[] CreateNewItemTypes()
		{
			return _types;
		}
	}
}
