/*
 * Stores values under dot-separated keys by nesting: every part but the last names a child
 * SettingsDictionary, created on first use, and the last part holds the value. Add, lookup and
 * Remove split the key, act here on a single part and otherwise recurse into the child with the
 * first part and its dot cut off. For example, Add("a.b", 1) stores "b" = 1 in a child under "a".
 */
using System;
using System.Collections;

namespace LanvaVan.Utils.Collections
{
	/// <summary>
	/// Hashtable with nested keys
	/// </summary>
	public class SettingsDictionary: DictionaryBase
	{
		private const string _delimiter = ".";

		public object this[object key]
		{
			get {return GetValue(key);}
			set {Add(key, value);}
		}

		public void Add(object key, object value)
		{
			string[] keyParts = SplitKey((string)key);
			if(keyParts.Length == 1)
			{
				if(InnerHashtable.ContainsKey(key))
				{
					// A key that already names a sub-table cannot be overwritten by a plain value.
					if(InnerHashtable[key] is SettingsDictionary)
						throw new Exception("Key was already added as different type: " + key);
					InnerHashtable[key] = value;
				}
				else
					InnerHashtable.Add(key, value);
			}
			else
			{
				string remainingKey = ((string)key).Remove(0, keyParts[0].Length + 1);
				SettingsDictionary dict;
				if(InnerHashtable.Contains(keyParts[0]))
				{
					try
					{
						dict = (SettingsDictionary)InnerHashtable[keyParts[0]];
					}
					catch(Exception exc)
					{
						throw new Exception("Key was already added as different type: " + key, exc);
					}
					dict.Add(remainingKey, value);
					InnerHashtable[keyParts[0]] = dict;
				}
				else
				{
					dict = new SettingsDictionary();
					dict.Add(remainingKey, value);
					InnerHashtable.Add(keyParts[0], dict);
				}
			}
		}

		private object GetValue(object key)
		{
			string[] keyParts = SplitKey((string)key);
			if(keyParts.Length == 1)
			{
				if(InnerHashtable.ContainsKey(key))
					return InnerHashtable[key];
				else
					return null;
			}
			else
			{
				string remainingKey = ((string)key).Remove(0, keyParts[0].Length + 1);
				if(InnerHashtable.Contains(keyParts[0]))
				{
					// If the first part holds a plain value, this cast throws InvalidCastException
					// instead of returning null.
					return ((SettingsDictionary)InnerHashtable[keyParts[0]])[remainingKey];
					
				}
				else return null;
			}
		}

		public void Remove(object key)
		{
			string[] keyParts = SplitKey((string)key);
			if(keyParts.Length == 1)
			{
				// A missing key reads as null here, so removing an absent single-part key does
				// nothing.
				if(InnerHashtable[keyParts[0]] is SettingsDictionary)
					throw new Exception("Cannot remove entire sub table:" + key);
				InnerHashtable.Remove(key);
			}
			else
			{
				string remainingKey = ((string)key).Remove(0, keyParts[0].Length + 1);
				if(InnerHashtable.Contains(keyParts[0]))
				{
					SettingsDictionary dict = (SettingsDictionary)InnerHashtable[keyParts[0]];
					dict.Remove(remainingKey);
					// A child left empty is dropped, so removing "a.b" when it is the only entry
					// under "a" removes "a" as well.
					if(dict.Keys.Count == 0)
						InnerHashtable.Remove(keyParts[0]);
					else
						InnerHashtable[keyParts[0]] = dict;
				}
			}
		}

		public ICollection Keys
		{
			get{return InnerHashtable.Keys;}
		}

		public static string[] SplitKey(string key)
		{
			char[] separator = _delimiter.ToCharArray();
			string[] keyParts = key.Split(separator, Int32.MaxValue);
			if(keyParts.Length == 0)
				throw new Exception("Invalid key: " + key);
			foreach(string keyPart in keyParts)
			{
				// Empty parts come from keys such as "", ".a", "a." or "a..b", and these keys are
				// rejected.
				if(keyPart == null || keyPart == "")
					throw new Exception("Invalid key: " + key);
			}
			return keyParts;
		}
	}
}
