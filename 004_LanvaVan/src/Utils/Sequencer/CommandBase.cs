/*
 * A serializable command node. It holds a name, display texts, a type, a collection of child
 * commands and its parameter set. Text falls back to LocalizedText, which the name constructor
 * fills with the name, so a command shows its name until a text is assigned. Setting Commands
 * moves the parent link from the old child collection to the new one. Clone makes a deep copy by
 * running the command through a binary serialization round trip.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;



namespace LanvaVan.Utils.Sequencer
{
    /// <summary>
    /// A CommandBase represents one executable command
    /// containing additional name and description property
    /// </summary>
    [Serializable]
    public class CommandBase : ICommand, IUriSupport
    {
        /// <summary>
        /// Not serialized, so a clone or a loaded command starts with no TextChanged subscribers.
        /// </summary>
        [NonSerialized]
        protected ValueChangeEventHandler _textChangedEventHandler;

        private string _className;
        private string _name;
        private readonly string _uri; // serialized property -_-
        private string _text;
        private string _localizedText;
        private EnumCommandType _commandType;
        private CommandCollection _childCommands;
        private readonly CommandParameters13 _commandParameters13;

        private string _viewDataID;
        public string ViewDataID
        {
            get => _viewDataID;
            set => _viewDataID = value;
        }

        /// <summary>
        /// The child collection is created with this command as its owner. Name, LocalizedText and
        /// Uri start as empty strings, not null.
        /// </summary>
        public CommandBase()
        {
            _childCommands = new CommandCollection(this);
            _commandParameters13 = new CommandParameters13();
            _name = string.Empty;
            _localizedText = string.Empty;
            _uri = string.Empty;
        }

        /// <summary>
        /// Example: new CommandBase("OpenValve") gives Name, LocalizedText and Text all equal to
        /// "OpenValve".
        /// </summary>
        public CommandBase(string name) : this()
        {
            _name = name;
            LocalizedText = Name;
        }

        #region ICommand Members

        /// <summary>
        /// The name of this command e.g. OpenValve
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The name of this command e.g. OpenValve
        /// </summary>
        public string Text
        {
            // An empty or null _text counts as unset, so assigning "" makes Text show
            // LocalizedText again.
            get { return String.IsNullOrEmpty(_text) ? _localizedText : _text; }
            set
            {
                // Assigning the same value raises no TextChanged event.
                if (_text == value)
                    return;

                _text = value;
                OnTextChanged(new ValueChangeEventArgs(_text));
            }
        }

        /// <summary>
        /// The localized name of this command e.g. HPLC Pump
        /// </summary>
        public string LocalizedText
        {
            get { return _localizedText; }
            set { _localizedText = value; }
        }

        public event ValueChangeEventHandler TextChanged
        {
            add { _textChangedEventHandler += value; }
            remove { _textChangedEventHandler -= value; }
        }

        protected void OnTextChanged(ValueChangeEventArgs e)
        {
            if (_textChangedEventHandler != null)
                _textChangedEventHandler(this, e);
        }

        [Obsolete("Who uses the Uri ??")]
        public string Uri
        {
            get { return _uri; }
        }

        /// <summary>
        /// The command's children
        /// </summary>
        public virtual CommandCollection Commands
        {
            set
            {
                // Detaches the old collection first, so it no longer points back to this command
                // once it has been replaced.
                if (_childCommands != null)
                    _childCommands.Parent = null;

                _childCommands = value;

                if (_childCommands != null)
                    _childCommands.Parent = this;
            }
            get { return _childCommands; }
        }

        /// <summary>
        /// The Instance Type
        /// </summary>
        public virtual string FullyQualifiedName
        {
            get { return _className; }
            set { _className = value; }
        }

        public EnumCommandType Type
        {
            get { return _commandType; }
            set { _commandType = value; }
        }

        public CommandParameters13 CommandParameters13
        {
            get { return _commandParameters13; }
        }
        #endregion

        #region Clone
        /// <summary>
        /// Round trip through memory: every object reachable from the command must be serializable,
        /// or Serialize throws. The result is null if what comes back is not an ICommand.
        /// </summary>
        public static ICommand Clone(ICommand command)
        {
            using (var ms = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                bf.Serialize(ms, command);
                ms.Position = 0;
                return bf.Deserialize(ms) as ICommand;
            }
        }
        #endregion

        /// <summary>
        /// Example: Text "HPLC Pump" and Name "Pump" give "HPLC Pump(Pump)".
        /// </summary>
        public override string ToString() => $"{Text}({Name})";
    }
}
