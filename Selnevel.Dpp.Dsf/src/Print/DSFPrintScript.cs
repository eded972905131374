/*
 * Wraps a DPPMWare print script handle and the calls that build and configure it. Each static
 * factory news up an instance and runs one of two private Create paths. One path deserializes a
 * saved script from an existing file. The other builds a script from a thumbnail process handle, a
 * list of selected thumbnail IDs, a focus index and a print mode, then applies the system recipe.
 * Both paths release their temporary native handles in finally and dispose the object when any
 * step fails. After creation, every setter and getter works on scriptHandle alone and returns
 * DPP_ERR_INVALID_HANDLE without calling the SDK while that handle is zero.
 */
using System;

using Selnevel.Dpp.Dsf.Common;

namespace Selnevel.Dpp.Dsf.Print
{
    /// <summary>
    /// Class used for print script generation
    /// </summary>
    public class DSFPrintScript : DSFScriptObject
    {
        /// <summary>
        /// Create the print script
        /// </summary>
        /// <param name="scriptPath">print script path</param>
        /// <returns>execution result</returns>
        public static uint Create(string scriptPath, out DSFPrintScript printScript)
        {
            // printScript is assigned before Create runs, so the caller always receives an
            // instance, even on failure; in that case Create has already called Dispose on it, so
            // check the returned status before using it.
            printScript = new DSFPrintScript();
            return printScript.Create(scriptPath);
        }
        /// <summary>
        /// Create a print script
        /// </summary>
        public static uint Create(IntPtr thumbnailProcessHandle, ulong[] selectThumbnailIDList, uint focusThumbnailIndex, DPPMWare.DppPrintMode printMode, out DSFPrintScript printScript)
        {
            // Same contract as the file-based factory: a non-error status is the only sign that
            // printScript holds a usable script.
            printScript = new DSFPrintScript();
            return printScript.Create(thumbnailProcessHandle, selectThumbnailIDList, focusThumbnailIndex, printMode);
        }
        /// <summary>
        /// Builds an empty script first and only then deserializes the file into it.
        /// DppMWDeserialize needs an existing target handle, so this order cannot change.
        /// </summary>
        private uint Create(string scriptPath)
        {
            // Starts as an error code so that, if a call throws before returning, the finally
            // block treats the run as failed and disposes the object.
            uint returnVal = DPPMWare.DPP_ERR_INTERNAL_ERROR;
            IntPtr ptr = IntPtr.Zero;

            try
            {
                returnVal = DPPMWare.DppMWCreatePrintScript(out this.scriptHandle);
                if (DPPMWare.IsError(returnVal))
                {
                    return returnVal;
                }

                // OpenExisting with Read access opens the saved script file for reading only; a
                // missing file surfaces as an error status from this call.
                returnVal = DPPMWare.DppMWCreateFileStream(
                    scriptPath,
                    DPPMWare.DppFileCreateDisposition.OpenExisting,
                    DPPMWare.DppAccess.Read,
                    out ptr);

                if (DPPMWare.IsError(returnVal))
                {
                    return returnVal;
                }

                returnVal = DPPMWare.DppMWDeserialize(
                    ptr,
                    this.scriptHandle);

                if (DPPMWare.IsError(returnVal))
                {
                    return returnVal;
                }
            }
            finally
            {
                // The file stream is needed only for deserialization and is released on every
                // exit, success or failure; only scriptHandle outlives this method.
                if (ptr != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(ptr);
                    ptr = IntPtr.Zero;
                }
                // Any failed step disposes the object that the caller already holds through the
                // out parameter.
                if (DPPMWare.IsError(returnVal))
                {
                    this.Dispose();
                }
            }

            // Reached only when all three calls succeeded, because every failure returns early
            // from inside the try.
            return DPPMWare.kDppMWError_NoError;
        }
        /// <summary>
        /// create print script
        /// </summary>
        private uint Create(IntPtr thumbnailProcessHandle, ulong[] selectThumbnailIDList, uint focusThumbnailIndex, DPPMWare.DppPrintMode printMode)
        {
            // Copies the IDs into a native 64-bit number array, creates the script from the
            // thumbnail process with that array, then applies the system recipe to the new handle.
            // The array is used only by the creation call and is released in finally.
            uint returnVal = DPPMWare.DPP_ERR_INTERNAL_ERROR;
            IntPtr hSelectedThumbnailIDList = IntPtr.Zero;

            try
            {
                returnVal = DPPMWare.DppMWCreateNumber64Array(
                    out hSelectedThumbnailIDList);

                if (DPPMWare.IsError(returnVal))
                {
                    return returnVal;
                }

                // IDs are appended in array order, so the native array keeps the caller's order.
                // The first failed append stops the loop and becomes the method's status. An empty
                // array creates the script with an empty selection.
                foreach (ulong thumbnailID in selectThumbnailIDList)
                {
                    returnVal = DPPMWare.DppMWAddNumber64ArrayItem(
                        hSelectedThumbnailIDList,
                        thumbnailID);

                    if (DPPMWare.IsError(returnVal))
                    {
                        return returnVal;
                    }
                }

                // focusThumbnailIndex and printMode are passed through unchanged; this call is
                // what sets scriptHandle, which all later property calls depend on.
                returnVal = DPPMWare.DppMWCreatePrintScriptEx2(
                    thumbnailProcessHandle,
                    hSelectedThumbnailIDList,
                    focusThumbnailIndex,
                    printMode,
                    out this.scriptHandle);

                if (DPPMWare.IsError(returnVal))
                {
                    return returnVal;
                }

                // set all task options
                returnVal = DSF.SetSystemRecipeToHandle(this.scriptHandle);

                // A recipe failure counts as a creation failure: the finally block disposes the
                // object even though the script handle was already made.
                if (DPPMWare.IsError(returnVal))
                {
                    return returnVal;
                }

            }
            finally
            {
                // Released on every path, including success, because the script needs the ID array
                // only during creation.
                if (hSelectedThumbnailIDList != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(hSelectedThumbnailIDList);
                    hSelectedThumbnailIDList = IntPtr.Zero;
                }
                if (DPPMWare.IsError(returnVal))
                {
                    this.Dispose();
                }
            }

            return DPPMWare.kDppMWError_NoError;
        }
        /// <summary>
        /// Set the print mode
        /// </summary>
        /// <param name="mode">The print mode（0:Normal）</param>
        /// <returns>result returned from SDK</returns>
        public uint SetPrintMode(uint mode = 0)
        {
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // The 4 matches the byte size of the uint value written. The rendering-intent and
            // proof-mode setters cast their enums to uint and pass the same size.
            uint kDppMWOptionPrint_PrintMode = DPPMWare.PropID_PrintMode;
            return DPPMWare.DppMWSetPropertyDataWithIDValue(this.scriptHandle, 0, kDppMWOptionPrint_PrintMode, 0, 4, mode);
        }
        /// <summary>
        /// Set the print profile
        /// </summary>
        /// <param name="printProfile">The print profile path</param>
        /// <returns>result returned from SDK</returns>
        public uint SetSelectedPrintProfilePath(string printProfile = "")
        {
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint kDppMWOptionPrint_SelectedPrintProfilePath = DPPMWare.PropID_SelectedPrintProfilePath;
            // String properties go through DppMWSetPropertyDataWithID, while the numeric setters
            // in this class use the Value overload with a size.
            return DPPMWare.DppMWSetPropertyDataWithID(this.scriptHandle, 0, kDppMWOptionPrint_SelectedPrintProfilePath, 0, printProfile);
        }
        /// <summary>
        /// Set rendering intent of the print profile
        /// </summary>
        /// <param name="intent">rendering intent of the print profile</param>
        /// <returns>result returned from SDK</returns>
        public uint SetRenderingIntentOfPrintProfile(DPPMWare.DppRenderingIntent intent = DPPMWare.DppRenderingIntent.Colorimetric)
        {
            // This setter defaults to Colorimetric, while the CMYK rendering-intent setter
            // defaults to Perceptual.
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint kDppMWOptionPrint_SelectedPrintProfileGigamut = DPPMWare.PropID_RenderingIntentOfPrintProfile;
            return DPPMWare.DppMWSetPropertyDataWithIDValue(this.scriptHandle, 0, kDppMWOptionPrint_SelectedPrintProfileGigamut, 0, 4, (uint)intent);
        }
        /// <summary>
        /// Set the CMYK profile
        /// </summary>
        /// <param name="cmykProfile">The CMYK profile path</param>
        /// <returns>result returned from SDK</returns>
        public uint SetSelectedCMYKProfilePath(string cmykProfile = "")
        {
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint kDppMWOptionPrint_SelectedCMYKPrintProfilePath = DPPMWare.PropID_SelectedCMYKProfilePath;
            return DPPMWare.DppMWSetPropertyDataWithID(this.scriptHandle, 0, kDppMWOptionPrint_SelectedCMYKPrintProfilePath, 0, cmykProfile);
        }
        /// <summary>
        /// Set rendering intent of the CMYK profile
        /// </summary>
        /// <param name="intent">rendering intent of the CMYK profile</param>
        /// <returns>result returned from SDK</returns>
        public uint SetRenderingIntentOfCMYKProfile(DPPMWare.DppRenderingIntent intent = DPPMWare.DppRenderingIntent.Perceptual)
        {
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint kDppMWOptionPrint_SelectedCMYKPrintProfileGigamut = DPPMWare.PropID_RenderingIntentOfCMYKProfile;
            return DPPMWare.DppMWSetPropertyDataWithIDValue(this.scriptHandle, 0, kDppMWOptionPrint_SelectedCMYKPrintProfileGigamut, 0, 4, (uint)intent);
        }
        /// <summary>
        /// Set the monitor profile
        /// </summary>
        /// <param name="monitorProfile">The monitor profile path</param>
        /// <returns>result returned from SDK</returns>
        public uint SetSelectedMonitorProfilePath(string monitorProfile = "")
        {
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint kDppMWOptionPrint_SelectedMonitorProfilePath = DPPMWare.PropID_SelectedMonitorProfilePath;
            return DPPMWare.DppMWSetPropertyDataWithID(this.scriptHandle, 0, kDppMWOptionPrint_SelectedMonitorProfilePath, 0, monitorProfile);
        }
        /// <summary>
        /// Set to emulate a printer ink color
        /// </summary>
        /// <param name="printProofMode">the print proof mode</param>
        /// <returns>result returned from SDK</returns>
        public uint SetPrintProofMode(DPPMWare.DppPrintProofMode printProofMode = DPPMWare.DppPrintProofMode.None)
        {
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint kDppMWOptionPrint_PrintProofMode = DPPMWare.PropID_PrintProofMode;
            return DPPMWare.DppMWSetPropertyDataWithIDValue(this.scriptHandle, 0, kDppMWOptionPrint_PrintProofMode, 0, 4, (uint)printProofMode);
        }

