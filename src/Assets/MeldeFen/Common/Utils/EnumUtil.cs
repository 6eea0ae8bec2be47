/*
 * Yields every value of the enum type T, each cast from the untyped array that Enum.GetValues
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.MeldeFen.Common.Utils
{
	public static class EnumUtil
	{
		public static IEnumerable<T> GetValues<T>()
		{
			return from object item in Enum.GetValues(typeof(T)) select (T)item;
		}
	}
}
