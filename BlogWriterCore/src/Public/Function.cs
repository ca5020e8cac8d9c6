/*
 * Returns a new random GUID as a hyphenated string.
 */
using System;

namespace BlogWriter.Core.Public
{
	public class Function
	{
		public static string GetGuid()
		{
			return System.Guid.NewGuid().ToString();
		}
	}
}
