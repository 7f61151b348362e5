/*
 * Turns readiness levels into display text and keeps two lookup tables in files encrypted through
 * Cryptography with TripleDES. NovaReadyDataTable maps arbitrary keys to a level. Its Load merges
 * a primary file with an alternate one, keeps the higher level per key, writes the result back to
 * the primary file and deletes the alternate. NovaRegisteredDataTable maps string keys to
 * NovaReadyData entries, a level plus a timestamp, and creates an empty file on first load. Both
 * Add methods replace an existing key instead of throwing.
 */
using System;
using LanvaVan.Utils;
using System.Collections;
using LanvaVan.Utils.Security;

namespace LanvaVan.Renteria.Ats
{
	#region NovaReadyConverter

	public class NovaReadyConverter
	{
		public static string ToString (NovaReady novaReady)
		{
			switch (novaReady)
			{
				case NovaReady.Unspecified:
					return "Unspecified";
				case NovaReady.NotReady:
					return "Not NOVA ready";
				case NovaReady.Level_1:
					return "Level 1";
				case NovaReady.Level_2:
					return "Level 2";
                case NovaReady.Level_3:
		    return "Level 3";
				// Any byte not named in NovaReady, such as a value cast from a file, falls here.
				default:
					return "Unknown";
			}
		}
	}
	#endregion

	#region NovaReadyDataTable

	[Serializable]
	public sealed class NovaReadyDataTable
	{
        private Hashtable _hashtable = new Hashtable();

		public NovaReady GetValue (
            object key
            )
		{
			// A key missing from the table reads as Unspecified, which GetHighestLevel always
			// ranks lowest.
			if ( _hashtable.ContainsKey (key) )
			{
				return (NovaReady)_hashtable[key];
			}

			return NovaReady.Unspecified;
		}

		public Hashtable Table
		{
			get
			{
				return _hashtable;
			}
			set
			{
				_hashtable = value;
			}
		}

		public void Add (
            object key, 
            NovaReady value
            )
		{
			if ( _hashtable.ContainsKey (key) )
			{
				_hashtable.Remove (key);
			}

			_hashtable.Add (key, value);
		}

		/// <summary>
		/// Key and IV come from fixed Cryptography entries; Save and Load must use the same pair to
		/// read the file back.
		/// </summary>
		private static byte[] GetKey () { return Cryptography.GetEntry (0,4); }
		private static byte[] GetIV () { return Cryptography.GetEntry (1, 3); }
        
		/// <summary>
		/// Saves the NovaReadyDataTable
		/// </summary>
		public void Save ()
		{
			Save (EcoEnvironment.NovaReadyFileName ());
		}

		public void Delete ()
		{
			System.IO.File.Delete (EcoEnvironment.NovaReadyFileName ());
		}

		public void DeleteAlternate ()
		{
			System.IO.File.Delete (EcoEnvironment.NovaReadyFileNameAlternate ());
		}

		public static NovaReadyDataTable Load ()
		{
            NovaReadyDataTable table = null;
			NovaReadyDataTable alternateTable = null;

			string fileName = EcoEnvironment.NovaReadyFileName ();
            string fileNameAlternate = EcoEnvironment.NovaReadyFileNameAlternate ();

			// Errors while reading the primary file propagate unwrapped; only the alternate load
			// and the merge are wrapped with the administrator message.
			if (System.IO.File.Exists (fileName))
			{
                table = Load (fileName);
			}

			if (System.IO.File.Exists (fileNameAlternate))
			{
				try
				{
					alternateTable = Load (fileNameAlternate);
				}
				catch (Exception e)
				{
					throw new Exception ("No access to alternate Nova Ready file. Please contact system administrator", e);
				}
			}

			// With neither file present the method returns null. With only the primary present,
			// the table is returned as read and nothing is written.
			if (alternateTable != null)
			{
				try
				{
                    if (table == null)
					{
                        table = alternateTable;
					}
					else
					{
						foreach (object newKey in alternateTable.Table.Keys)
						{
							// Keys found only in the alternate read Unspecified from the primary
							// and so take the alternate value; keys found only in the primary are
							// kept as they are.
							table.Add (newKey, GetHighestLevel (table.GetValue (newKey), alternateTable.GetValue (newKey)));
						}
                    }

                    // Saving to the primary before deleting the alternate means a failed save
                    // leaves the alternate in place for the next Load.
                    table.Save ();
					alternateTable.DeleteAlternate ();
				}
				catch (Exception e)
				{
					throw new Exception ("No access to Nova Ready file. Please contact system administrator", e);
				}
			}

            return table;
		}

