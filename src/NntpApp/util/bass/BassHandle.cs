/*
 * Wraps a native integer handle with value semantics: Equals and GetHashCode both use that
 * integer, so two wrappers of one handle compare equal.
 */
using System;

namespace NntpApp.util.bass
{
	public class BassHandle
	{
		private int handle;

		public BassHandle(int handle)
		{
			this.handle = handle;
		}

		public int Value
		{
			get
			{
				return this.handle;
			}
		}

		public override int GetHashCode()
		{
			return this.handle;
		}

		public override bool Equals(object obj)
		{
			return ((BassHandle)obj).handle == this.handle;
		}

		public override String ToString()
		{
			return this.handle.ToString();
		}
	}
}
