using Selnevel.Dpp.Dsf.Image;
using System;

namespace Selnevel.Dpp.Dsf.Recipe {
    /// <summary>
    /// It is used for application performance improvement when execute a batch for a lot of image files.
    /// 
    /// [Usage flowchart]
    /// 
    /// ------------------------------
    /// DppMWCreateFileRecipeScript
    /// <loop>
    /// DppMWCreateRecipe
    /// DppMWAddFileRecipeToFileRecipeScript
    /// (DppMWApplyRecipeItemsFromFile)
    /// DppMWRelease(recipe)
    /// </loop>
    /// (Some process)
    /// DppMWRelease(fileRecipeScript)
    /// ------------------------------
    /// </summary>
    public class DSFFileRecipeScript : Common.DSFScriptObject {

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="fileRecipeScript">instance of DSFFileRecipeScript</param>
        /// <returns>DPPMWare error code</returns>
        public static UInt32 Create(out DSFFileRecipeScript fileRecipeScript) {
            // The instance is handed out even when creation fails; it is then already disposed and
            // must not be used.
            fileRecipeScript = new DSFFileRecipeScript();
            return fileRecipeScript.Create();
        }

        private UInt32 Create() {
            // Starts as an error so the finally block disposes the object if the native call
            // throws before errorCode is set.
            UInt32 errorCode = (UInt32)DPPMWare.DppErrorCode.DPP_ERROR_INVALID_PARAMETER;
            try {
                errorCode = DPPMWare.DppMWCreateFileRecipeScript(out scriptHandle);
                if (DPPMWare.IsError(errorCode))
                    return errorCode;
            }
            finally {
                // Disposes on failure so a half-created script never keeps a native resource.
                if (DPPMWare.IsError(errorCode))
                    Dispose();
            }
            return (UInt32)DPPMWare.DppErrorCode.DPP_OK;
        }

        /// <summary>
        /// Add an image file recipe.
        /// </summary>
        /// <param name="image">image file</param>
        /// <returns>DPPMWare error code.</returns>
        public UInt32 AddFile(DSFImage image) {
            // A zero handle means Create failed or the object was disposed.
            if (scriptHandle == IntPtr.Zero)
                return (UInt32)DPPMWare.DppErrorCode.DPP_ERROR_NOT_INITIALIZED;
            if (image == null)
                return (UInt32)DPPMWare.DppErrorCode.DPP_ERROR_INVALID_PARAMETER;

            Image.DSFRecipe fileRecipe = null;
            try {
                UInt32 errorCode = (UInt32)DPPMWare.DppErrorCode.DPP_ERROR_INVALID_PARAMETER;
                errorCode = image.GetFileRecipe(out fileRecipe);
                if (DPPMWare.IsError(errorCode))
                    return errorCode;

                // The script takes the recipe by handle, so the local recipe is disposed in the
                // finally below on every path.
                errorCode = DPPMWare.DppMWAddFileRecipeToFileRecipeScript(scriptHandle, image.FullName, fileRecipe.RecipeHandle);
                if (DPPMWare.IsError(errorCode))
                    return errorCode;
            }
            finally {
                if (fileRecipe != null) {
                    fileRecipe.Dispose();
                    fileRecipe = null;
                }
            }

            return (UInt32)DPPMWare.DppErrorCode.DPP_OK;
        }
    }
}
