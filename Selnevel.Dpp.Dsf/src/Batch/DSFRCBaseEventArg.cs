using System;
using System.Runtime.Remoting.Lifetime;

namespace Selnevel.Dpp.Dsf.Batch {
	/// <summary>
	/// 通知送受信イベント(DSFRCBaseEventArg)<T>
	/// </summary>
	/// <typeparam name="T">データ</typeparam>
	/// <remarks>
	/// プロセスにまたがる通知送受信イベントを扱う
	/// </remarks>
	[Serializable]
	internal class DSFRCBaseEventArg<T> : MarshalByRefObject, IDSFRCBaseEventArg<T> where T : new() {
		/// <summary>
		/// ライフタイムサービスを初期化
		/// </summary>
		/// <returns>リース</returns>
		public override Object InitializeLifetimeService() {
			// The remoting lease is only changed while still in its initial state; later calls
			// return it as is.
			ILease lease = base.InitializeLifetimeService() as ILease;

			if (lease != null && lease.CurrentState == LeaseState.Initial) {
				// A zero initial lease time means the remoted object never expires while the
				// process lives.
				lease.InitialLeaseTime = TimeSpan.Zero;
			}

			return (lease);
		}

		/// <summary>
		/// receive event
		/// </summary>
		public event Action<T> MessageRecieved;

		/// <summary>
		/// on notify received
		/// </summary>
		public void OnMessageRecieved(T obj) {
			// With no subscribers a message is silently dropped.
			if (this.MessageRecieved != null) {
				this.MessageRecieved(obj);
			}
		}
	}
}
