/*
 * Keeps a catalogue of equivalent circuits: a fixed list of circuit description strings, plus user
 * circuits stored as .ece files in the folder named by the database manager settings. The
 * constructor starts a background thread that reads each file's name and description into two
 * dictionaries keyed by name. Every public user-circuit member first joins that thread, so it sees
 * the loaded state. Each file holds three serialized values in this order: name, description,
 * shape collection. Store, delete and rename keep the files and both dictionaries in step.
 */
namespace LanvaVan.Shared.Analysis.EquivalentCircuitEditor
{
	#region Using directives

	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Windows;
	using System.Windows.Forms;

	using LanvaVan.Shared.Database;
	using LanvaVan.Utils;
	using LanvaVan.Utils.ComponentModel;

	#endregion

	internal class Library
	{
		public Library()
		{
			InitializePredefinedCircuits();
			InitializeUserdefinedCircuits();
		}

		#region Predefined Circuits

		public ICollection<string> PredefinedCircuits { get; private set; }

		private void InitializePredefinedCircuits()
		{
			PredefinedCircuits = new List<string>
				                     {
					                     "RC",
					                     "(RC)",
					                     "(RC)(RC)",
					                     "RCW",
					                     "R(RC)",
					                     "R(RC)(RC)",
					                     "R(RQ)",
					                     "R(RQ)Q",
					                     "R(RQ)(RQ)",
					                     "R(RQ)(Q(RL))",
					                     "R(RQ)(Q(R[RL]))",
					                     "R(RQ)(RQ)(RQ)",
					                     "R(RQ)(RQ)(Q[RT])",
					                     "R(C[RW])",
					                     "R(C[RL])",
					                     "R(C[R(RQ)])(RQ)",
					                     "R(C[R(RC)])",
					                     "R(Q[RQ])",
					                     "R(Q[RW])",
					                     "R(Q[RL])",
					                     "R(Q[RO])",
					                     "R(Q[RW])T",
					                     "R(Q(R[RL]))",
					                     "R(Q[R(RQ)])W",
					                     "R(Q(R[(RL)(RQ)]))",
					                     "R(Q[R(Q[RWT])])",
					                     "R(Q[R(Q[RT])])",
					                     "LRC",
					                     "LRQ",
					                     "LR(Q[R(RQ)])",
					                     "LR(Q[RO])",
					                     "LR(Q[ROL])",
					                     "(LQ)R(Q[RO])",
					                     "(LQ)R(Q[R(RQ)])",
					                     "OR(CR)(RC)",
					                     "OR(CR)(C[RW])",
					                     "OR(QR)(Q[RT])"
				                     };
		}

		#endregion

		#region User defined Circuits

		private string _location;
		/// <summary>
		/// Maps circuit name to description string. The loader replaces it whole when it finishes;
		/// after that, store, delete and rename edit it in place.
		/// </summary>
		private Dictionary<string, string> _nameCdc = new Dictionary<string, string>();
		/// <summary>
		/// Maps circuit name to the full path of its file and always holds the same keys as
		/// _nameCdc.
		/// </summary>
		private Dictionary<string, string> _nameFilename = new Dictionary<string, string>();
		private Thread _loadThread;

		public Dictionary<string, string> UserdefinedCircuits
		{
			// Blocks until loading has finished, so callers get the loaded map and not the empty
			// initial one.
			get { WaitForLoad(); return _nameCdc; }
		}

		private void WaitForLoad()
		{
			// The current-thread check stops the loader from joining itself, which would deadlock.
			// Once the thread has ended, later joins return at once.
			if (_loadThread != null && _loadThread != Thread.CurrentThread)
			{
				_loadThread.Join();
			}
		}

		private void InitializeUserdefinedCircuits()
		{
			DatabaseManagerSettings settings = DatabaseManagerSettings.Load();

			_location = settings.CircuitsLocation;
			// The folder must exist before the loader calls GetFiles on it.
			FilePath.CreateFolderIfNotExists(_location, false);

			// Loading runs off the constructor's thread, so the constructor returns before the
			// files are read.
			_loadThread = new Thread(LoadUserdefinedCircuits);
			_loadThread.Start();
		}

		private void LoadUserdefinedCircuits()
		{
			Dictionary<string, string> nameCdc = new Dictionary<string, string>();
			Dictionary<string, string> nameFilename = new Dictionary<string, string>();

			DirectoryInfo directory = new DirectoryInfo(_location);

			foreach (FileInfo file in directory.GetFiles("*.ece"))
			{
				FileStream fileStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read);
				try
				{
					// Only the first two values are read here; the shape collection is left for
					// LoadUserdefinedCircuit.
					string name = SerializeHelper.Deserialize<string>(fileStream);
					string cdc = SerializeHelper.Deserialize<string>(fileStream);

					// If two files carry the same name, this Add throws for the second file before
					// either dictionary changes. The catch then skips that file, as it does any
					// unreadable one, and only writes a debug message.
					nameCdc.Add(name, cdc);
					nameFilename.Add(name, file.FullName);
				}
				catch (Exception ex)
				{
					Debug.WriteLine(ex.Message);
				}
				finally
				{
					fileStream.Close();
				}
			}

