/*
 * Holds an IPeldaDor and the invoke delegate used to run update methods. Callers pass any delegate
 * with its arguments to Update, and any exception it throws is shown in an error box.
 */
using System;

using LanvaVan.Graphics;

using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.ViewControllers
{
	/// <summary>
	/// Steuert PeldaDor mit seiner Funktionalität.
	/// </summary>
	public class PeldaDorController
	{
		readonly IPeldaDor _peldaDor;
		readonly InvokeDelegate _invokeDelegate;

		public PeldaDorController(IPeldaDor peldaDor, InvokeDelegate invokeDelegate)
		{
			_peldaDor = peldaDor;
			_invokeDelegate = invokeDelegate;
		}

		public IPeldaDor PeldaDor
		{
			get
			{
				return _peldaDor;
			}
		}

		public void Update(Delegate UpdateMethod, params Object[] args)
		{
			try
			{
				if (_invokeDelegate != null)
				{
					// A null invoke delegate makes Update do nothing; exceptions from the delegate
					// are caught and shown, not rethrown.
					_invokeDelegate(UpdateMethod, args);
				}
			}
			catch (Exception error)
			{
				LanvaVan.Utils.ErrorBox.Show(error);
			}
		}
	}
}
