/*
 * Holds fixed RGB color tables for several color schemes, plus two helpers that pick colors from
 * them using a Theme's ColorScheme. GetFaintThemeColor maps a scheme to a light tint. For the
 * System scheme it reads the live ActiveCaption system color to decide which tint fits.
 * SetThemeForeAndBackColors gives a control the chosen scheme's Control color as background and
 * its ActiveCaption color as foreground. For a DataGrid it then overrides those two and sets grid
 * line and header colors. Both helpers read the static fields below, so editing a value here
 * changes every control themed through them.
 */
using System.Drawing;
using LanvaVan.Utils.Controls;
using System.Windows.Forms;

namespace LanvaVan.Utils.Collections
{
    /// <summary>
    /// Every member is static, and the color fields are writable rather than readonly, so
    /// reassigning one at run time changes what every later call to either helper returns.
    /// </summary>
    public class DefaultColors
    {
        /// <summary>
        /// Returns an appropriate color for a theme
        /// </summary>
        public static Color GetFaintThemeColor( Theme theme )
        {
            // theme must not be null, because its ColorScheme is read first. Blue, OliveGreen and
            // Silver map straight to their faint tints, System is resolved at run time, and any
            // other scheme value falls to FaintGrey.
            switch ( theme.ColorScheme )
            {
                case ColorScheme.Blue:
                    return FaintThemeBlue;
                case ColorScheme.OliveGreen:
                    return FaintOliveGreen;
                case ColorScheme.Silver:
                    return FaintSilver;
                case ColorScheme.System:
                    // The colors are compared through ToArgb because Color equality also weighs
                    // whether a value came from a known color, so a KnownColor and a FromArgb
                    // value with the same channels would not be equal under ==. For example, a
                    // live caption of (0, 84, 227) matches ActiveCaption_Blue and yields
                    // FaintThemeBlue (194, 211, 252).
                    int argb = Color.FromKnownColor( KnownColor.ActiveCaption ).ToArgb();
                    if ( argb == ActiveCaption_Blue.ToArgb() )
                        return FaintThemeBlue;
                    if ( argb == ActiveCaption_OliveGreen.ToArgb() )
                        return FaintOliveGreen;
                    // A caption color that matches neither table, such as a customised one, is
                    // treated as silver here, not grey.
                    return FaintSilver;
                default:
                    // Only scheme values other than the four named above reach this neutral tint.
                    return FaintGrey;
            } 
        }

        #region window colors
        // System colors for each of the color schemes.
        // (Active Caption is the bar at the top of an active window or dialog box).
        public static Color ActiveBorder_Blue           = Color.FromArgb(212, 208, 200);
        /// <summary>
        /// Each scheme block below defines the same set of names with a scheme suffix. Many entries
        /// are identical across schemes; those that differ include ActiveCaption, Desktop,
        /// HighLight and InactiveCaption. GetFaintThemeColor compares the live caption against
        /// ActiveCaption_Blue, so changing this value changes whether the System scheme is
        /// recognised as blue.
        /// </summary>
        public static Color ActiveCaption_Blue          = Color.FromArgb( 0 ,  84, 227);
        public static Color ActiveCaptionText_Blue      = Color.FromArgb(255, 255, 255);
        public static Color AppWorkSpace_Blue           = Color.FromArgb(128, 128, 128);
        /// <summary>
        /// Under the Blue scheme, SetThemeForeAndBackColors uses this as a control's back color,
        /// with ActiveCaption_Blue as its fore color.
        /// </summary>
        public static Color Control_Blue                = Color.FromArgb(236, 233, 216);
        public static Color ControlDark_Blue            = Color.FromArgb(172, 168, 153);
        public static Color ControlDarkDark_Blue        = Color.FromArgb(113, 111, 100);
        public static Color ControlLight_Blue           = Color.FromArgb(241, 239, 226);
        public static Color ControlLightLight_Blue      = Color.FromArgb(255, 255, 255);
        public static Color ControlText_Blue            = Color.FromArgb(255, 255, 255);
        public static Color Desktop_Blue                = Color.FromArgb(  0,  78, 152);
        public static Color GrayText_Blue               = Color.FromArgb(172, 168, 153);
        public static Color HighLight_Blue              = Color.FromArgb( 49, 106, 197);
        public static Color HighLightText_Blue          = Color.FromArgb(255, 255, 255);
        public static Color HotTrack_Blue               = Color.FromArgb(  0,   0, 128);
        public static Color InactiveBorder_Blue         = Color.FromArgb(212, 208, 200);
        public static Color InactiveCaption_Blue        = Color.FromArgb(122, 150, 223);
        public static Color InactiveCaptionText_Blue    = Color.FromArgb(216, 228, 248);
        public static Color Info_Blue                   = Color.FromArgb(255, 255, 225);
        public static Color InfoText_Blue               = Color.FromArgb(  0,   0,   0);
        public static Color Menu_Blue                   = Color.FromArgb(255, 255, 255);
        public static Color MenuText_Blue               = Color.FromArgb(  0,   0,   0);
        public static Color ScrollBar_Blue              = Color.FromArgb(212, 208, 200);
        public static Color Window_Blue                 = Color.FromArgb(255, 255, 255);
        public static Color WindowFrame_Blue            = Color.FromArgb(  0,   0,   0);
        public static Color WindowText_Blue             = Color.FromArgb(  0,   0,   0);

