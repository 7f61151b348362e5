/*
 * Shows a drop-down of languages: one "(Default)" entry with no culture, plus one entry per
 * neutral culture (a language with no country). InitializeControl fills the list once from the
 * constructor, turns on sorting and selects the first item. Each entry is a LanguageItem that
 * wraps a display name and an optional CultureInfo. SelectedCulture and SelectedLanguageCode read
 * that culture back. The SelectedLanguageCode setter selects an entry by its two-letter ISO code.
 */
#region Using Directives

using System.Windows.Forms;
using System.Globalization;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;

#endregion

namespace LanvaVan.Utils.Controls
{
	/// <summary>
	/// Summary description for LanguageCombo.
	/// </summary>
	[ToolboxBitmap (typeof( LanguageCombo ), "Icons.LanguageCombo.ico")]
	public class LanguageCombo:System.Windows.Forms.ComboBox
	{		

		#region Constructors & Initialization
		public LanguageCombo( ) : base()
		{
			InitializeControl( );

		}

		protected override void OnPaint(PaintEventArgs pe)
		{
            base.OnPaint (pe);
		}
		
		/// <summary>
		/// The (Default) item holds a null CultureInfo, and both selection properties treat null as
		/// "no language".
		/// </summary>
		void InitializeControl( )
		{
			// Add (Default) item which indicates no specified language
			Items.Add( new LanguageItem( ) );

			// Synthesize items based on NeutralCultures
			// (The kind of culture contains only language setting without country setting
			foreach( CultureInfo culture in CultureInfo.GetCultures( CultureTypes.NeutralCultures ) )
				Items.Add( new LanguageItem( culture.DisplayName, culture ) );

			// Sorting goes by the text that LanguageItem.ToString returns, so items end up ordered
			// by display name rather than in the order they were added.
			Sorted = true;
			// This selects whatever item sorts first; the code never looks up the (Default) item
			// itself.
			SelectedIndex = 0;
		}
		#endregion Constructors & Initialization

		#region Public Properties
		//'// hide invisible properties
		[Localizable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		new public ComboBox.ObjectCollection Items
		{ 
			get{ return base.Items; } 
		}

		//'// control's own property
		public CultureInfo SelectedCulture
		{
			// An item must be selected. If SelectedItem is null the cast yields null and reading
			// CultureInfo throws. For the (Default) item this returns null.
			get{ return ( (LanguageItem)SelectedItem ).CultureInfo; }
		}

		public string SelectedLanguageCode
		{
			get
			{
				// Returns an empty string for the (Default) item, otherwise the culture's
				// two-letter code, for example "fr" for French.
				return ( ( (LanguageItem)SelectedItem ).CultureInfo == null )
					? ""
					: ( (LanguageItem)SelectedItem ).CultureInfo.TwoLetterISOLanguageName;
			}

			set
			{
				//'// find an item representing the specified value
				foreach( LanguageItem item in Items )
				{
					// Items with a null culture are skipped, so "" or null never match and fall
					// through to index 0. When several items match, the first in list order wins.
					if( item.CultureInfo != null && item.CultureInfo.TwoLetterISOLanguageName == value )
					{
						SelectedItem = item;
						return;
					}
				}

				//'// show (Default) item by default
				SelectedIndex = 0;
			}
		}
		#endregion Public Properties

		#region Item Class
		[Localizable( false )]
		public class LanguageItem
		{
			private CultureInfo m_CultureInfo;
			/// <summary>
			/// Every constructor chains to the two-argument one, which assigns Name, so this
			/// initial value is always replaced.
			/// </summary>
			private string      m_Name = "Default";

			#region Constructor
			public LanguageItem( string name, CultureInfo ci )
			{
				Name = name;
				CultureInfo = ci;
			}

			public LanguageItem( string name ) : this( name, null )
			{
			}

			public LanguageItem( ) : this( "(Default)", null )
			{
			}
			#endregion Constructors

			#region Public Properties
			public string Name
			{
				set{ m_Name = value; }
				get{ return m_Name; }
			}

			public CultureInfo CultureInfo
			{
				set{ m_CultureInfo = value; }
				get{ return m_CultureInfo; }
			}
			#endregion Public Properties

			#region Public Methods
			//'// display the item name in ComboBox
			public override string ToString( )
			{
				// The ComboBox displays this text and sorts by it.
				return Name;
			}
			#endregion Public Methods
		}
		#endregion Item Class
	}
}
