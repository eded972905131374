using System;

namespace Selnevel.Dpp.Dsf.Common {
  /// <summary>
  ///   Base class of DSF operation concerning scripts.
  /// </summary>
  public abstract class DSFScriptObject : IDisposable {
    /// <summary>
    ///   Constructor of DSF scripting instance.
    /// </summary>
    public DSFScriptObject() {}

    /// <summary>
    ///   Dispose method of DSF scripting instance.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      // The handle is already released here, so the finalizer is not needed.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    ///   Dispose a script included in DSF scripting instance.
    /// </summary>
    /// <param name="disposing">Parameter if Dispose is valid.</param>
    protected virtual void Dispose(bool disposing) {
      // A second Dispose call returns here, so the handle is never released twice.
      if (disposed) {
        return;
      }

      // The native handle is released only on an explicit Dispose; the finalizer path just marks
      // the instance disposed.
      if (disposing) {
        if (scriptHandle != IntPtr.Zero) {
          DPPMWare.DppMWRelease(scriptHandle);
          scriptHandle = IntPtr.Zero;
        }
      }
      disposed = true;
    }

    /// <summary>
    ///   Destructor of DSF scripting instance.
    /// </summary>
    ~DSFScriptObject() {
      Dispose(false);
    }

    /// <summary>
    ///   Process to save a Script file.
    /// </summary>
    /// <param name="filePath">File path.</param>
    /// <param name="fileDisposition">File creation setting.</param>
    /// <returns>Error code. 0 means success.</returns>
    public uint SaveScriptFile(string filePath, DPPMWare.DppFileCreateDisposition fileDisposition = DPPMWare.DppFileCreateDisposition.CreateAlways) {
      // Without a script there is nothing to serialize, so a nonzero code is returned before any
      // file is created.
      if (scriptHandle == IntPtr.Zero) {
        return DPPMWare.DPP_ERR_INVALID_HANDLE;
      }

      IntPtr scriptStreamHandle = IntPtr.Zero;

      try {
        uint error = DPPMWare.DPP_ERR_INTERNAL_ERROR;

        // Create script file.
        error = DPPMWare.DppMWCreateFileStream(
          filePath,
          fileDisposition,
          DPPMWare.DppAccess.Write,
          out scriptStreamHandle);

        if (DPPMWare.IsError(error)) {
          return error;
        }

        error = DPPMWare.DppMWSerialize(this.scriptHandle, scriptStreamHandle);

        if (DPPMWare.IsError(error)) {
          return error;
        }
      }
      finally {
        // Runs on every exit, including after a failed serialize, so an opened stream handle is
        // released.
        if (scriptStreamHandle != IntPtr.Zero) {
          DPPMWare.DppMWRelease(scriptStreamHandle);
          scriptStreamHandle = IntPtr.Zero;
        }
      }
      return 0u;
    }

    #region Fields

    /// <summary>Script handle.</summary>
    protected IntPtr scriptHandle = IntPtr.Zero;

    /// <summary>Whether the instance has been disposed.</summary>
    private bool disposed = false;
    #endregion
  }
}
