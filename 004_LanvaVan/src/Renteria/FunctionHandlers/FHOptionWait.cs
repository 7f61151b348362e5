using System.ComponentModel;
using LanvaVan.Renteria.Apk;
using LanvaVan.Renteria.Options;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using System;

namespace LanvaVan.Renteria.FunctionHandlers
{
    /// <summary>
    /// A wait step that can carry one HOption, stored as a command parameter that is expected at
    /// index 3.
    /// </summary>
    [Serializable]
    [DefaultProperty("Time")]
    [MainParameter("Time", false)]
    public class FHOptionWait : FHWait, IOptionSupport
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FHOptionWait"/> class.
        /// </summary>
        public FHOptionWait(double time)
            : base(time)
        {
            ViewDataID = "FHOptionWait";
            CommandParameters13.Add(
                new CommandHParameter("Options", "Options",new HObjectParameter(null), 
                IParameterDirection.InOut, true));
            // sets parent for all parameters
            CommandParameters13.SetParent(this);
        }

        #endregion

        /// <summary>
        /// Put all host options into the options container.
        /// </summary>
        public override void SyncHostToEmbedded()
        {
            base.SyncHostToEmbedded();
            // Options may be null, in which case only the wait itself is synced.
            Options?.SyncHostToEmbedded();
}

        /// <summary>
        /// Gets or sets the post scan option.
        /// Command parameter.
        /// </summary>
        /// <value>The options.</value>
        public HOption Options
        {
            get
            {
                // Older serialized instances may lack the parameter; it is inserted at index 3 so
                // the fixed index used below keeps working.
                if (!CommandParameters13.Contains("Options"))
                {
                    var param = new CommandHParameter("Options", "Options",new HObjectParameter(null),
                    IParameterDirection.InOut,true);
                    param.Parent = this;
                    CommandParameters13.Insert(3, param);
                }
                return CommandParameters13[3].Value as HOption;
            }
            set
            {
                // The setter does not add the parameter when it is missing; read Options first to
                // make sure it exists.
                CommandParameters13[3].Value = value;
            }
        }

        #region IOptionSupport Members

        /// <summary>
        /// Gets a value indicating whether this command instance 
        /// supports any prescan option.
        /// </summary>
        public bool IsPreScanOptionSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this command instance
        /// supports any post scan option.
        /// </summary>
        public bool IsPostScanOptionSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Sets the given option at this command.
        /// If an option with the same id already
        /// exists, it will be replaced.
        /// </summary>
        /// <param name="option">The option.</param>
        public void SetOption(HOption option)
        {
            HOption.SetOption(option, this);
        }

        /// <summary>
        /// Sets if the command instance is a global command instance (should use global options).
        /// </summary>
        public bool IsGlobalOption { get; set; }

        /// <summary>
        /// Gets the prescan option.
        /// </summary>
        public HOption PreScanOptions { get; set; }

        /// <summary>
        /// Gets the postscan option.
        /// </summary>
        public HOption PostScanOptions { get; set; }

        /// <summary>
        /// Not supported by this command.
        /// </summary>
        /// <param name="option">The option.</param>
        public void SetPreScanOption(HOption option)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Not supported by this command.
        /// </summary>
        /// <param name="option">The option.</param>
        public void SetPostScanOption(HOption option)
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Binds the given cutoff option to this command.
        /// </summary>
        /// <param name="option">The option.</param>
        public void BindOption(HOptionCutoffOnCalculatedProperty option)
        {
            option.BindOption(this);
        }
    }
}
