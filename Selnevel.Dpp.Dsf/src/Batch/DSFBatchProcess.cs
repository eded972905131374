/*
 * Wraps a middleware batch process built from a script file. The static Create allocates the
 * wrapper, and the private Create stores the script path and asks the middleware for a process
 * handle. Execute then runs that handle, optionally after copying the system recipe into it. RGB
 * and EXIF buffers can be attached to the same handle under fixed property ids. The stored script
 * path is shared with the callback action, which deletes that file, and two serializable types
 * describe batch requests and batch events.
 */
using System;
using System.Runtime.Serialization;
using Selnevel.Dpp.Dsf.Common;
using Selnevel.Dpp.Dsf.Utility;
using Selnevel.Dpp.Common.Utility;

namespace Selnevel.Dpp.Dsf.Batch
{
    public class DSFBatchProcess : DSFBatchObject
    {
        private const uint RgbImageDataPropertyId = 984896u;
        private const uint ExifDataPropertyId = 984897u;

        /// <summary>
        /// Always assigns batchProcess, even when creation fails, so callers receive the instance
        /// together with the returned status code.
        /// </summary>
        public static uint Create(string scriptPath, out DSFBatchProcess batchProcess)
        {
            batchProcess = new DSFBatchProcess();
            return batchProcess.Create(scriptPath);
        }

        private uint Create(string scriptPath)
        {
            // The lambda built in SetCallbackAction reads this field when it runs, so it deletes
            // whatever path is stored here at that moment.
            this.scriptPath = scriptPath;

            // Preset to the internal-error code, so if the create call throws before assigning
            // err, the check in finally still sees that code.
            uint err = (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_INTERNAL_ERROR;

            try
            {
                err = DPPMWare.DppMWCreateBatchProcess(scriptPath, batchProgressHandler, IntPtr.Zero, out batchProcessHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (DPPMWare.IsError(err))
                {
                    Dispose();
                }
            }

            return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        public uint Execute(bool setSystemRecipe = false)
        {
            // Returns the invalid-handle code without calling the middleware when no process
            // handle is held.
            if (batchProcessHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            uint err = (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_INTERNAL_ERROR;
            // The system recipe is applied before execution; if applying it fails, the batch is
            // not executed and that error is returned.
            if (setSystemRecipe)
            {
                err = DSF.SetSystemRecipeFromHandle(batchProcessHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }

            err = DPPMWare.DppMWExecuteBatch(batchProcessHandle);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        public uint AdaptFileToRecipeScript(string fileRecipeScriptPath)
        {
            // Unlike Execute, this passes the handle straight through with no zero-handle check.
            return DPPMWare.DppMWAdaptFileToRecipeScript(batchProcessHandle, fileRecipeScriptPath);
        }

        protected override void SetCallbackAction()
        {
            // The stored action deletes the script file through a retrying delete helper.
            BatchCompletedAction = new Action(() =>
            {
                DPPUtility.FileDeleteRetry(scriptPath); // The once used partial script file is deleted.
            });
        }

        #region Methods for RGB

        public uint SetRgbData(IntPtr rgbData)
        {
            // Hands the pointer value to the middleware under the RGB image property id, with both
            // index arguments 0.
            return DPPMWare.DppMWSetPropertyDataWithID<IntPtr>(batchProcessHandle, 0, RgbImageDataPropertyId, 0, rgbData);
        }
        #endregion

        #region Methods for EXIF

        public uint SetExifData(IntPtr exifData)
        {
            return DPPMWare.DppMWSetPropertyDataWithID<IntPtr>(batchProcessHandle, 0, ExifDataPropertyId, 0, exifData);
        }

        #endregion

        #region Members
        private string scriptPath = string.Empty;
        #endregion
    }

   [Serializable]
    public class DSFBatchDataObject
    {
        public DSFBatchDataObjectType ObjectType { get; set; }
        public string BatchScriptPath { get; set; }
        public string RecipeScriptPath { get; set; }
        public bool ChangeFileName { get; set; }
        public string NewFileName { get; set; }
        public string NewFileSeqNo { get; set; }
        public string[] ChangeFileNameList { get; set; }
        public string TransferAppPath { get; set; }
        public bool ShowProgress { get; set; }

        /// <summary>
        /// Builds a batch-job request; RecipeScriptPath is forced empty, while the other fields
        /// come from the arguments and fileList is stored as given.
        /// </summary>
        public DSFBatchDataObject(string scriptPath, bool changeFile, string fileName, string fileSeqNo, string[] fileList, string appPath, bool showProgress)
        {
            ObjectType = DSFBatchDataObjectType.BatchJob;
            BatchScriptPath = scriptPath;
            RecipeScriptPath = string.Empty;
            ChangeFileName = changeFile;
            NewFileName = fileName;
            NewFileSeqNo = fileSeqNo;
            ChangeFileNameList = fileList;
            TransferAppPath = appPath;
            ShowProgress = showProgress;
        }

        /// <summary>
        /// Builds a save-recipe request that carries only the recipe path; every other string is
        /// empty and the rename list is an empty array.
        /// </summary>
        public DSFBatchDataObject(string recipePath)
        {
            ObjectType = DSFBatchDataObjectType.SaveRecipe;
            BatchScriptPath = string.Empty;
            RecipeScriptPath = recipePath;
            ChangeFileName = false;
            NewFileName = string.Empty;
            NewFileSeqNo = string.Empty;
            ChangeFileNameList = new string[0];
            TransferAppPath = string.Empty;
            ShowProgress = false;
        }

        public DSFBatchDataObject(DSFBatchDataObjectType type)
        {
            ObjectType = type;
            BatchScriptPath = string.Empty;
            RecipeScriptPath = string.Empty;
            ChangeFileName = false;
            NewFileName = string.Empty;
            NewFileSeqNo = string.Empty;
            ChangeFileNameList = new string[0];
            TransferAppPath = string.Empty;
            ShowProgress = false;
        }

        /// <summary>
        /// Leaves every property at its language default: null strings and array, false flags, and
        /// ObjectType at the enum's zero value.
        /// </summary>
        public DSFBatchDataObject()
        {
        }
    }

    [Serializable]
    public class DSFBatchEventArg
    {
        public enum BatchEventArgType
        {
            BatchStarted,
            BatchEnded,
            RecipeUpdated,
        }
        public BatchEventArgType EventType { get; set; }
        public string ScriptPath { get; set; }

        public DSFBatchEventArg(BatchEventArgType eventType, string scriptPath)
        {
            this.EventType = eventType;
            this.ScriptPath = scriptPath;
        }
        /// <summary>
        /// Rebuilds the event from entries named EventType and ScriptPath in the serialization
        /// info, so those names must match whatever wrote the data.
        /// </summary>
        public DSFBatchEventArg(SerializationInfo info, StreamingContext context)
        {
            this.EventType = (BatchEventArgType)info.GetValue("EventType", typeof(BatchEventArgType));
            this.ScriptPath = info.GetString("ScriptPath");
        }
        public DSFBatchEventArg()
        {
        }
    }
}
