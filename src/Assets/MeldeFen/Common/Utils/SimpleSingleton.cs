/*
 * Creates one shared instance of T the first time Instance is read while the stored field is null,
 * and returns that same object on every later read.
 */
using System;

namespace Assets.MeldeFen.Common.Utils
{
	public class SimpleSingleton<T> where T : new()
	{
		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Activator.CreateInstance<T>();
				}
				return instance;
			}
		}

		protected static T instance;
	}
}