        public static Color ActiveBorder_OliveGreen     = Color.FromArgb(212, 208, 200);
        /// <summary>
        /// This value does two jobs. It is the second caption GetFaintThemeColor tests for the
        /// System scheme, and it is the fore, grid line and header color set under OliveGreen.
        /// </summary>
        public static Color ActiveCaption_OliveGreen    = Color.FromArgb(139, 161, 105);
        public static Color ActiveCaptionText_OliveGreen= Color.FromArgb(255, 255, 255);
        public static Color AppWorkSpace_OliveGreen     = Color.FromArgb(128, 128, 128);
        public static Color Control_OliveGreen          = Color.FromArgb(236, 233, 216);
        public static Color ControlDark_OliveGreen      = Color.FromArgb(172, 168, 153);
        public static Color ControlDarkDark_OliveGreen  = Color.FromArgb(113, 111, 100);
        public static Color ControlLight_OliveGreen     = Color.FromArgb(241, 239, 226);
        public static Color ControlLightLight_OliveGreen= Color.FromArgb(255, 255, 255);
        public static Color ControlText_OliveGreen      = Color.FromArgb(255, 255, 255);
        public static Color Desktop_OliveGreen          = Color.FromArgb(157, 172, 189);
        public static Color GrayText_OliveGreen         = Color.FromArgb(172, 168, 153);
        public static Color HighLight_OliveGreen        = Color.FromArgb(147, 160, 112);
        public static Color HighLightText_OliveGreen    = Color.FromArgb(255, 255, 255);
        public static Color HotTrack_OliveGreen         = Color.FromArgb(  0,   0, 128);
        public static Color InactiveBorder_OliveGreen   = Color.FromArgb(212, 208, 200);
        public static Color InactiveCaption_OliveGreen  = Color.FromArgb(212, 214, 186);
        public static Color InactiveCaptionText_OliveGreen = Color.FromArgb(255, 255, 255);
        public static Color Info_OliveGreen             = Color.FromArgb(255, 255, 225);
        public static Color InfoText_OliveGreen         = Color.FromArgb(  0,   0,   0);
        public static Color Menu_OliveGreen             = Color.FromArgb(255, 255, 255);
        public static Color MenuText_OliveGreen         = Color.FromArgb(  0,   0,   0);
        public static Color ScrollBar_OliveGreen        = Color.FromArgb(212, 208, 200);
        public static Color Window_OliveGreen           = Color.FromArgb(255, 255, 255);
        public static Color WindowFrame_OliveGreen      = Color.FromArgb(  0,   0,   0);
        public static Color WindowText_OliveGreen       = Color.FromArgb(  0,   0,   0);

