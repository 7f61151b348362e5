using System;
using System.Collections;

namespace LanvaVan.Renteria.Apk
{
	/// <summary>
	/// Allows you to iterate through the FileNames in a particular folder on the 
	/// embedded device.
	/// </summary>
	/// <remarks>
	/// Supports .net 2.0 and above because this class supports the IEnumerator interface.
	/// </remarks>
	public class EmbFolderEnumerator : EObjectBase, IEnumerator
	{
		private int _handle;
		private FunctionCallLayer _fcl;

		/// <summary>
		/// Creates an enumerator over the files of the given embedded folder.
		/// </summary>
		internal EmbFolderEnumerator(FunctionCallLayer fcl, string folderName)
		{
			_fcl = fcl;
			// The layer is reference counted. This AddRef is balanced by the Release in
			// OnFinalRelease, so the layer outlives every call this enumerator makes.
			_fcl.AddRef();
			// A zero handle never survives construction, because CreateEmbeddedFolderEnumerator
			// throws instead of returning it.
			_handle = this.CreateEmbeddedFolderEnumerator(folderName);
		}

		/// <summary>
		/// Releases the embedded enumerator and the function call layer.
		/// </summary>
		protected override void OnFinalRelease(bool disposing)
		{
			if (!m_Disposed)
			{
				// Releasing on the device goes through _fcl, so it must come before _fcl.Release.
				// It zeroes _handle, so it runs at most once.
				if( _handle != 0 )
				{
					ReleaseEmbeddedFolderEnumerator();
				}
				if( _fcl != null )
				{
					_fcl.Release();
				}
				_fcl = null;
			}
			m_Disposed = true;
		}

		/// <summary>
		/// Set the enumerator to its initial position, which is before the first file.
		/// </summary>
		/// <exception cref="System.NotImplementedException">Is always thrown.</exception>
		public void Reset()
		{
			throw new NotImplementedException("EmbFolderEnumerator::Reset");
		}

		/// <summary>
		/// Get the fullfilename of the current file of the embedded folder enumerator.
		/// </summary>
		/// <returns>The full file name.</returns>
		public string GetCurrentFullFileName()
		{
			// The dash string only fills the result slot. The device's file name comes back in
			// parameters[1].
			string retvalue = new string('-', 100);
			object[] parameters = new object[]{_handle, retvalue};

			this._fcl.CallEmbeddedFunction(FGH.FileIO.GroupId, 11, ref parameters);

			return Convert.ToString(parameters[1]);
		}

		/// <summary>
		/// Gets the current file in the embedded folder enumerator.
		/// </summary>
		public Object Current
		{
			get
			{
				return this.GetCurrentFullFileName();
			}
		}

		/// <summary>
		/// Advances the enumerator to the next file.
		/// </summary>
		/// <returns>A boolean value</returns>
		public bool MoveNext()
		{
			int retvalue = 0;
			object[] parameters = new object[]{_handle, retvalue};

			this._fcl.CallEmbeddedFunction(FGH.FileIO.GroupId, 10, ref parameters);
			// Any positive value means a further file is available. Zero or a negative value ends
			// the enumeration.
			return Convert.ToInt32(parameters[1]) > 0;
		}

		private int CreateEmbeddedFolderEnumerator(string folderName)
		{
			int retvalue = 0;
			object[] parameters = new object[]{folderName, retvalue};

			this._fcl.CallEmbeddedFunction(FGH.FileIO.GroupId, FGH.FileIO.FunctionId.FolderEnumCreate, ref parameters);

			retvalue = Convert.ToInt32(parameters[1]);
			// Zero is the device's failure value for a handle, so it is never stored in _handle.
			if( retvalue == 0 )
			{
				throw new ApkException("Cannot CreateEmbeddedFolderEnumerator");
			}
			return retvalue;
		}

		private void ReleaseEmbeddedFolderEnumerator()
		{
			object[] parameters = new object[]{_handle};

			this._fcl.CallEmbeddedFunction(FGH.FileIO.GroupId, FGH.FileIO.FunctionId.FolderEnumRelease, ref parameters);
			_handle = 0;
		}
	}
}
