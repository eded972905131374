using System;

namespace Selnevel.Dpp.Dsf.Batch {
	/// <summary>
	/// 通知送受信イベントI/F(IDSFRCBaseEventArg)<T>
	/// </summary>
	/// <typeparam name="T">データ</typeparam>
	internal interface IDSFRCBaseEventArg<T> {
		/// <summary>
		/// receive event
		/// </summary>
		event Action<T> MessageRecieved;

		/// <summary>
		/// on notify received
		/// </summary>
		void OnMessageRecieved(T obj);
	}
}