        public static Color ActiveBorder_Silver      = Color.FromArgb(212, 208, 200);
        public static Color ActiveCaption_Silver     = Color.FromArgb(192, 192, 192);
        /// <summary>
        /// Silver is the only scheme whose ActiveCaptionText is dark, (14, 16, 16), where the other
        /// blocks use white.
        /// </summary>
        public static Color ActiveCaptionText_Silver = Color.FromArgb( 14,  16,  16);
        public static Color AppWorkSpace_Silver      = Color.FromArgb(128, 128, 128);
        public static Color Control_Silver           = Color.FromArgb(224, 223, 227);
        public static Color ControlDark_Silver       = Color.FromArgb(157, 157, 161);
        public static Color ControlDarkDark_Silver   = Color.FromArgb(113, 111, 100);
        public static Color ControlLight_Silver      = Color.FromArgb(241, 239, 226);
        public static Color ControlLightLight_Silver = Color.FromArgb(255, 255, 255);
        public static Color ControlText_Silver       = Color.FromArgb(  0,   0,   0);
        public static Color Desktop_Silver           = Color.FromArgb( 88,  87, 104);
        public static Color GrayText_Silver          = Color.FromArgb(172, 168, 153);
        public static Color HighLight_Silver         = Color.FromArgb(178, 180, 191);
        public static Color HighLightText_Silver     = Color.FromArgb(  0,   0,   0);
        public static Color HotTrack_Silver          = Color.FromArgb(100, 139, 203);
        public static Color InactiveBorder_Silver    = Color.FromArgb(212, 208, 200);
        public static Color InactiveCaption_Silver   = Color.FromArgb(255, 255, 255);
        public static Color InactiveCaptionText_Silver = Color.FromArgb(162, 161, 161);
        public static Color Info_Silver              = Color.FromArgb(255, 255, 225);
        public static Color InfoText_Silver          = Color.FromArgb(  0,   0,   0);
        public static Color Menu_Silver              = Color.FromArgb(255, 255, 255);
        public static Color MenuText_Silver          = Color.FromArgb(  0,   0,   0);
        public static Color ScrollBar_Silver         = Color.FromArgb(212, 208, 200);
        public static Color Window_Silver            = Color.FromArgb(255, 255, 255);
        public static Color WindowFrame_Silver       = Color.FromArgb(  0,   0,   0);
        public static Color WindowText_Silver        = Color.FromArgb(  0,   0,   0);

        public static Color ActiveBorder_Classic       = Color.FromArgb(212, 208, 200);
        /// <summary>
        /// The Classic block backs the default branches of SetThemeForeAndBackColors, so any scheme
        /// not matched by name gets Control_Classic (212, 208, 200) behind ActiveCaption_Classic
        /// (10, 36, 106). GetFaintThemeColor's default uses FaintGrey instead of a Classic entry.
        /// </summary>
        public static Color ActiveCaption_Classic      = Color.FromArgb( 10,  36, 106);
        public static Color ActiveCaptionText_Classic  = Color.FromArgb(255, 255, 255);
        public static Color AppWorkSpace_Classic       = Color.FromArgb(128, 128, 128);
        public static Color Control_Classic            = Color.FromArgb(212, 208, 200);
        public static Color ControlDark_Classic        = Color.FromArgb(128, 128, 128);
        public static Color ControlDarkDark_Classic    = Color.FromArgb( 64,  64,  64);
        public static Color ControlLight_Classic       = Color.FromArgb(212, 208, 200);
        public static Color ControlLightLight_Classic  = Color.FromArgb(255, 255, 255);
        public static Color ControlText_Classic        = Color.FromArgb(  0,   0,   0);
        public static Color Desktop_Classic            = Color.FromArgb( 58, 110, 165);
        public static Color GrayText_Classic           = Color.FromArgb(128, 128, 128);
        public static Color HighLight_Classic          = Color.FromArgb( 10,  36, 106);
        public static Color HighLightText_Classic      = Color.FromArgb(255, 255, 255);
        public static Color HotTrack_Classic           = Color.FromArgb(  0,   0, 128);
        public static Color InactiveBorder_Classic     = Color.FromArgb(212, 208, 200);
        public static Color InactiveCaption_Classic    = Color.FromArgb(128, 128, 128);
        public static Color InactiveCaptionText_Classic = Color.FromArgb(212, 208, 200);
        public static Color Info_Classic               = Color.FromArgb(255, 255, 225);
        public static Color InfoText_Classic           = Color.FromArgb(  0,   0,   0);
        public static Color Menu_Classic               = Color.FromArgb(255, 255, 255);
        public static Color MenuText_Classic           = Color.FromArgb(  0,   0,   0);
        public static Color ScrollBar_Classic          = Color.FromArgb(212, 208, 200);
        public static Color Window_Classic             = Color.FromArgb(255, 255, 255);
        public static Color WindowFrame_Classic        = Color.FromArgb(  0,   0,   0);
        public static Color WindowText_Classic         = Color.FromArgb(  0,   0,   0);

        /// <summary>
        /// Menu bar colors are defined only for OliveGreen, Blue and Silver; there is no Classic
        /// entry.
        /// </summary>
        public static Color MenuBar_OliveGreen         = Color.FromArgb(217, 217, 167);
        public static Color MenuBar_Blue               = Color.FromArgb(158, 190, 245);
        public static Color MenuBar_Silver             = Color.FromArgb(215, 215, 221);

