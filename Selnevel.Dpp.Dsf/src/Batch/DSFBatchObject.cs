using System;
using System.Runtime.InteropServices;

namespace Selnevel.Dpp.Dsf.Batch {
  /// <summary>
  ///   Base class of DSF operation concerning the backup printing and batch development.
  /// </summary>
  public class DSFBatchObject : IDisposable {
    /// <summary>
    ///   Event for notification of the progress of a batch process.
    /// </summary>
    public event Action<string, string, uint, uint, uint, uint> NotifyBatchCurrentProgress =
      (inSrcFilepath, inDstFilepath, inError, inCurrentProcessNum, inProcessNum, inPercent) => { };

    /// <summary>
    ///   Event for notification of the end of a batch process.
    /// </summary>
    public event Action NotifyBatchCompleted;

    /// <summary>
    ///   Whether batch is successfully or not for processing.
    /// </summary>
    public bool Succeeded { get; private set; }

    /// <summary>
    ///   Have you successfully stopped the batch?
    /// </summary>
    public bool Canceled { get; private set; }

    /// <summary>
    ///   Error code.
    /// </summary>
    public uint Error { get; private set; }

    /// <summary>
    ///   Constructor of Batch process.
    /// </summary>
    public DSFBatchObject() {
      // Create Callback method of Batch processing status.
      batchProgressHandler += new DPPMWare.DppBatchProgressCallback(BatchProgressCallback);
      // Virtual call in the constructor: an override runs before any derived constructor body, so
      // it can rely only on field initializers.
      SetCallbackAction();
    }

    /// <summary>
    ///   Dispose method of Batch process.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    ///   Dispose a batch handle included in Batch process.
    /// </summary>
    /// <param name="disposing">
    ///   Flag if Dispose method is processing or not.
    /// </param>
    protected virtual void Dispose(bool disposing) {
      if (disposed) {
        return;
      }

      if (disposing) {
        if (batchProcessHandle != IntPtr.Zero) {
          DPPMWare.DppMWRelease(batchProcessHandle);
          batchProcessHandle = IntPtr.Zero;
        }
      }
      disposed = true;
    }

    /// <summary>
    ///   Destructor of Batch process.
    /// </summary>
    ~DSFBatchObject() {
      Dispose(false);
    }

    /// <summary>
    ///   Cancel of batch process.
    /// </summary>
    /// <returns>Error code.</returns>
    public uint Cancel() {
      // Once canceled, later calls return 0 without contacting the engine again.
      if (Canceled) {
        return 0u;
      }

      // Returned as is when no batch handle exists yet; the cancel flags are still set below.
      uint error = DPPMWare.DPP_ERR_INTERNAL_ERROR;

      if (batchProcessHandle != IntPtr.Zero) {
        error = DPPMWare.DppMWCancelProcess(batchProcessHandle);
      }
      // Read by the next progress callback, which then asks the engine to stop.
      this.cancelProcess = true;
      this.Canceled = true;

      return error;
    }

    #region Private Method
    /// <summary>
    ///   CallBack method of batch process.
    /// </summary>
    /// <param name="inEvent">Event.</param>
    /// <param name="inSrcFilepath">Source file path.</param>
    /// <param name="inDstFilepath">Destination file path.</param>
    /// <param name="inError">Error.</param>
    /// <param name="inCurrentProcessNum">Current process number.</param>
    /// <param name="inProcessNum">Process number.</param>
    /// <param name="inPercent">Progress rate [%].</param>
    /// <param name="inProcessContext">Application defined value of SetProgressCallback.</param>
    /// <param name="outCancel">Stop or not.</param>
    /// <returns>Return value.</returns>
    private uint BatchProgressCallback(
      uint inEvent,
      [MarshalAs(UnmanagedType.LPWStr)] string inSrcFilepath,
      [MarshalAs(UnmanagedType.LPWStr)] string inDstFilepath,
      uint inError,
      uint inCurrentProcessNum,
      uint inProcessNum,
      uint inPercent,
      IntPtr inProcessContext,
      out bool outCancel) {
      outCancel = false;

      // Cancel.
      if (cancelProcess) {
        // Cleared so the stop request goes to the engine in one callback only.
        cancelProcess = false;
        outCancel = true;
      }

      // Whether it is event contents.
      switch (inEvent) {
      // Error is overwritten on each progress event, so it holds the last file's result.
      case 10:
      case 32:
        // Processed.
        Error = inError;

        // The derived hook runs first. The public progress event needs no null check, since
        // subscribers cannot remove its empty initial handler.
        if (this.BatchCurrentProgressAction != null) {
          // Notify progress.
          BatchCurrentProgressAction.Invoke(
            inSrcFilepath,
            inDstFilepath,
            inError,
            inCurrentProcessNum,
            inProcessNum,
            inPercent);
        }
        // Progress.
        NotifyBatchCurrentProgress(
          inSrcFilepath,
          inDstFilepath,
          inError,
          inCurrentProcessNum,
          inProcessNum,
          inPercent);
        break;

      case 11:
      case 33:
      // Every event code other than 10 and 32 raises the completion notifications.
      default:
        // Processing end.
        Succeeded = DPPMWare.IsOK(inError);
        // The end event's error is kept only if the last file reported none; e.g. last file 5 and
        // end 0 gives Error 5, while Succeeded comes from the end event alone.
        if (Error == 0) {
          Error = inError;
        }

        // Notify the end of processing.
        if (BatchCompletedAction != null) {
          BatchCompletedAction.Invoke();
        }
        if (NotifyBatchCompleted != null) {
          NotifyBatchCompleted.Invoke();
        }
        break;
      }

      // Cancellation is signalled only through outCancel; the return value is always 0.
      return 0u;
    }

    /// <summary>
    /// Leaves both hooks unset; derived classes override this to assign them.
    /// </summary>
    protected virtual void SetCallbackAction() {
      this.BatchCurrentProgressAction = null;
      this.BatchCompletedAction = null;
    }
    #endregion

    #region Fields
    /// <summary>Batch process handle.</summary>
    protected IntPtr batchProcessHandle = IntPtr.Zero;
    /// <summary>CallBack method of Batch processing status</summary>
    protected DPPMWare.DppBatchProgressCallback batchProgressHandler;

    private bool cancelProcess = false;

    protected Action<string, string, uint, uint, uint, uint> BatchCurrentProgressAction;
    protected Action BatchCompletedAction;
    private bool disposed = false;
    #endregion
  }
}
