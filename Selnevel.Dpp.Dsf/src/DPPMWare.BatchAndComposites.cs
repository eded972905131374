/*
 * Wraps native photo-processing entry points in NativeMethods as internal static calls that return
 * uint status codes. The calls cover batch scripts, develop and batch processes, HDR and HDR PQ
 * composites, exposure composites, focus stacking, and tool scripts for DPRAW, RBM and raw movies.
 * Where a native call takes a path, the managed string is copied into a Unicode HGlobal buffer,
 * and a finally block frees it whether the call succeeds, fails or throws. Handles come back
 * through out parameters, and the caller passes them into later calls, such as adding files to a
 * script or executing a process. The class keeps no state between calls. Some wrappers turn any
 * non-error native result into EDS_ERR_OK, while others return the native code unchanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// DPPMWraeクラス
    /// </summary>
    public partial class DPPMWare
    {
        /// <summary>
        /// Creates a preview process for a folder and returns the native handle through
        /// outPreviewHandle. The event handler and context are handed to native code as they are.
        /// Native code can only call the delegate safely while a managed reference to it exists,
        /// and this method holds none after it returns, so the caller has to keep the delegate
        /// referenced.
        /// </summary>
        internal static uint DppMWCreateIndependentPreviewProcess(
            DppPreviewMode inPreviewMode,
            string inFolderPath,
             DppObjectEventHandler inObjectEventHandler,
            IntPtr inProcessContext,
            out IntPtr outPreviewHandle)
        {
            // Starts at zero so the finally block can tell whether a buffer was allocated before
            // anything threw.
            IntPtr pFolderPath = IntPtr.Zero;

            try
            {
                // Copies the path into unmanaged memory as a null-terminated UTF-16 string. A null
                // path gives IntPtr.Zero, which is passed to native code as is and skipped by the
                // free below.
                pFolderPath = Marshal.StringToHGlobalUni(inFolderPath);

                uint result =
                    NativeMethods.DppMWCreateIndependentPreviewProcess(
                    inPreviewMode,
                    pFolderPath,
                    inObjectEventHandler,
                    inProcessContext,
                    out outPreviewHandle);

                // On failure the native code is returned unchanged, and the finally block frees
                // the buffer before control leaves.
                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                // Runs on the early error return, on any exception and on success, so the buffer
                // never outlives the call.
                if (pFolderPath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFolderPath);
                    pFolderPath = IntPtr.Zero;
                }
            }

            // Every non-error native result ends up here and is reported as EDS_ERR_OK. A caller
            // of this wrapper therefore never sees the exact value of a non-error code.
            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Creates a batch script natively and returns the status unchanged. The handle written to
        /// outBatchScriptHandle is the kind that DppMWAddFileToBatchScript takes as
        /// inBatchScriptHandle.
        /// </summary>
        internal static uint DppMWCreateBatchScript(out IntPtr outBatchScriptHandle)
        {
            return
                NativeMethods.DppMWCreateBatchScript(
                out outBatchScriptHandle);
        }

        /// <summary>
        /// Adds one source-to-destination entry to a batch script. Both paths are marshaled, while
        /// the target image type and the recipe pointer are passed through untouched.
        /// </summary>
        internal static uint DppMWAddFileToBatchScript(
            IntPtr inBatchScriptHandle,
            string inSrcFilePath,
            string inDstFilePath,
            DppImageType inDstImageType,
            IntPtr inRecipe)
        {
            IntPtr pSrcFilepath = IntPtr.Zero;
            // Both buffers start at zero. If the second allocation throws, the finally block frees
            // the first buffer and skips the second.
            IntPtr pDstFilepath = IntPtr.Zero;

            try
            {
                pSrcFilepath = Marshal.StringToHGlobalUni(inSrcFilePath);
                pDstFilepath = Marshal.StringToHGlobalUni(inDstFilePath);

                uint result =
                    NativeMethods.DppMWAddFileToBatchScript(
                    inBatchScriptHandle,
                    pSrcFilepath,
                    pDstFilepath,
                    inDstImageType,
                    inRecipe);

                // An error from native code is returned as is, after the finally block has
                // released both buffers.
                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                // Each buffer is tested and freed on its own, so a null path that produced
                // IntPtr.Zero does not stop the other buffer from being freed.
                if (pSrcFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pSrcFilepath);
                    pSrcFilepath = IntPtr.Zero;
                }

                if (pDstFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pDstFilepath);
                    pDstFilepath = IntPtr.Zero;
                }
            }

            // Collapses any non-error native result to EDS_ERR_OK, as the other wrappers of this
            // style do.
            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Passes all four array pointers to native code by value and allocates nothing. The valid
        /// and invalid output arrays must therefore be created by the caller beforehand, the way
        /// DppMWGetPluginPrintInfoArray creates its own arrays, and released by the caller
        /// afterwards.
        /// </summary>
        internal static uint DppMWCheckBatchDestinationFilepath(
            IntPtr inBatchScript,
            IntPtr inRunningBatchScriptFilepathArray,
            IntPtr outValidSrcFilepathArray,
            IntPtr outInvalidSrcFilepathArray)
        {
            return
                NativeMethods.DppMWCheckBatchDestinationFilepath(
                inBatchScript,
                inRunningBatchScriptFilepathArray,
                outValidSrcFilepathArray,
                outInvalidSrcFilepathArray);
        }

        /// <summary>
        /// Asks native code whether a save path is acceptable, given the destination path array and
        /// the running batch script array. The integer flag that native code writes is turned into
        /// a bool.
        /// </summary>
        internal static uint DppMWCheckSaveFilepathWithBatchScripts(
            IntPtr inSrcFilepath,
            IntPtr inDstFilepathArray,
            IntPtr inRunningBatchScriptFilepathArray,
            out bool valid)
        {
            // valid stays false on any native error, so a caller that reads it without checking
            // the status gets a negative answer.
            valid = false;
            int flag = 0;

            uint result =
                NativeMethods.DppMWCheckSaveFilepathWithBatchScripts(
                inSrcFilepath,
                inDstFilepathArray,
                inRunningBatchScriptFilepathArray,
                out flag);

            if (IsError(result))
            {
                return result;
            }

            // Only the exact value 1 counts as valid. Values such as 0, 2 or -1 all give false.
            valid = flag == 1;

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Creates a develop process for one file, with a progress callback and its context, and
        /// returns the handle through outDevelopProcessHandle. The same delegate-lifetime rule
        /// applies as for the preview process.
        /// </summary>
        internal static uint DppMWCreateDevelopProcess(
            string inFileName,
            DppBatchProgressCallback inCallback,
            IntPtr inCallbackContext,
            out IntPtr outDevelopProcessHandle)
        {
            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inFileName);

                uint result =
                    NativeMethods.DppMWCreateDevelopProcess(
                    pFilepath,
                    inCallback,
                    inCallbackContext,
                    out outDevelopProcessHandle);

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFilepath);
                    pFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Overload for callers that need no progress reporting. It passes a null callback and a
        /// zero context to the same native entry point, so no managed delegate has to be kept alive
        /// for this process.
        /// </summary>
        internal static uint DppMWCreateDevelopProcess(
           string inFileName,
           out IntPtr outDevelopProcessHandle)
        {
            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inFileName);

                uint result =
                    NativeMethods.DppMWCreateDevelopProcess(
                    pFilepath,
                    null,
                    IntPtr.Zero,
                    out outDevelopProcessHandle);

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFilepath);
                    pFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }


        /// <summary>
        /// Renders an image from a develop process. inSrcRect selects the source area, inDstSize
        /// gives the output size, and the resulting image handle is written to outImage. The status
        /// is returned unchanged.
        /// </summary>
        internal static uint DppMWProcessImage(
            IntPtr inDevelopProcessHandle,
            DppImageSource inImageSource,
            DppRect inSrcRect,
            DppSize inDstSize,
            out IntPtr outImage)
        {
            return
                NativeMethods.DppMWProcessImage(
                inDevelopProcessHandle,
                inImageSource,
                inSrcRect,
                inDstSize,
                out outImage);
        }

        /// <summary>
        /// Collects plug-in print entries as (id, file path) pairs. Native code fills two arrays
        /// created here, and the method then reads them back item by item.
        /// </summary>
        internal static uint DppMWGetPluginPrintInfoArray(out Tuple<uint, string>[] plugInPrintInfoList)
        {
            // Assigned before any native call, so every return path, including the error returns,
            // leaves the caller an empty array rather than null.
            plugInPrintInfoList = new Tuple<uint, string>[] { };

            IntPtr pPluginIdArray = IntPtr.Zero;
            IntPtr pFilepathArray = IntPtr.Zero;

            try
            {
                List<Tuple<uint, string>> aPlugInPrintLst = new List<Tuple<uint, string>>();

                uint result = DPP_ERR_INTERNAL_ERROR;

                // The number array receives the plug-in ids. If creating it fails, the method
                // returns before the string array exists.
                result =
                    NativeMethods.DppMWCreateNumberArray(out pPluginIdArray);

                if (IsError(result))
                {
                    return result;
                }

                // The string array receives the file paths. If creating it fails, the finally
                // block still releases the number array.
                result =
                    NativeMethods.DppMWCreateStringArray(out pFilepathArray);

                if (IsError(result))
                {
                    return result;
                }

                // A single native call fills both arrays. The loop below reads the same index from
                // each, so it relies on the entries lining up by position.
                result =
                    NativeMethods.DppMWGetPluginPrintInfoArray(pPluginIdArray, pFilepathArray);

                if (IsError(result))
                {
                    return result;
                }

                int count = 0;

                // The count is taken from the id array only, and the loop uses the same indexes on
                // the path array.
                result =
                    NativeMethods.DppMWGetArrayCount(
                    pPluginIdArray, out count);

                if (IsError(result))
                {
                    return result;
                }

                uint id = 0;
                string filepath = string.Empty;

                // An item whose id or path read fails is skipped rather than ending the loop. For
                // example, with a count of 3 where reading item 1's path fails, the result holds
                // the pairs for items 0 and 2, and the method still returns EDS_ERR_OK.
                for (int cnt = 0; cnt < count; cnt++)
                {
                    result =
                        NativeMethods.DppMWGetNumberArrayItem(
                        pPluginIdArray,
                        (uint)cnt,
                        out id);

                    if (IsError(result))
                    {
                        continue;
                    }

                    // Reads the path at the same index through this class's helper, which returns
                    // a status and a managed string.
                    result = DppMWCopyStringArrayItem(pFilepathArray, cnt, out filepath);

                    if (IsError(result))
                    {
                        continue;
                    }

                    aPlugInPrintLst.Add(Tuple.Create(id, filepath));
                }

                // Reached only when every setup call succeeded. Otherwise the empty array assigned
                // at the start is what the caller gets.
                plugInPrintInfoList = aPlugInPrintLst.ToArray();
            }
            finally
            {
                // Both native arrays are released on every exit path through DppMWRelease rather
                // than Marshal.FreeHGlobal, because native calls created them and not the HGlobal
                // allocator.
                if (pPluginIdArray != IntPtr.Zero)
                {
                    DppMWRelease(pPluginIdArray);
                    pPluginIdArray = IntPtr.Zero;
                }

                if (pFilepathArray != IntPtr.Zero)
                {
                    DppMWRelease(pFilepathArray);
                    pFilepathArray = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Creates a batch process from a script file path, with a progress callback and context.
        /// The handle goes out through outBatchProcessHandle for DppMWExecuteBatch to run.
        /// </summary>
        internal static uint DppMWCreateBatchProcess(
            string inScriptFileName,
            DppBatchProgressCallback inBatchProgressCallback,
            IntPtr inProcessContext,
            out IntPtr outBatchProcessHandle)
        {
            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inScriptFileName);

                uint result =
                    NativeMethods.DppMWCreateBatchProcess(
                    pFilepath,
                    inBatchProgressCallback,
                    inProcessContext,
                    out outBatchProcessHandle);

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFilepath);
                    pFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Runs a batch process and returns the native status unchanged.
        /// </summary>
        internal static uint DppMWExecuteBatch(IntPtr inBatchProcessHandle)
        {
            return
                NativeMethods.DppMWExecuteBatch(
                    inBatchProcessHandle
                    );
        }

        /// <summary>
        /// Creates a batch task process from a process reference plus the thumbnail id and
        /// parameter arrays built by the caller. Nothing is marshaled or allocated here, so the
        /// caller has to keep those arrays and the callback delegate valid.
        /// </summary>
        internal static uint DppMWCreateBatchTaskProcessEx(IntPtr inProcessRef,
   IntPtr inThumbnailIDArray,
   IntPtr inParamArray,
   DppBatchProgressCallback inProgressCallback,
   IntPtr inCallbackContext,
   out IntPtr outBatchTaskProcess)
        {
            return
                NativeMethods.DppMWCreateBatchTaskProcessEx(
                    inProcessRef,
                    inThumbnailIDArray,
                    inParamArray,
                    inProgressCallback,
                    inCallbackContext,
                    out outBatchTaskProcess);
        }

        /// <summary>
        /// Asks native code whether the batch task needs a progress window. outNeed is written
        /// directly through the native call's out parameter.
        /// </summary>
        internal static uint DppMWNeedBatchTaskProgressWindow(
  IntPtr inBatchTaskProcessRef,
  out bool outNeed)
        {
            return
                NativeMethods.DppMWNeedBatchTaskProgressWindow(
                    inBatchTaskProcessRef,
                    out outNeed
                    );
        }


        /// <summary>
        /// Runs a batch task process, using the handle that DppMWCreateBatchTaskProcessEx produced.
        /// </summary>
        internal static uint DppMWExecuteBatchTask(
IntPtr inBatchTaskProcessRef)
        {
            return
                NativeMethods.DppMWExecuteBatchTask(
                    inBatchTaskProcessRef
                    );
        }

        /// <summary>
        /// Creates an HDR composite script and returns the status unchanged. Files are attached to
        /// its handle through DppMWAddFileToHDRCompositeScript.
        /// </summary>
        internal static uint DppMWCreateHDRCompositeScript(
  out IntPtr outHDRCompositeScript)
        {
            return
                NativeMethods.DppMWCreateHDRCompositeScript(
                    out outHDRCompositeScript);
        }
        /// <summary>
        /// Adds one file and its in-memory recipe pointer to an HDR composite script. Only the path
        /// is marshaled and freed here; the recipe pointer is passed through.
        /// </summary>
        internal static uint DppMWAddFileToHDRCompositeScript(
  IntPtr inHDRCompositeScript,
  string inFilePath,
  IntPtr inMemoryRecipe)
        {
            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inFilePath);

                uint result =
                    NativeMethods.DppMWAddFileToHDRCompositeScript(
                    inHDRCompositeScript,
                    pFilepath,
                    inMemoryRecipe);

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFilepath);
                    pFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }
        /// <summary>
        /// Creates an HDR composite process from a script file path with three callback-and-context
        /// pairs: batch progress, preview object events and preview progress. Each context travels
        /// with the delegate listed next to it, and all three delegates fall under the caller's
        /// keep-alive rule.
        /// </summary>
        internal static uint DppMWCreateHDRCompositeProcess(

string inScriptFileName,
DppBatchProgressCallback inProgressCallbackForBatch,
IntPtr inProcessContextForBatch,
DppObjectEventHandler inObjectEventHandlerForPreview,
IntPtr inProcessContextForPreviewEvent,
DppBatchProgressCallback inProgressCallbackForPreview,
IntPtr inProcessContextForPreviewCallback,
out IntPtr outHDRCompositeHandle)
        {
            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inScriptFileName);

                uint result =
                    NativeMethods.DppMWCreateHDRCompositeProcess(
                        pFilepath,
                        inProgressCallbackForBatch,
                        inProcessContextForBatch,
                        inObjectEventHandlerForPreview,
                        inProcessContextForPreviewEvent,
                        inProgressCallbackForPreview,
                        inProcessContextForPreviewCallback,
                        out outHDRCompositeHandle);

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFilepath);
                    pFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }
        /// <summary>
        /// Runs an HDR composite process and returns its status unchanged.
        /// </summary>
        internal static uint DppMWExecuteHDRComposite(
  IntPtr inHDRCompositeHandle)
        {
            return
               NativeMethods.DppMWExecuteHDRComposite(
                   inHDRCompositeHandle
                   );
        }

        /// <summary>
        /// Renders from an HDR composite handle. inViewRect, inSrcRect and inDstSize describe the
        /// areas and the output size, inAction and inParam choose a preview action, and
        /// inTaskContext and inSnapshot go through untouched. The image handle comes back through
        /// outImage.
        /// </summary>
        internal static uint DppMWProcessHDRCompositeImage(
IntPtr inHDRCompositeHandle,
DppRect inViewRect,
DppRect inSrcRect,
DppSize inDstSize,
DppPreviewProcessAction inAction,
int inParam,
IntPtr inTaskContext,
IntPtr inSnapshot,
out IntPtr outImage)
        {
            return
               NativeMethods.DppMWProcessHDRCompositeImage(
                   inHDRCompositeHandle,
                    inViewRect,
                   inSrcRect,
                   inDstSize,
                   inAction,
                   inParam,
                   inTaskContext,
                   inSnapshot,
                   out outImage);
        }

        /// <summary>
        /// Asks native code whether a file is valid. outValid is the raw native integer and, unlike
        /// in DppMWCheckSaveFilepathWithBatchScripts, is not turned into a bool.
        /// </summary>
        internal static uint DppMWIsValidFile(string inFilePath, out int outValid)
        {
            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inFilePath);

                uint result =
                    NativeMethods.DppMWIsValidFile(
                    pFilepath,
                    out outValid);

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFilepath);
                    pFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Undo and redo work per thumbnail id within a process. This call reports through
        /// outUndoRedoStatus which of the two is possible, and the next two methods perform them.
        /// </summary>
        internal static uint DppMWCanUndoRedoPropertyData(IntPtr inProcessHandle, ulong inThumbnailID, out DppUndoRedoStatus outUndoRedoStatus)
        {
            return NativeMethods.DppMWCanUndoRedoPropertyData(inProcessHandle, inThumbnailID, out outUndoRedoStatus);
        }

        internal static uint DppMWUndoPropertyData(IntPtr inProcessHandle, ulong inThumbnailID)
        {
            return NativeMethods.DppMWUndoPropertyData(inProcessHandle, inThumbnailID);
        }

        internal static uint DppMWRedoPropertyData(IntPtr inProcessHandle, ulong inThumbnailID)
        {
            return NativeMethods.DppMWRedoPropertyData(inProcessHandle, inThumbnailID);
        }

        /// <summary>
        /// Creates an exposure composite script from a thumbnail process and returns the native
        /// status unchanged.
        /// </summary>
        internal static uint DppMWCreateExpCompositeScript(IntPtr inThumbnailProcess, out IntPtr outExpCompositeScript)
        {
            return NativeMethods.DppMWCreateExpCompositeScript(inThumbnailProcess, out outExpCompositeScript);
        }

        /// <summary>
        /// Creates an exposure composite process from a background file path and recipe, with an
        /// event handler and context. The front image is set on the returned handle through
        /// DppMWSetExpCompositeFrontImage.
        /// </summary>
        internal static uint DppMWCreateExpCompositeProcess(string inBackgroundFilepath, IntPtr inBackgroundRecipe, DppObjectEventHandler inObjectEventHandler, IntPtr inProcessContext, out IntPtr outExpCompositeHandle)
        {
            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inBackgroundFilepath);

                uint result =

                NativeMethods.DppMWCreateExpCompositeProcess(pFilepath, inBackgroundRecipe, inObjectEventHandler, inProcessContext, out outExpCompositeHandle);

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFilepath);
                    pFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Sets the front image path and recipe on an exposure composite handle. Only the path
        /// needs marshaling.
        /// </summary>
        internal static uint DppMWSetExpCompositeFrontImage(IntPtr inExpCompositeHandle, string inFrontFilepath, IntPtr inFrontRecipe)
        {
            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inFrontFilepath);

                uint result =

                NativeMethods.DppMWSetExpCompositeFrontImage(inExpCompositeHandle, pFilepath, inFrontRecipe);

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFilepath);
                    pFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Reports as a uint whether a RAW exposure composite is possible, leaving the value
        /// exactly as native code gives it.
        /// </summary>
        internal static uint DppMWCanRAWExpComposite(IntPtr inExpCompositeHandle, out uint outCanRAWExpComposite)
        {
            return NativeMethods.DppMWCanRAWExpComposite(inExpCompositeHandle, out outCanRAWExpComposite);
        }

        /// <summary>
        /// Has the same argument shape as the HDR rendering call, but works on an exposure
        /// composite handle and passes everything through.
        /// </summary>
        internal static uint DppMWProcessExpCompositeImage(IntPtr inExpCompositeHandle, DppRect inViewRect, DppRect inSrcRect, DppSize inDstSize, DppPreviewProcessAction inAction, int inParam, IntPtr inTaskContext, IntPtr inSnapshot, out IntPtr outImage)
        {
            return NativeMethods.DppMWProcessExpCompositeImage(inExpCompositeHandle, inViewRect, inSrcRect, inDstSize, inAction, inParam, inTaskContext, inSnapshot, out outImage);
        }

        /// <summary>
        /// Commits an exposure composite and returns the native status unchanged.
        /// </summary>
        internal static uint DppMWCommitExpComposite(IntPtr inExpCompositeHandle)
        {
            return NativeMethods.DppMWCommitExpComposite(inExpCompositeHandle);
        }

        /// <summary>
        /// Saves a composite image using caller-built arrays of destination paths and image types.
        /// All three pointers are forwarded unchanged.
        /// </summary>
        internal static uint DppMWSaveCompositeImage(IntPtr inHDRCompositeHandle, IntPtr inDstFilePathArray, IntPtr inDstImageTypeArray)
        {
            return NativeMethods.DppMWSaveCompositeImage(inHDRCompositeHandle, inDstFilePathArray, inDstImageTypeArray);
        }

        /// <summary>
        /// Creates a DPRAW tool script from a thumbnail process.
        /// </summary>
        internal static uint DppMWCreateDPRAWToolScript(IntPtr inThumbnailProcess, out IntPtr outDPRAWToolScript)
        {
            return NativeMethods.DppMWCreateDPRAWToolScript(inThumbnailProcess, out outDPRAWToolScript);
        }

        /// <summary>
        /// Sets the DPRAW tool result script path on a thumbnail process. Like the earlier
        /// wrappers, it collapses non-error results to EDS_ERR_OK.
        /// </summary>
        internal static uint DppMWSetDPRAWToolResultScript(IntPtr inThumbnailProcess, string inScriptFilepath)
        {
            IntPtr pScriptFilepath = IntPtr.Zero;

            try
            {
                pScriptFilepath = Marshal.StringToHGlobalUni(inScriptFilepath);

                uint result =
                    NativeMethods.DppMWSetDPRAWToolResultScript(
                        inThumbnailProcess,
                        pScriptFilepath
                    );

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pScriptFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pScriptFilepath);
                    pScriptFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        internal static uint DppMWCreateRBMToolScript(IntPtr inThumbnailProcess, out IntPtr outRBMToolScript)
        {
            return NativeMethods.DppMWCreateRBMToolScript(inThumbnailProcess, out outRBMToolScript);
        }

        /// <summary>
        /// From here on, every path wrapper except DppMWAddFileToHDRPQCompositeScript keeps the
        /// native code in result and returns it unchanged after the finally block. A non-error code
        /// other than EDS_ERR_OK therefore reaches the caller.
        /// </summary>
        internal static uint DppMWSetRBMToolResultScript(IntPtr inThumbnailProcess, string inScriptFilepath)
        {
            // The native call overwrites this initial value. If the allocation throws instead, the
            // exception propagates and this value is never returned.
            uint result = (uint)DPPMWareErrors.EDS_ERR_OK;

            IntPtr pScriptFilepath = IntPtr.Zero;

            try
            {
                pScriptFilepath = Marshal.StringToHGlobalUni(inScriptFilepath);

                result = NativeMethods.DppMWSetRBMToolResultScript(inThumbnailProcess, pScriptFilepath);
            }
            finally
            {
                if (IntPtr.Zero != pScriptFilepath)
                {
                    Marshal.FreeHGlobal(pScriptFilepath);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates an RBM tool process for one thumbnail id, with an event handler and context for
        /// native events.
        /// </summary>
        internal static uint DppMWCreateRBMToolProcess(IntPtr inThumbnailProcess, ulong inThumbnailID, DppObjectEventHandler inObjectEventHandler, IntPtr inProcessContext, out IntPtr outRBMToolHandle)
        {
            return NativeMethods.DppMWCreateRBMToolProcess(inThumbnailProcess, inThumbnailID, inObjectEventHandler, inProcessContext, out outRBMToolHandle);
        }

        /// <summary>
        /// Renders from an RBM tool handle using a preview ratio, a full view size and a source
        /// rect, plus the same action, parameter, task context and snapshot arguments as the other
        /// rendering calls.
        /// </summary>
        internal static uint DppMWProcessRBMToolImage(IntPtr inRBMToolHandle, DppPreviewRatio inPreviewRatio, DppSize inFullViewSizeInRatio, DppRect inSrcRectInRatio, DppPreviewProcessAction inAction, int inParam, IntPtr inTaskContext, IntPtr inSnapshot, out IntPtr outImage)
        {
            return NativeMethods.DppMWProcessRBMToolImage(inRBMToolHandle, inPreviewRatio, inFullViewSizeInRatio, inSrcRectInRatio, inAction, inParam, inTaskContext, inSnapshot, out outImage);
        }

        /// <summary>
        /// Builds a result script from an RBM tool handle and returns it through
        /// outRBMToolResultScript.
        /// </summary>
        internal static uint DppMWCreateRBMToolResultScript(IntPtr inRBMToolHandle, out IntPtr outRBMToolResultScript)
        {
            return NativeMethods.DppMWCreateRBMToolResultScript(inRBMToolHandle, out outRBMToolResultScript);
        }

        /// <summary>
        /// Saves the RBM tool's output to a new file path while reporting progress through the
        /// callback, and returns the native status as is.
        /// </summary>
        internal static uint DppMWSaveAsRBMFile(IntPtr inRBMToolHandle, DppBatchProgressCallback inProgressCallback, IntPtr inCallbackContext, string inNewFilePath)
        {
            uint result = (uint)DPPMWareErrors.EDS_ERR_OK;

            IntPtr pNewFilePath = IntPtr.Zero;

            try
            {
                pNewFilePath = Marshal.StringToHGlobalUni(inNewFilePath);

                result = NativeMethods.DppMWSaveAsRBMFile(inRBMToolHandle, inProgressCallback, inCallbackContext, pNewFilePath);
            }
            finally
            {
                if (IntPtr.Zero != pNewFilePath)
                {
                    Marshal.FreeHGlobal(pNewFilePath);
                }
            }

            return result;
        }

        /// <summary>
        /// Forwards to the native DppMWSaveSeparatelyAsRBMFile entry point, despite the shorter
        /// managed name. No path is passed, so nothing is marshaled.
        /// </summary>
        internal static uint DppMWSaveSeparatelyAsFile(IntPtr inRBMToolHandle, DppBatchProgressCallback inProgressCallback, IntPtr inCallbackContext)
        {
            return NativeMethods.DppMWSaveSeparatelyAsRBMFile(inRBMToolHandle, inProgressCallback, inCallbackContext);
        }



        /// <summary>
        /// Creates an HDR PQ composite script and returns the status unchanged.
        /// </summary>
        internal static uint DppMWCreateHDRPQCompositeScript(out IntPtr outHDRPQCompositeScript)
        {
            return
                NativeMethods.DppMWCreateHDRPQCompositeScript(
                    out outHDRPQCompositeScript);
        }

        /// <summary>
        /// Adds a file with an in-memory recipe to an HDR PQ composite script. Unlike the wrappers
        /// around it, this one collapses non-error results to EDS_ERR_OK.
        /// </summary>
        internal static uint DppMWAddFileToHDRPQCompositeScript(
            IntPtr inHDRPQCompositeScript,
            string inFilePath,
            IntPtr inMemoryRecipe)
        {
            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inFilePath);

                uint result =
                    NativeMethods.DppMWAddFileToHDRPQCompositeScript(
                    inHDRPQCompositeScript,
                    pFilepath,
                    inMemoryRecipe);

                if (IsError(result))
                {
                    return result;
                }
            }
            finally
            {
                if (pFilepath != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pFilepath);
                    pFilepath = IntPtr.Zero;
                }
            }

            return (uint)DPPMWareErrors.EDS_ERR_OK;
        }

        /// <summary>
        /// Creates an HDR PQ composite batch process from a script file path with a progress
        /// callback. The native status is returned unchanged, even when it is an error.
        /// </summary>
        internal static uint DppMWCreateHDRPQCompositeBatchProcess(string inScriptFilePath, DppBatchProgressCallback inProgressCallback, IntPtr inProcessContextForProgressCallback, out IntPtr outHDRPQCompositeBatchHandle)
        {
            uint result = (uint)DPPMWareErrors.EDS_ERR_OK;

            IntPtr pScriptFilepath = IntPtr.Zero;

            try
            {
                pScriptFilepath = Marshal.StringToHGlobalUni(inScriptFilePath);

                result = NativeMethods.DppMWCreateHDRPQCompositeBatchProcess(pScriptFilepath, inProgressCallback, inProcessContextForProgressCallback, out outHDRPQCompositeBatchHandle);
            }
            finally
            {
                if (IntPtr.Zero != pScriptFilepath)
                {
                    Marshal.FreeHGlobal(pScriptFilepath);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs an HDR PQ composite batch and returns its status.
        /// </summary>
        internal static uint DppMWExecuteHDRPQCompositeBatch(IntPtr inHDRPQCompositeBatchHandle)
        {
            return NativeMethods.DppMWExecuteHDRPQCompositeBatch(inHDRPQCompositeBatchHandle);
        }

        /// <summary>
        /// Asks native code whether a base thumbnail and a target thumbnail can be focus stacked.
        /// The answer is the returned status itself, since there is no out value.
        /// </summary>
        internal static uint DppMWCanFocusStacking(IntPtr inThumbnailProcess, ulong inBaseThumbnail, ulong inTargetThumbnail)
        {
            return NativeMethods.DppMWCanFocusStacking(inThumbnailProcess, inBaseThumbnail, inTargetThumbnail);
        }

        /// <summary>
        /// Reads focus stacking parameters for the ids in inThumbnailIDs. outThumbnailIDs is an
        /// array pointer the caller supplies for native code to fill, and the four settings come
        /// back through out parameters.
        /// </summary>
        internal static uint DppMWGetFocusStakingParam(
            IntPtr inThumbnailProcess,
            IntPtr inThumbnailIDs,
            IntPtr outThumbnailIDs,
            out int outComplex,
            out int outBokeh,
            out int outSmooth,
            out bool outIsAutoBright)
        {
            // Defaults are set first, and the native call then writes each value through its out
            // parameter.
            outComplex = 0;
            outBokeh = 0;
            outSmooth = 0;
            outIsAutoBright = false;

            return
                NativeMethods.DppMWGetFocusStakingParam(
                inThumbnailProcess,
                inThumbnailIDs,
                outThumbnailIDs,
                out outComplex,
                out outBokeh,
                out outSmooth,
                out outIsAutoBright);
        }

        /// <summary>
        /// Creates a focus stacking batch script from a thumbnail process.
        /// </summary>
        internal static uint DppMWCreateFocusStackingBatchScript(IntPtr inThumbnailProcess, out IntPtr outFocusStackingBatchScript)
        {
            return NativeMethods.DppMWCreateFocusStackingBatchScript(inThumbnailProcess, out outFocusStackingBatchScript);
        }

        /// <summary>
        /// Adds a file and its in-memory recipe to a focus stacking batch script, returning the
        /// native status unchanged.
        /// </summary>
        internal static uint DppMWAddFileToFocusStackingBatchScript(IntPtr inFocusStackingBatchScript, string inFilepath, IntPtr inMemoryRecipe)
        {
            uint result = (uint)DPPMWareErrors.EDS_ERR_OK;

            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inFilepath);

                result = NativeMethods.DppMWAddFileToFocusStackingBatchScript(inFocusStackingBatchScript, pFilepath, inMemoryRecipe);
            }
            finally
            {
                if (IntPtr.Zero != pFilepath)
                {
                    Marshal.FreeHGlobal(pFilepath);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a focus stacking batch process from a script file path with a progress callback
        /// and context.
        /// </summary>
        internal static uint DppMWCreateFocusStackingBatchProcess(string inScriptFilePath, DppBatchProgressCallback inProgressCallback, IntPtr inProcessContextForProgressCallback, out IntPtr outFocusStackingBatchHandle)
        {
            uint result = (uint)DPPMWareErrors.EDS_ERR_OK;

            IntPtr pScriptFilepath = IntPtr.Zero;

            try
            {
                pScriptFilepath = Marshal.StringToHGlobalUni(inScriptFilePath);

                result = NativeMethods.DppMWCreateFocusStackingBatchProcess(pScriptFilepath, inProgressCallback, inProcessContextForProgressCallback, out outFocusStackingBatchHandle);
            }
            finally
            {
                if (IntPtr.Zero != pScriptFilepath)
                {
                    Marshal.FreeHGlobal(pScriptFilepath);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs a focus stacking batch and returns its status.
        /// </summary>
        internal static uint DppMWExecuteFocusStackingBatch(IntPtr inFocusStackingBatchHandle)
        {
            return NativeMethods.DppMWExecuteFocusStackingBatch(inFocusStackingBatchHandle);
        }

        /// <summary>
        /// Checks the material folder against one thumbnail and reports two flags, one for the same
        /// file name and one for the same image size. Unlike its neighbours, it also resets the
        /// pointer after freeing it.
        /// </summary>
        internal static uint DppMWGetFocusStackingMaterialInfo(IntPtr inThumbnailProcess, ulong inThumbnailID, string inMaterialFolderPath, out bool outIsSameFilename, out bool outIsSameImageSize)
        {
            uint result = (uint)DPPMWareErrors.EDS_ERR_OK;

            IntPtr pMaterialFolderPath = IntPtr.Zero;

            try
            {
                pMaterialFolderPath = Marshal.StringToHGlobalUni(inMaterialFolderPath);

                result = NativeMethods.DppMWGetFocusStackingMaterialInfo(inThumbnailProcess, inThumbnailID, pMaterialFolderPath, out outIsSameFilename, out outIsSameImageSize);
            }
            finally
            {
                if (IntPtr.Zero != pMaterialFolderPath)
                {
                    Marshal.FreeHGlobal(pMaterialFolderPath);
                    pMaterialFolderPath = IntPtr.Zero;
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a focus stacking tool script from a thumbnail process.
        /// </summary>
        internal static uint DppMWCreateFocusStackingToolScript(IntPtr inThumbnailProcess, out IntPtr outFocusStackingToolScript)
        {
            return NativeMethods.DppMWCreateFocusStackingToolScript(inThumbnailProcess, out outFocusStackingToolScript);
        }

        /// <summary>
        /// Adds a file and its in-memory recipe to a focus stacking tool script.
        /// </summary>
        internal static uint DppMWAddFileToFocusStackingToolScript(IntPtr inFocusStackingToolScript, string inFilepath, IntPtr inMemoryRecipe)
        {
            uint result = (uint)DPPMWareErrors.EDS_ERR_OK;

            IntPtr pFilepath = IntPtr.Zero;

            try
            {
                pFilepath = Marshal.StringToHGlobalUni(inFilepath);

                result = NativeMethods.DppMWAddFileToFocusStackingToolScript(inFocusStackingToolScript, pFilepath, inMemoryRecipe);
            }
            finally
            {
                if (IntPtr.Zero != pFilepath)
                {
                    Marshal.FreeHGlobal(pFilepath);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a focus stacking tool process for one thumbnail, with an event handler and
        /// context plus a separate progress callback and its own context.
        /// </summary>
        internal static uint DppMWCreateFocusStackingToolProcess(IntPtr inThumbnailProcess, ulong inThumbnailID, DppObjectEventHandler inObjectEventHandler, IntPtr inProcessContext, DppBatchProgressCallback inProgressCallback, IntPtr inProcessContextForProgressCallback, out IntPtr outFocusStackingToolHandle)
        {
            return NativeMethods.DppMWCreateFocusStackingToolProcess(inThumbnailProcess, inThumbnailID, inObjectEventHandler, inProcessContext, inProgressCallback, inProcessContextForProgressCallback, out outFocusStackingToolHandle);
        }

        /// <summary>
        /// inParam is a uint here, while the HDR, exposure and RBM rendering calls take an int.
        /// </summary>
        internal static uint DppMWProcessFocusStackingToolImage(IntPtr inFocusStackingToolHandle, DppPreviewRatio inPreviewRatio, DppSize inFullViewSizeInRatio, DppRect inSrcRectInRatio, DppPreviewProcessAction inAction, uint inParam, IntPtr inTaskContext, IntPtr inSnapshot, out IntPtr outImage)
        {
            return NativeMethods.DppMWProcessFocusStackingToolImage(inFocusStackingToolHandle, inPreviewRatio, inFullViewSizeInRatio, inSrcRectInRatio, inAction, inParam, inTaskContext, inSnapshot, out outImage);
        }

        /// <summary>
        /// Creates a raw movie tool script from a thumbnail process.
        /// </summary>
        internal static uint DppMWCreateRawMovieToolScript(IntPtr inThumbnailProcess, out IntPtr outRawMovieToolScript)
        {
            return NativeMethods.DppMWCreateRawMovieToolScript(inThumbnailProcess, out outRawMovieToolScript);
        }

        /// <summary>
        /// Sets the raw movie tool result script path on a thumbnail process and returns the native
        /// status unchanged.
        /// </summary>
        internal static uint DppMWSetRawMovieToolResultScript(IntPtr inThumbnailProcess, string inScriptFilepath)
        {
            uint result = (uint)DPPMWareErrors.EDS_ERR_OK;

            IntPtr pScriptFilepath = IntPtr.Zero;

            try
            {
                pScriptFilepath = Marshal.StringToHGlobalUni(inScriptFilepath);

                result = NativeMethods.DppMWSetRawMovieToolResultScript(inThumbnailProcess, pScriptFilepath);
            }
            finally
            {
                if (IntPtr.Zero != pScriptFilepath)
                {
                    Marshal.FreeHGlobal(pScriptFilepath);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a raw movie tool result script. inNeedsWriteRecipe is forwarded as given.
        /// </summary>
        internal static uint DppMWCreateRawMovieToolResultScript(IntPtr inThumbnailProcess, bool inNeedsWriteRecipe, out IntPtr outRawMovieToolResultScript)
        {
            return NativeMethods.DppMWCreateRawMovieToolResultScript(inThumbnailProcess, inNeedsWriteRecipe, out outRawMovieToolResultScript);
        }

        /// <summary>
        /// Creates raw movie parameters. This call and DppMWReleaseRawMovieParam take identical
        /// argument lists, all forwarded untouched.
        /// </summary>
        internal static uint DppMWCreateRawMovieParam(IntPtr inThumbnailProcess, ulong inThumbnailID, IntPtr inMeta, IntPtr ioDevelopingParam, uint inWParam, int inLParam)
        {
            return NativeMethods.DppMWCreateRawMovieParam(inThumbnailProcess, inThumbnailID, inMeta, ioDevelopingParam, inWParam, inLParam);
        }

        /// <summary>
        /// Releases raw movie parameters, using the same argument shape as
        /// DppMWCreateRawMovieParam.
        /// </summary>
        internal static uint DppMWReleaseRawMovieParam(IntPtr inThumbnailProcess, ulong inThumbnailID, IntPtr inMeta, IntPtr ioDevelopingParam, uint inWParam, int inLParam)
        {
            return NativeMethods.DppMWReleaseRawMovieParam(inThumbnailProcess, inThumbnailID, inMeta, ioDevelopingParam, inWParam, inLParam);
        }

        /// <summary>
        /// Forwards the RGB data pointer for one thumbnail id to native code untouched.
        /// </summary>
        internal static uint DppMWSetVppRgbData(IntPtr inThumbnailProcess, ulong inThumbnailID, IntPtr inRgbData)
        {
            return NativeMethods.DppMWSetVppRgbData(inThumbnailProcess, inThumbnailID, inRgbData);
        }

        /// <summary>
        /// Creates a batch wrapper process of the given type. Destinations are added through
        /// DppMWAddDstPathToBatchWrapper, and DppMWExecuteBatchWrapper runs it.
        /// </summary>
        internal static uint DppMWCreateBatchWrapperProcess(DppMWBatchWrapperType inBatchWrapperType, DppBatchProgressCallback inProgressCallback, IntPtr inCallbackContext, out IntPtr outBatchWrapperProcess)
        {
            return NativeMethods.DppMWCreateBatchWrapperProcess(inBatchWrapperType, inProgressCallback, inCallbackContext, out outBatchWrapperProcess);
        }

        /// <summary>
        /// Runs a batch wrapper process and returns its status.
        /// </summary>
        internal static uint DppMWExecuteBatchWrapper(IntPtr inBatchWrapperProcess)
        {
            return NativeMethods.DppMWExecuteBatchWrapper(inBatchWrapperProcess);
        }

        /// <summary>
        /// Adds one destination to a batch wrapper, identified by process reference and thumbnail
        /// id, with its image type and path. Only the path is marshaled, and it is freed in the
        /// finally block.
        /// </summary>
        internal static uint DppMWAddDstPathToBatchWrapper(IntPtr inBatchWrapperProcess, IntPtr inProcessRef, ulong inThumbnailID, DppImageType inDstImageType, string inDstPath)
        {
            uint result = (uint)DPPMWareErrors.EDS_ERR_OK;

            IntPtr pDstPath = IntPtr.Zero;

            try
            {
                pDstPath = Marshal.StringToHGlobalUni(inDstPath);

                result = NativeMethods.DppMWAddDstPathToBatchWrapper(inBatchWrapperProcess, inProcessRef, inThumbnailID, inDstImageType, pDstPath);
            }
            finally
            {
                if (IntPtr.Zero != pDstPath)
                {
                    Marshal.FreeHGlobal(pDstPath);
                }
            }

            return result;
        }
    }
}
