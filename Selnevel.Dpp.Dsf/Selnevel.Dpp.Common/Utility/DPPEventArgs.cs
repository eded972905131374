using System;

namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// Event data that carries one value.
	/// </summary>
	public class DPPEventArgs<T> : EventArgs
	{
		public DPPEventArgs(T value)
		{
			this.Value = value;
		}

		public T Value { get; private set; }
	}
}
