/*
 * Exceptions thrown by the version search. IllegalVersionNumber carries the running version as its
 * message together with the searching RemoteVersionControl, and it drives the role retry in
 * SearchNewVersions. UrlNotFound reports base URLs that failed the URI checks. NoConnection
 * reports servers or directory structures that could not be read.
 */
namespace LanvaVan.Utils
{
  using System;

  /// <summary>
  /// Defines a class that represents an IllegalVersionNumber procedure.
  /// </summary>
  [Serializable]
  public class IllegalVersionNumber : SystemException
  {
    /// <summary>
    /// Member variable holding the object.
    /// </summary>
    RemoteVersionControl _thisObjectIsPerfectlyOk;

    /// <summary>
    /// Initializes a new instance of the IllegalVersionNumber procedure.
    /// </summary>
    /// <param name="Text">
    /// The text.
    /// </param>
    /// <param name="theObject">
    /// The object.
    /// </param>
    public IllegalVersionNumber(string Text, RemoteVersionControl theObject)
      : base(Text)
    {
      // Keeping the reference lets a handler inspect the searcher after the failure, such as its
      // role or the entries it collected.
      TheObject = theObject;
    }

    /// <summary>
    /// Gets or sets the object.
    /// </summary>
    public RemoteVersionControl TheObject
    {
      get { return _thisObjectIsPerfectlyOk; }
      private set { this._thisObjectIsPerfectlyOk = value; }
    }
  }

  /// <summary>
  /// Defines a class that represents an UrlNotFound procedure.
  /// </summary>
  [Serializable]
  public class UrlNotFound : SystemException
  {
    /// <summary>
    /// Initializes a new instance of the UrlNotFound procedure.
    /// </summary>
    /// <param name="Text">
    /// The text.
    /// </param>
    public UrlNotFound(string Text)
      : base(Text)
    {
    }
  }
 
  /// <summary>
  /// Defines a class that represents an NoConnection procedure.
  /// </summary>
  [Serializable]
  public class NoConnection : SystemException
  {
    /// <summary>
    /// Initializes a new instance of the NoConnection procedure.
    /// </summary>
    /// <param name="Text">
    /// The text.
    /// </param>
    public NoConnection(string Text) : base(Text)
    {
    }
  }
}