			// Built in locals and assigned at the end, so the fields hold either the empty initial
			// maps or the complete result.
			_nameCdc = nameCdc;
			_nameFilename = nameFilename;
		}

		public ICollection<Shape> LoadUserdefinedCircuit(string name)
		{
			WaitForLoad();
			if (!_nameFilename.ContainsKey(name))
			{
				throw new ArgumentException("The library doesn't contain a circuit with the given name.");
			}

			FileStream fileStream = new FileStream(_nameFilename[name], FileMode.Open, FileAccess.Read);
			ICollection<Shape> shapes = null;

			try
			{
				// Skips name and description so the stream is positioned at the shape collection,
				// the third value written.
				SerializeHelper.Deserialize<string>(fileStream);
				SerializeHelper.Deserialize<string>(fileStream);

				UpgradeSerializationBinder binder = new UpgradeSerializationBinder(Assembly.GetExecutingAssembly(), null);
				shapes = SerializeHelper.Deserialize<ICollection<Shape>>(fileStream, binder);
			}
			finally
			{
				fileStream.Close();
			}

			return shapes;
		}

		public void StoreUserdefinedCircuit(string name, string cdc, ICollection<Shape> shapes)
		{
			WaitForLoad();
			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException("A circuit cannot be stored without a name.");
			}

			// On OK the old file and its entries are removed before the new file is written. On
			// cancel nothing is written. If the delete is refused, an exception is thrown instead.
			if (_nameCdc.ContainsKey(name))
			{
				if (TopMostMessageBox.Show("A circuit with the given name already exists in the library." + Environment.NewLine +
				                           "Would you like to overwrite it?", "Library", MessageBoxButtons.OKCancel) == DialogResult.OK)
				{
					if (!DeleteUserdefinedCircuit(name))
					{
						throw new ArgumentException("The circuit with the given name could not be overwritten.");
					}
				}
				else
				{
					return;
				}
			}

			// Circuit names with invalid file characters still get a valid file name.
			// CreateUniqueFileName gives names that filter to the same file name separate files.
			string filename = FilePath.FilterInvalidFileCharacters(name + ".ece");

			string path = Path.Combine(_location, filename);
			string uniquePath = FilePath.CreateUniqueFileName(path);

			FileStream fileStream = new FileStream(uniquePath, FileMode.Create, FileAccess.Write);

			try
			{
				// This write order must match the readers, which deserialize name and description
				// before the shapes.
				SerializeHelper.Serialize(fileStream, name);
				SerializeHelper.Serialize(fileStream, cdc);
				SerializeHelper.Serialize(fileStream, shapes);

				// Entries are added only after all three values have been written.
				_nameCdc.Add(name, cdc);
				_nameFilename.Add(name, uniquePath);
			}
			finally
			{
				fileStream.Close();
			}
		}

		public bool DeleteUserdefinedCircuit(string name)
		{
			WaitForLoad();
			if (!_nameFilename.ContainsKey(name))
			{
				throw new ArgumentException("The library doesn't contain a circuit with the given name.");
			}

			try
			{
				// The file is deleted before the entries are removed, so a refused delete leaves
				// them in place. Only UnauthorizedAccessException becomes false; other exceptions
				// propagate.
				File.Delete(_nameFilename[name]);
				_nameCdc.Remove(name);
				_nameFilename.Remove(name);
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		public void RenameUserdefinedCircuit(string oldName, string newName)
		{
			WaitForLoad();
			if (!_nameCdc.ContainsKey(oldName))
			{
				throw new ArgumentException("The library doesn't contain a circuit with the given name.");
			}

			if (_nameCdc.ContainsKey(newName))
			{
				throw new ArgumentException("A circuit with the given name already exists in the library.");
			}

			// The file keeps its path; only the name stored inside it changes. The file name on
			// disk can therefore differ from the circuit name.
			string filename = _nameFilename[oldName];
			string cdc = _nameCdc[oldName];

			ICollection<Shape> shapes;

			// The shapes are read into memory first because the next stream opens the same file
			// with FileMode.Create, which truncates it.
			using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
			{
				SerializeHelper.Deserialize<string>(fs);
				SerializeHelper.Deserialize<string>(fs);
				shapes = SerializeHelper.Deserialize<ICollection<Shape>>(fs, new UpgradeSerializationBinder(Assembly.GetExecutingAssembly(), null));
			}

			using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
			{
				SerializeHelper.Serialize(fs, newName);
				SerializeHelper.Serialize(fs, cdc);
				SerializeHelper.Serialize(fs, shapes);
			}

			_nameCdc.Remove(oldName);
			_nameFilename.Remove(oldName);

			_nameCdc.Add(newName, cdc);
			_nameFilename.Add(newName, filename);
		}

		public void ShowInWindowExplorer(string name)
		{
			WaitForLoad();
			if (!_nameFilename.ContainsKey(name))
			{
				throw new ArgumentException("The library doesn't contain a circuit with the given name.");
			}

			// The /select switch opens Explorer with the file highlighted. The quotes keep a path
			// that contains spaces together as one argument.
			string arg = string.Format("/select,\"{0}\"", _nameFilename[name]);
			Process.Start("explorer.exe", arg);
		}

		#endregion
	}
}
