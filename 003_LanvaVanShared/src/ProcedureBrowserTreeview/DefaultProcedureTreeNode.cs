/*
 * Represents a built-in sequence in the procedure browser. The sequence is identified by a
 * SupportedSequences value, plus optional module roles and per-item optimization flags. The
 * description is never stored. Each read of ProcedureDescription or GetProcedureDescription asks
 * DefaultSequences.GetStandardProcedureDescription to build one from those three values, passing
 * true and the caller's showError flag (false for the property).
 */
using System;
using LanvaVan.Renteria;
using System.Collections.Generic;

namespace LanvaVan.Shared.ProcedureBrowserTreeview
{
	public class DefaultProcedureTreeNode : ProcedureTreeNode
	{
		#region private fields
		private DefaultSequences.SupportedSequences _supportedSequence;
		private List<ModuleRole> _additionalModules = new List<ModuleRole>();
		private List<bool> _optimized = new List<bool>();
		#endregion

		#region ctor
		public DefaultProcedureTreeNode(string text, DefaultSequences.SupportedSequences supportedSequence)
		{
			Text = text;
			SupportedSequence = supportedSequence;
			// The description is already built here. In the four-argument constructor, this
			// chained call runs before AdditionalModules and Optimized are assigned, so the
			// tooltip comes from the empty default lists. The description must carry at least one
			// remark.
			ToolTipText = ProcedureDescription.Remarks[0];
		}

		public DefaultProcedureTreeNode(string text,
			DefaultSequences.SupportedSequences supportedSequence,
			List<ModuleRole> additionalModules, List<bool> optimized)
			: this(text, supportedSequence)
		{
			AdditionalModules = additionalModules;
			Optimized = optimized;
		}
		#endregion

		#region public properties
		public DefaultSequences.SupportedSequences SupportedSequence
		{
			get { return _supportedSequence; }
			private set { _supportedSequence = value; }
		}

		public override ProcedureDescription ProcedureDescription
		{
			get
			{
				bool showError = false;
				return DefaultSequences.GetStandardProcedureDescription(SupportedSequence, AdditionalModules, Optimized, true, showError);
			}
		}

		public override ProcedureDescription GetProcedureDescription(bool showError)
		{
			return DefaultSequences.GetStandardProcedureDescription(SupportedSequence, AdditionalModules, Optimized, true, showError);
		}

		public List<ModuleRole> AdditionalModules
		{
			get { return _additionalModules; }
			private set { _additionalModules = value; }
		}

		public List<bool> Optimized
		{
			get { return _optimized; }
			private set { _optimized = value; }
		}

		/// <summary>
		/// Yields the enum member name in square brackets; an undefined value makes Enum.GetName
		/// return null, giving "[]".
		/// </summary>
		public string ProfileItemID { get { return String.Format("[{0}]", Enum.GetName(typeof(DefaultSequences.SupportedSequences), SupportedSequence)); } }
		#endregion

	}
}