        // 'Faint' colors are lighter versions of named colors
        public static Color FaintOliveGreen = Color.FromArgb(217, 220, 190);
        /// <summary>
        /// FaintThemeBlue, FaintOliveGreen and FaintSilver are what GetFaintThemeColor returns for
        /// the matching scheme, including when the System scheme is matched by caption color.
        /// </summary>
        public static Color FaintThemeBlue = Color.FromArgb(194, 211, 252);
        public static Color FaintSilver = Color.FromArgb(230, 230, 235);
        /// <summary>
        /// The plain faint tints keep the named channel at 255 and raise the other channels to 200,
        /// as in FaintRed (255, 200, 200) and FaintCyan (200, 255, 255). FaintGrey instead uses 224
        /// on all three channels and is the fallback for unmatched schemes.
        /// </summary>
        public static Color FaintRed = Color.FromArgb(255,200,200);
        public static Color FaintGreen = Color.FromArgb(200, 255, 200);
        public static Color FaintBlue = Color.FromArgb(200, 200, 255);
        public static Color FaintYellow = Color.FromArgb(255, 255, 200);
        public static Color FaintMagenta = Color.FromArgb(255, 200, 255);
        public static Color FaintCyan = Color.FromArgb(200, 255, 255);
        public static Color FaintGrey = Color.FromArgb(224, 224, 224);
        /// <summary>
        /// The three Office2003Style colors belong to no scheme, and neither helper chooses them.
        /// </summary>
        public static Color Office2003StyleSelected = Color.FromArgb( 255, 238, 194 );
        public static Color Office2003StyleSelectedIconBackground = Color.FromArgb( 254, 128, 62 );
        public static Color Office2003StyleUnselectedIconBackground = Color.FromArgb( 255, 192, 111 );
        #endregion

        /// <summary>
        /// Both control and theme must be non-null. The System case reads SystemColors rather than
        /// a fixed table, while every unnamed scheme value takes the Classic entries.
        /// </summary>
        public static void SetThemeForeAndBackColors( Control control, Theme theme )
        {
            switch ( theme.ColorScheme )
            {
                case ColorScheme.System :
                    control.BackColor = System.Drawing.SystemColors.Control;
                    control.ForeColor = System.Drawing.SystemColors.ActiveCaption;
                    break;
                case ColorScheme.Blue :
                    control.BackColor = DefaultColors.Control_Blue;
                    control.ForeColor = DefaultColors.ActiveCaption_Blue;
                    break;
                case ColorScheme.OliveGreen :
                    control.BackColor = DefaultColors.Control_OliveGreen            ;
                    control.ForeColor = DefaultColors.ActiveCaption_OliveGreen;
                    break;
                case ColorScheme.Silver :
                    control.BackColor = DefaultColors.Control_Silver ;
                    control.ForeColor = DefaultColors.ActiveCaption_Silver ;
                    break;
                default :
                    control.BackColor = DefaultColors.Control_Classic ;
                    control.ForeColor = DefaultColors.ActiveCaption_Classic;
                    break;
            }

            // This block runs after the first switch, so for a DataGrid the back and fore colors
            // just set are overwritten with GhostWhite and Black. AlternatingBackColor gets the
            // same GhostWhite, so rows do not alternate in shade. Non-grid controls keep the
            // scheme's Control and ActiveCaption colors.
            if ( control is DataGrid )
            {
                DataGrid grid = control as DataGrid;
                grid.AlternatingBackColor = Color.GhostWhite;
                grid.BackColor = Color.GhostWhite;
                grid.ForeColor = Color.Black;
                // Grid lines and the header background both take the scheme's ActiveCaption color,
                // matching the ForeColor choice of the first switch, and unmatched schemes again
                // fall to the Classic entry.
                switch ( theme.ColorScheme )
                {
                    case ColorScheme.System :
                        grid.GridLineColor = System.Drawing.SystemColors.ActiveCaption;
                        grid.HeaderBackColor = System.Drawing.SystemColors.ActiveCaption;
                        break;
                    case ColorScheme.Blue :
                        grid.GridLineColor = ActiveCaption_Blue;
                        grid.HeaderBackColor = ActiveCaption_Blue;
                        break;
                    case ColorScheme.OliveGreen :
                        grid.GridLineColor = ActiveCaption_OliveGreen;
                        grid.HeaderBackColor = ActiveCaption_OliveGreen;
                        break;
                    case ColorScheme.Silver :
                        grid.GridLineColor = ActiveCaption_Silver;
                        grid.HeaderBackColor = ActiveCaption_Silver;
                        break;
                    default :
                        grid.GridLineColor = ActiveCaption_Classic;
                        grid.HeaderBackColor = ActiveCaption_Classic;
                        break;
                }
            }
        }
    }
}
