using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace LanvaVan.Shared.Profiles
{
	public class ProfileStack
	{
		private static ProfileStack _current;
		private List<Profile> _profiles = new List<Profile>();
		private bool _showAll = false;

		private ProfileStack()
		{ }

		/// <summary>
		/// Gets the current or last used profile stack
		/// </summary>
		public static ProfileStack Current
		{
			get
			{
				if (_current == null)
				{
					_current = new ProfileStack();
				}
				return _current;
			}
		}

		public bool ShowAll
		{
			get { return _showAll; }
			set
			{
				if (_showAll != value)
				{
					_showAll = value;
					OnProfileChanged(this, new EventArgs());
				}
			}
		}

		public event EventHandler ProfileChanged;
		protected void OnProfileChanged(object sender, EventArgs e)
		{
			if (ProfileChanged != null)
			{
				ProfileChanged(sender, e);
			}
		}

		/// <summary>
		/// Adds a profile to stack and update the view items visibilties accorting the stack
		/// </summary>
		public void AddProfile(Profile profile)
		{
			if (!_profiles.Contains(profile))
			{
				this._profiles.Add(profile);
				// Re-sorted after every add so IsVisible asks the lowest Priority value first;
				// OrderBy is stable, so equal priorities keep their insertion order.
				_profiles = _profiles.OrderBy(p => p.Priority).ToList();
				// Forwarded events carry the profile as sender, not the stack.
				profile.ProfileChanged += new EventHandler(OnProfileChanged);
				OnProfileChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Removes a profile from stack and update the view items visibilties accorting the stack
		/// </summary>
		public void RemoveProfile(Profile profile)
		{
			if (_profiles.Contains(profile))
			{
				_profiles.Remove(profile);
				// A new delegate still unsubscribes, because delegates compare equal by target and
				// method.
				profile.ProfileChanged -= new EventHandler(OnProfileChanged);
				OnProfileChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Gets the visibily (visible or hidden) for given item
		/// </summary>
		/// <param name="item"></param>
		/// <returns>
		/// True: The item is visible or is not controlled by any profile of this stack
		/// False: The item should be hidden
		/// </returns>
		public bool IsVisible(string item)
		{
			if (item == null)
			{
				return true;
			}
			// The first profile returning a non-null value decides; null means that profile has no
			// setting for the item.
			foreach (var profile in _profiles)
			{
				var visible = profile.IsVisible(item);
				if (visible != null)
				{
					return visible.Value;
				}
			}
			return true;
		}
	}
}
