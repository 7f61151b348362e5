namespace LanvaVan.Utils.Controls
{
  #region Enums

	/// <summary>The first set or defalt style</summary>
  public enum Style : int
  {
    /// <summary>Default of XP notebook style</summary>
    Default = 0,
    /// <summary>Classic .Net-style</summary>
    Classic,
    /// <summary>Microsoft Windows XP style</summary>
    WindowsXP,
    /// <summary>Microsoft Office 2000 style</summary>
    Office2000,
    /// <summary>Microsoft Office XP style</summary>
    OfficeXP,
    /// <summary>Microsoft Office 2003 style</summary>
    Office2003
  }

  /// <summary>Color sheme of the notebook</summary>
  public enum ColorScheme : int
  {
    /// <summary>The color sheme of the theme is depening on the selected visual style of the user environment.</summary>
    System = 0,
    /// <summary>Blue color sheme</summary>
    Blue,
    /// <summary>Green color sheme</summary>
    OliveGreen,
    /// <summary>Silver color sheme</summary>
    Silver
  }
  
  #endregion
}