        /// <summary>
        /// get the selected print profile path
        /// </summary>
        /// <param name="path">print profile path</param>
        /// <returns>result returned from SDK</returns>
        public uint GetSelectedPrintProfilePath(out string path)
        {
            // path is set before the handle check, so a caller gets a non-null string even when
            // the method returns DPP_ERR_INVALID_HANDLE.
            path = string.Empty;
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint kDppMWOptionPrint_SelectedPrintProfilePath = DPPMWare.PropID_SelectedPrintProfilePath;
            return DPPMWare.DppMWGetPropertyStringDataWithID(this.scriptHandle, 0, kDppMWOptionPrint_SelectedPrintProfilePath, 0, out path);
        }
        /// <summary>
        /// get the selected rendering intent of print profile (Gigamut mode)
        /// </summary>
        /// <param name="intent">rendering intent</param>
        /// <returns>result returned from SDK</returns>
        public uint GetSelectedRenderingIntentOfPrintProfile(out DPPMWare.DppRenderingIntent intent)
        {
            // The out value defaults to Perceptual and stays that way on every failed return; it
            // changes only after a successful read.
            intent = DPPMWare.DppRenderingIntent.Perceptual;
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            int propertyData = 0;
            uint kDppMWOptionPrint_SelectedPrintProfileGigamut = DPPMWare.PropID_RenderingIntentOfPrintProfile;
            // Reads the property as an int and casts it to the enum without a range check. An
            // integer that matches no DppRenderingIntent member still becomes an enum value.
            uint ret = DPPMWare.DppMWGetPropertyDataWithID<int>(this.scriptHandle, 0, kDppMWOptionPrint_SelectedPrintProfileGigamut, 0, out propertyData);
            if(DPPMWare.IsError(ret))
            {
                return ret;
            }

            intent = (DPPMWare.DppRenderingIntent)propertyData;
            return DPPMWare.kDppMWError_NoError;
        }
        /// <summary>
        /// get the selected CMYK profile path
        /// </summary>
        /// <param name="path">CMYK profile path</param>
        /// <returns>result returned from SDK</returns>
        public uint GetSelectedCMYKProfilePath(out string path)
        {
            path = string.Empty;
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint kDppMWOptionPrint_SelectedCMYKPrintProfilePath = DPPMWare.PropID_SelectedCMYKProfilePath;
            return DPPMWare.DppMWGetPropertyStringDataWithID(this.scriptHandle, 0, kDppMWOptionPrint_SelectedCMYKPrintProfilePath, 0, out path);
        }
        /// <summary>
        /// get the selected rendering intent of CMYK profile (Gigamut mode)
        /// </summary>
        /// <param name="intent">rendering intent</param>
        /// <returns>result returned from SDK</returns>
        public uint GetSelectedRenderingIntentOfCMYKProfile(out DPPMWare.DppRenderingIntent intent)
        {
            intent = DPPMWare.DppRenderingIntent.Perceptual;
            if (this.scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            int propertyData = 0;
            uint kDppMWOptionPrint_SelectedCMYKPrintProfileGigamut = DPPMWare.PropID_RenderingIntentOfCMYKProfile;
            // Mirrors the print-profile getter, including the int-to-enum cast and the Perceptual
            // default on failure, but reads the CMYK rendering-intent property.
            uint ret = DPPMWare.DppMWGetPropertyDataWithID<int>(this.scriptHandle, 0, kDppMWOptionPrint_SelectedCMYKPrintProfileGigamut, 0, out propertyData);
            if (DPPMWare.IsError(ret))
            {
                return ret;
            }

            intent = (DPPMWare.DppRenderingIntent)propertyData;
            return DPPMWare.kDppMWError_NoError;
        }
    }
}
