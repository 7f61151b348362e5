/*
 * Collection editor that offers three item types for new entries: short levels, short setpoint
 * levels and nested level containers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

#pragma warning disable 1591

namespace LanvaVan.Renteria.Levels
{
	public class ELevelsCollectionEditor : CollectionEditor
	{
		private readonly Type[] _types;

		public ELevelsCollectionEditor(Type type)
			: base(type)
		{
			List<Type> list = new List<Type>();
			list.Add(typeof(ELevelShort));
			list.Add(typeof(ELevelShortSetpoint));
			list.Add(typeof(ELevelsContainer));

			_types = list.ToArray();
		}

		protected override Type[] CreateNewItemTypes()
		{
			return _types;
		}
	}
}
