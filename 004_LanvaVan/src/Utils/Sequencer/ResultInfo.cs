using System;

namespace LanvaVan.Utils.Sequencer
{
	/// <summary>
	/// One finding of a validation or a run: how serious it is, what it says and which object
	/// (usually the command) it is about.
	/// </summary>
	[Serializable]
	public class ResultInfo
	{
		/// <summary>
		/// Error stops a procedure from running; Warning and Information are shown only.
		/// </summary>
		public enum ResultLevel
		{
			Error,
			Warning,
			Information
		}

		private ResultLevel _level;
		private string _message;
		private object _source;

		public ResultInfo(ResultLevel level, string message, object source)
		{
			_level = level;
			_message = message;
			_source = source;
		}

		public ResultLevel Level
		{
			get { return _level; }
			set { _level = value; }
		}

		public string Message
		{
			get { return _message; }
			set { _message = value; }
		}

		public object Source
		{
			get { return _source; }
			set { _source = value; }
		}

		/// <summary>
		/// For example "Error: Scan rate too high".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}: {1}", _level, _message);
		}
	}
}
