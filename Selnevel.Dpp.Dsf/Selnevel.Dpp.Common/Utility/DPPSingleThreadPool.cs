namespace Selnevel.Dpp.Common.Utility
{
	/// <summary>
	/// DPPThreadPool with a single thread: the work items run one at a time in the order they were
	/// queued.
	/// </summary>
	public class DPPSingleThreadPool : DPPThreadPool
	{
		public DPPSingleThreadPool(uint[] acceptedEvents)
			: base(acceptedEvents, 1)
		{
		}
	}
}
