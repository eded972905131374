namespace Selnevel.Dpp.Dsf.Event {
	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequest {
		/// <summary>
		/// Plain method request with no arguments; unlike Notify it has a single implementer.
		/// </summary>
		void Request();
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequest<TArg1> {
		/// <summary>
		/// Request with one argument.
		/// </summary>
		void Request(TArg1 arg);
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequest<TArg1, TArg2> {
		/// <summary>
		/// Request with two arguments.
		/// </summary>
		void Request(TArg1 arg1, TArg2 arg2);
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequest<TArg1, TArg2, TArg3> {
		/// <summary>
		/// Request with three arguments.
		/// </summary>
		void Request(TArg1 arg1, TArg2 arg2, TArg3 arg3);
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequest<TArg1, TArg2, TArg3, TArg4> {
		/// <summary>
		/// Request with four arguments.
		/// </summary>
		void Request(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4);
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequest<TArg1, TArg2, TArg3, TArg4, TArg5> {
		/// <summary>
		/// Request with five arguments, the largest arity.
		/// </summary>
		void Request(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5);
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequestWithResult<TResult> {
		/// <summary>
		/// Request that returns a result to the caller.
		/// </summary>
		TResult Request();
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequestWithResult<TArg1, TResult> {
		/// <summary>
		/// Returning request with one argument.
		/// </summary>
		TResult Request(TArg1 arg1);
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequestWithResult<TArg1, TArg2, TResult> {
		/// <summary>
		/// Returning request with two arguments.
		/// </summary>
		TResult Request(TArg1 arg1, TArg2 arg2);
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequestWithResult<TArg1, TArg2, TArg3, TResult> {
		/// <summary>
		/// Returning request with three arguments.
		/// </summary>
		TResult Request(TArg1 arg1, TArg2 arg2, TArg3 arg3);
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequestWithResult<TArg1, TArg2, TArg3, TArg4, TResult> {
		/// <summary>
		/// Returning request with four arguments.
		/// </summary>
		TResult Request(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4);
	}

	/// <summary>
	/// Request
	/// </summary>
	internal interface IDSFRequestWithResult<TArg1, TArg2, TArg3, TArg4, TArg5, TResult> {
		/// <summary>
		/// Returning request with five arguments plus a result.
		/// </summary>
		TResult Request(TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4, TArg5 arg5);
	}
}
