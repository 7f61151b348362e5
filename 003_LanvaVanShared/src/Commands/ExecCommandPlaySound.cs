using System;
using System.ComponentModel;
using System.Drawing.Design;
using LanvaVan.Utils;
using LanvaVan.Utils.ComponentModel;
using LanvaVan.Utils.Sequencer;
using Microsoft.VisualBasic.Devices;

namespace LanvaVan.Shared.Commands
{
	/// <summary>
	/// This command supports sounding system sounds or
	/// a custom .wav file.
	/// </summary>
	[Serializable]
	[MainParameter("Sound", false)]
	public class ExecCommandPlaySound : ExecCommandBase
	{
		#region ParameterNames class

		/// <summary>
		/// Holds the parameter name constants for this command; only Filename is declared here.
		/// </summary>
		public class ParameterNames
		{
			#region Constants

			public const string Filename = "Filename";

			#endregion
		}

		#endregion

		#region SoundType enumeration

		/// <summary>
		/// Lists all system sounds.
		/// </summary>
		public enum SoundType
		{
			/// <summary> See SystemSounds.Asterisk </summary>
			Asterisk,
			/// <summary> See SystemSounds.Beep </summary>
			Beep,
			/// <summary> See SystemSounds.Hand </summary>
			Hand,
			/// <summary> See SystemSounds.Exclamation </summary>
			Exclamation,
			/// <summary> See SystemSounds.Question </summary>
			Question,
			/// <summary> Makes sound from user specified wav file </summary>
			CustomFile,
		}

		#endregion

		#region Member Fields

		private string _filename;
		private SoundType _sound;

		#endregion

		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ExecCommandPlaySound()
		{
			// Starts empty so the CustomFile case sees no file and falls back to the Asterisk
			// sound.
			_filename = string.Empty;

			// Name and LocalizedText both get "Play"; the display text is not localized here.
			LocalizedText = Name = "Play";
			// No parameters are added here, but SetParent still runs so any inherited parameters
			// point back to this command.
			CommandParameters13.SetParent(this);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the filename of the sound file to play.
		/// Wave file support only.
		/// </summary>
		[Description("Filename")]
		[Category("Configuration")]
		[Editor(typeof(WaveFileSelectionEditor), typeof(UITypeEditor))]
		public string Filename
		{
			get { return _filename; }
			set
			{
				_filename = value;
			}
		}

		/// <summary>
		/// Gets or sets the sound to play.
		/// </summary>
		public SoundType Sound
		{
			get { return _sound; }
			set { _sound = value; }
		}

		/// <summary>
		/// Gets the type: Misc.
		/// </summary>
		public override EnumCommandType Type
		{
			get { return EnumCommandType.Other; }
		}

		#endregion

		#region Base class overrides

		/// <summary>
		/// Invoked asynchonously.
		/// Sound the file specified by <see cref="Filename"/>.
		/// </summary>
		protected override void OnStart(object[] args)
		{
			PlayIt();
			base.OnStart(args);
		}

		/// <summary>
		/// Plays the sound specified by the 'Sound' property.
		/// </summary>
		private void PlayIt()
		{
			// The property is read once so the existence check and the later Play call use the
			// same path.
			string filename = Filename;
			Audio playWav = new Audio();
			System.Media.SystemSound first = null;

			switch (Sound)
			{
				case SoundType.Asterisk:
					first = System.Media.SystemSounds.Asterisk;
					break;

				case SoundType.Beep:
					first = System.Media.SystemSounds.Beep;
					break;

				case SoundType.Hand:
					first = System.Media.SystemSounds.Hand;
					break;

				case SoundType.Exclamation:
					first = System.Media.SystemSounds.Exclamation;
					break;

				case SoundType.Question:
					first = System.Media.SystemSounds.Question;
					break;

				// A custom file plays in the background and returns at once, so OnStart does not
				// wait for the sound to finish.
				case SoundType.CustomFile:
					if (!string.IsNullOrEmpty(filename) && System.IO.File.Exists(filename))
					{
						playWav.Play(filename, Microsoft.VisualBasic.AudioPlayMode.Background);
						return;
					}
					// A missing, empty or null filename still gives audible feedback through the
					// Asterisk sound instead of silence.
					first = System.Media.SystemSounds.Asterisk;
					break;
			}
			// Stays null only for a SoundType value outside the listed cases; such a value plays
			// nothing.
			if (first != null)
			{
				playWav.PlaySystemSound(first);
			}
		}

		#endregion
	}
}
