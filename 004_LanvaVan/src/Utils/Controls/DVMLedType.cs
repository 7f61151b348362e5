namespace LanvaVan.Utils.Controls
{
  ///<summary>
  ///Specifies the type of Led of the DigitalVisualMeter
  ///</summary>
  public enum DVMLedType
  {
    ///<summary>
    ///Specifies the top led
    ///</summary>
    Top,
    ///<summary>
    ///Specifies the top left led
    ///</summary>
    TopLeft,
    ///<summary>
    ///Specifies the top right led
    ///</summary>
    TopRight,
    ///<summary>
    ///Specifies the bottom led
    ///</summary>
    Bottom,
    ///<summary>
    ///Specifies the bottom left led
    ///</summary>
    BottomLeft,
    ///<summary>
    ///Specifies the bottom right led
    ///</summary>
    BottomRight,
    ///<summary>
    ///Specifies the middle led
    ///</summary>
    Middle,
    ///<summary>
    ///Specifies the decimal point led
    ///</summary>
    Point
  }
}
