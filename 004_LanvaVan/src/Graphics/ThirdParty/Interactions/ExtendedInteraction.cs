/*
 * Abstract base for plot interactions that adds a selection-started flag and configurable mouse
 * buttons and key code, which subclasses compare against incoming events. Reset clears only that
 * flag, so subclasses that override it clear their own state and then call it.
 */
using System.Windows.Forms;
using System.Drawing;
using LanvaVan.NPlot;

namespace LanvaVan.Graphics.ThirdParty.Interactions
{
	public abstract class ExtendedInteraction : NPlotSurface.Interactions.Interaction
	{

		protected bool _selectionInitiated = false;
		protected Point _unset= new Point(-1,-1);

		private MouseButtons _mouseButtonResponse = MouseButtons.Left;
		private MouseButtons _mouseButtonResponseEnd = MouseButtons.Right;
		private Keys _keyCode;

		public virtual void Reset() 
		{
			_selectionInitiated = false;
		}

		public bool SelectionInitiated { get {return _selectionInitiated;} }

		public MouseButtons MouseButtonResponse 
		{
			get { return _mouseButtonResponse; }
			set { _mouseButtonResponse = value; }
		}

		public MouseButtons MouseButtonResponseEnd 
		{
			get { return _mouseButtonResponseEnd; }
			set { _mouseButtonResponseEnd = value; }
		}

		public Keys KeyCodeResponse 
		{
			get { return _keyCode; }
			set { _keyCode = value; }
		}
	}
}
