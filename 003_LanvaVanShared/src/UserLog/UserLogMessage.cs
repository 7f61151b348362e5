/*
 * Provides an application-wide user log: one static collection of messages, reached through
 * UserLog.Messages. Each message records its text, severity, optional source, timestamp, and
 * whether the user may remove it. The shorter constructors chain to the full one, defaulting the
 * source to null, the timestamp to DateTime.Now, and removability to true. The collection's helper
 * methods build messages through these constructors.
 */
using System;
using LanvaVan.Utils.Collections;

namespace LanvaVan.Shared.UserLog
{
  /// <summary>
  /// UserLog enthält statische Objekte/Methoden im Zusammenhang mit UserLog
  /// </summary>
  public class UserLog
  {
     /// <summary>
     /// The private constructor prevents instances; the type only serves as a holder for the enum
     /// and the shared collection.
     /// </summary>
     private UserLog()
     {
    }

    public enum MessageState
    {
      Information,
      Warning,
      Error
    }


    /// <summary>
    /// One instance is created once for the process, so every caller adds to and reads from the
    /// same list.
    /// </summary>
    private static readonly UserlogMessageCollection s_messages = new UserlogMessageCollection();
    public static UserlogMessageCollection Messages {get {return s_messages;}}
  }
  
  public class UserLogMessage
  {
    string _message;
    public object _messageSource;
    DateTime _timeStamp;
    UserLog.MessageState _messageState;
    bool _isUserRemovable;

    public UserLogMessage(string message, UserLog.MessageState state, object messageSource, DateTime timeStamp, bool userRemovable)
    {
      Message = message;
      MessageState = state;
      TimeStamp = timeStamp;
      MessageSource = messageSource;
      UserRemovable = userRemovable;
    }
    /// <summary>
    /// Every constructor except the full one ends here, so those messages are always
    /// user-removable.
    /// </summary>
    public UserLogMessage(string message, UserLog.MessageState state, object messageSource, DateTime timeStamp) : this(message, state, messageSource, timeStamp, true) { }
    /// <summary>
    /// A message built with an explicit timestamp but no source gets null as its source.
    /// </summary>
    public UserLogMessage(string message, UserLog.MessageState state, DateTime timeStamp) : this(message, state, null, timeStamp) { }
    public UserLogMessage(string message, UserLog.MessageState state, object messageSource) : this(message, state, messageSource, DateTime.Now) { }
    public UserLogMessage(string message, UserLog.MessageState state) : this(message, state, null, DateTime.Now) { }

    public DateTime TimeStamp { get { return _timeStamp; } set { _timeStamp = value; } }
    public string Message { get { return _message; } set { _message = value; } }
    public object MessageSource { get { return _messageSource; } set { _messageSource = value; } }
    public UserLog.MessageState MessageState { get { return _messageState; } set { _messageState = value; } }
    public bool UserRemovable { get { return _isUserRemovable; } set { _isUserRemovable = value; } }
  }

  /// <summary>
  /// UserlogMessageCollection provides a strong type collection of UserLogMessage objects.
  /// </summary>
  public class UserlogMessageCollection : GenericCollectionWithEvents<UserLogMessage>
  {
    /// <summary>
    /// The caller's timestamp is kept, while the source stays null.
    /// </summary>
    public int Add(string message, UserLog.MessageState state, DateTime timestamp)
    {
      return Add(new UserLogMessage(message, state, timestamp));
    }
    public int Add(string message, UserLog.MessageState state)
    {
      return Add(new UserLogMessage(message, state));
    }
    public int Add(string message, UserLog.MessageState state, object messageSource)
    {
      return Add(new UserLogMessage(message, state, messageSource));
    }

    /// <summary>
    /// The three shorthand methods differ only in severity; each stamps the current time and leaves
    /// the message removable.
    /// </summary>
    public int AddInfoMessage(string message)
    {
      return Add(message, UserLog.MessageState.Information);
    }
    public int AddWarningMessage(string message)
    {
      return Add(message, UserLog.MessageState.Warning);
    }
    public int AddErrorMessage(string message)
    {
      return Add(message, UserLog.MessageState.Error);
    }

    /// <summary>
    /// This is the only helper here that creates messages with UserRemovable false.
    /// </summary>
    public int AddPermanentMessage(string message, UserLog.MessageState state)
    {
      return Add(new UserLogMessage(message, state, null, DateTime.Now, false));
    }
  }
}
