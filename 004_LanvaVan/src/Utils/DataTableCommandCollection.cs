/*
 * Keeps DataTables in insertion order and maps each table instance to its IExecCommand through a
 * separate Hashtable.
 */
using System;
using System.Collections;
using System.Data;

using LanvaVan.Utils.Sequencer;


namespace LanvaVan.Utils
{
	/// <summary>
	///  Simple container holding references to DataTable and the
	///  responsible IExecCommand.
	/// </summary>
	[Serializable]
	public class DataTableCommandCollection : CollectionBase 
	{
		private readonly Hashtable _hashTable;
		public DataTableCommandCollection() : base()
		{
			_hashTable = new Hashtable();
		}

		public void Add(DataTable dataTable, IExecCommand command)
		{
            List.Add(dataTable);
			// Adding the same table instance twice makes Hashtable.Add throw after List.Add has
			// already stored it.
			_hashTable.Add(dataTable, command);
		}

		public DataTable this[int index]
		{
			get
			{
				return (List[index] as DataTable);
			}
			set 
			{
				// The setter changes only the list, so a table placed here has a command only if
				// it was also passed to Add.
				List[index] = value; 
			}
		}

		public IExecCommand GetCommand(DataTable table)
		{
			// The Hashtable indexer yields null for an unknown key, so the result is null rather
			// than an exception.
			return (_hashTable[table] as IExecCommand);
		}

		public override string ToString()
		{
			return "DatatableCollection";
		}
	}
}
