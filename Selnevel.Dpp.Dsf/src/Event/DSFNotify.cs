using System;


namespace Selnevel.Dpp.Dsf.Event {
	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotify {
		/// <summary>
		/// Event interface with no arguments; the variants below differ only in arity.
		/// </summary>
		event Action Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotify<TArg> {
		/// <summary>
		/// Notify with one typed argument.
		/// </summary>
		event Action<TArg> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotify<TArg1, TArg2> {
		/// <summary>
		/// Notify with two arguments, in declared order.
		/// </summary>
		event Action<TArg1, TArg2> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotify<TArg1, TArg2, TArg3> {
		/// <summary>
		/// Notify with three arguments.
		/// </summary>
		event Action<TArg1, TArg2, TArg3> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotify<TArg1, TArg2, TArg3, TArg4> {
		/// <summary>
		/// Notify with four arguments.
		/// </summary>
		event Action<TArg1, TArg2, TArg3, TArg4> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotify<TArg1, TArg2, TArg3, TArg4, TArg5> {
		/// <summary>
		/// Five arguments is the largest arity given.
		/// </summary>
		event Action<TArg1, TArg2, TArg3, TArg4, TArg5> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotifyWithResult<TResult> {
		/// <summary>
		/// The Func form returns a value to the raiser; with several handlers only the last result
		/// is kept.
		/// </summary>
		event Func<TResult> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotifyWithResult<TArg, TResult> {
		/// <summary>
		/// Returning notify with one argument.
		/// </summary>
		event Func<TArg, TResult> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotifyWithResult<TArg1, TArg2, TResult> {
		/// <summary>
		/// Returning notify with two arguments.
		/// </summary>
		event Func<TArg1, TArg2, TResult> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotifyWithResult<TArg1, TArg2, TArg3, TResult> {
		/// <summary>
		/// Returning notify with three arguments.
		/// </summary>
		event Func<TArg1, TArg2, TArg3, TResult> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotifyWithResult<TArg1, TArg2, TArg3, TArg4, TResult> {
		/// <summary>
		/// Returning notify with four arguments.
		/// </summary>
		event Func<TArg1, TArg2, TArg3, TArg4, TResult> Notify;
	}

	/// <summary>
	/// Notify
	/// </summary>
	internal interface IDSFNotifyWithResult<TArg1, TArg2, TArg3, TArg4, TArg5, TResult> {
		/// <summary>
		/// Five arguments plus a result is the largest form.
		/// </summary>
		event Func<TArg1, TArg2, TArg3, TArg4, TArg5, TResult> Notify;
	}
}
