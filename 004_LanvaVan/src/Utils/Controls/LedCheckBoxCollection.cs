using System.Collections;

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// The led check boxes of a current range display, each with its current range in Tag, in
	/// the order they are shown.
	/// </summary>
	public class LedCheckBoxCollection : CollectionBase
	{
		public int Add(LedCheckBox ledCheckBox)
		{
			return List.Add(ledCheckBox);
		}

		/// <summary>
		/// Gets the check box of a current range (null when there is none).
		/// </summary>
		public LedCheckBox this[CurrentRange currentRange]
		{
			get
			{
				foreach (LedCheckBox ledCheckBox in List)
				{
					if (ledCheckBox.Tag is CurrentRange && (CurrentRange)ledCheckBox.Tag == currentRange)
					{
						return ledCheckBox;
					}
				}
				return null;
			}
		}

		public bool ContainsCurrentRange(CurrentRange currentRange)
		{
			return this[currentRange] != null;
		}
	}
}