		/// <summary>
		/// Ranks by name, not by byte value: Unspecified, then NotReady, Level_1, Level_2, Level_3,
		/// with any unnamed byte above them all; when both values are unnamed and differ, the
		/// second wins. Example: Level_1 (0xA4) against Level_3 (0x5C) returns Level_3.
		/// </summary>
		private static NovaReady GetHighestLevel (NovaReady level1, NovaReady level2)
		{
			if (level1 == level2)
			{
				return level1;
			}

			if ( level2 == NovaReady.Unspecified) return level1;
			if ( level1 == NovaReady.Unspecified) return level2;

			// NotReady is recognised here by its numeric value zero.
			if ( Convert.ToInt32 (level2) == 0) return level1;
			if ( Convert.ToInt32 (level1) == 0) return level2;

			if ( level2 == NovaReady.Level_1) return level1;
			if ( level1 == NovaReady.Level_1) return level2;

			if ( level2 == NovaReady.Level_2) return level1;
			if ( level1 == NovaReady.Level_2) return level2;

			if ( level2 == NovaReady.Level_3) return level1;

		    return level2;
		}

		public void Save (string fileName)
		{
			Cryptography.SaveEncrypted(fileName, this, GetKey(), GetIV(), Cryptography.EncryptionAlgorithm.TripleDES);
		}

		public static NovaReadyDataTable Load (string fileName)
		{
			return (NovaReadyDataTable)Cryptography.LoadDecrypted (fileName, GetKey(), GetIV(), Cryptography.EncryptionAlgorithm.TripleDES);
		}
	}
	#endregion

    #region NovaRegisteredDataTable

	[Serializable]
	public sealed class NovaRegisteredDataTable
	{
        private Hashtable _hashtable = new Hashtable();

		public NovaReadyData GetValue (
            string key
            )
		{
			if ( _hashtable.ContainsKey (key) )
			{
				return (NovaReadyData)_hashtable[key];
			}

			return null;
		}

		public Hashtable Table
		{
			get
			{
				return _hashtable;
			}
			set
			{
				_hashtable = value;
			}
		}

		public void Add (
            string key,
            NovaReadyData value
            )
		{
			if ( _hashtable.ContainsKey (key) )
			{
				_hashtable.Remove (key);
			}

			_hashtable.Add (key, value);
		}

		private static byte[] GetKey () { return Cryptography.GetEntry (2,3); }
		private static byte[] GetIV () { return Cryptography.GetEntry (3, 1); }
        
		/// <summary>
		/// Saves the NovaRegisteredDataTable
		/// </summary>
		public void Save ()
		{
			string fileName = EcoEnvironment.NovaRegisteredFileName ();
			Save (fileName);
		}
	    
		public static NovaRegisteredDataTable Load ()
		{
			return Load (EcoEnvironment.NovaRegisteredFileName ());
		}

		public void Save (
            string fileName
            )
		{
			Cryptography.SaveEncrypted(fileName, this, GetKey(), GetIV(), Cryptography.EncryptionAlgorithm.TripleDES);
		}

		public static NovaRegisteredDataTable Load (
            string fileName
            )
		{
			// A missing file is not an error: the folder is created if needed, and an empty table
			// is saved and returned, so later loads find a file.
			if (!System.IO.File.Exists (fileName))
			{
				string path = System.IO.Path.GetDirectoryName (fileName);

				if (!System.IO.Directory.Exists (path))
				{
					FilePath.CreateFolderIfNotExists (path, false);
				}

			    var dataTable = new NovaRegisteredDataTable();
				dataTable.Save (fileName);
				return dataTable;
			}

			return (NovaRegisteredDataTable)Cryptography.LoadDecrypted (fileName, GetKey(), GetIV(), Cryptography.EncryptionAlgorithm.TripleDES);
		}

	    public bool IsUnregisteredOnlyPresent
	    {
	        get
	        {
                // An empty table gives false; otherwise the result is true only when no entry is
                // at Level_1.
                if (Table.Count == 0)
                    return false;

	            foreach (NovaReadyData data in Table.Values)
	            {
	                if (data.NovaReady == NovaReady.Level_1)
	                    return false;
	            }

	            return true;
	        }
	    }
	}

    #endregion

    #region NovaReadyData

	[Serializable]
	public class NovaReadyData
	{
		private NovaReady _novaReady;
		private DateTime _dateTime;
	    
		/// <summary>
		/// Leaves the level at NotReady, the zero byte, and the time at the DateTime default.
		/// </summary>
		public NovaReadyData ()
		{
		}

		public NovaReadyData (
            NovaReady novaReady
            ) : this (novaReady, DateTime.Now)
		{
		}

		public NovaReadyData (
            NovaReady novaReady, 
            DateTime dateTime
            )
		{
			this.NovaReady = novaReady;
			this.DateTime = dateTime;
		}

		public NovaReady NovaReady
		{
			get
			{
				return _novaReady;
			}
			set
			{
				_novaReady = value;
			}
		}

		public DateTime DateTime
		{
			get
			{
				return _dateTime;
			}
			set
			{
				_dateTime = value;
			}
		}
	}
	#endregion
}
