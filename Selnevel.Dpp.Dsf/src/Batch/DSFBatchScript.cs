/*
 * Creates and fills a native batch script. The static Create assigns the instance, creates the
 * script handle and copies the system recipe into it, disposing the object on any failure. Files
 * are then added with their recipes, output options are written as properties on the same
 * scriptHandle, and ExistBatchDestFilePathEx asks the native layer which destinations already
 * exist. Every setter checks that handle for zero before making its native call.
 */
using System;
using Selnevel.Dpp.Dsf.Common;
using Selnevel.Dpp.Dsf.Image;

namespace Selnevel.Dpp.Dsf.Batch
{
    /// <summary>
    /// Builds a native batch script. Each setter writes one numeric property ID and returns 97 when
    /// there is no handle.
    /// </summary>
    public class DSFBatchScript : DSFScriptObject
    {
        /// <summary>
        /// Each setter uses exactly one of these IDs, always together with the zero values passed
        /// as the second and fourth arguments.
        /// </summary>
        private const uint RecipePathPropertyId = 655361u;
        private const uint JpegQualityPropertyId = 655362u;
        private const uint ImageResolutionPropertyId = 655363u;
        private const uint IccProfileFlagPropertyId = 655364u;
        private const uint OutputImageSizePropertyId = 655365u;
        private const uint FixedAspectPropertyId = 655366u;
        private const uint SaveOnlyRawPropertyId = 655367u;
        private const uint SaveExifInfoLevelPropertyId = 655368u;
        private const uint UpscaleImagePropertyId = 655373u;
        /// <summary>
        /// Scalar properties are written as 4-byte values, which is why bools are turned into 0 or
        /// 1 ints before being passed.
        /// </summary>
        private const int PropertyValueSize = 4;

        /// <summary>
        /// The out instance is assigned before any native call, so the caller receives an object
        /// even when the returned code is an error and must check that code before using it.
        /// </summary>
        public static uint Create(out DSFBatchScript batchScript)
        {
            batchScript = new DSFBatchScript();
            return batchScript.Create();
        }

        /// <summary>
        /// err starts at the internal-error code, so if the first native call throws, that value is
        /// still in place for the check in the finally block.
        /// </summary>
        private uint Create()
        {
            uint err = (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_INTERNAL_ERROR;

            try
            {
                // The recipe copy needs this handle, so the order of the two calls cannot be
                // swapped.
                err = DPPMWare.DppMWCreateBatchScript(out scriptHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // A failure here also disposes the newly created script handle in the finally
                // block.
                err = DSF.SetSystemRecipeToHandle(scriptHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // Both early returns leave their error in err, so either failure disposes the
                // object before the caller sees the code.
                if (DPPMWare.IsError(err))
                {
                    Dispose();
                }
            }

		    // Reached only when creating the handle and setting the system recipe both succeeded.
		    return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        /// <summary>
        /// A null recipe is passed as a zero handle. This method has no handle check.
        /// </summary>
        public uint AddFile(string srcFilePath, string dstFilePath, DPPMWare.DppImageType imageType, DSFRecipe recipe)
        {
            // With a null recipe the native call receives IntPtr.Zero in place of a recipe handle.
            IntPtr recipeHandle = ((recipe != null) ? recipe.RecipeHandle : IntPtr.Zero);
            return DPPMWare.DppMWAddFileToBatchScript(scriptHandle, srcFilePath, dstFilePath, imageType, recipeHandle);
        }

        /// <summary>
        /// Sets existInvalidFile when any destination path would overwrite an existing file. The
        /// invalid-path array is filled but never read.
        /// </summary>
        public uint ExistBatchDestFilePathEx(string[] oldBatchScriptFilePath, out bool existInvalidFile)
        {
            // Cleared first so that every early error return leaves the flag false.
            existInvalidFile = false;

            //Destination Filepath
            IntPtr destArrayHandle = IntPtr.Zero;
            //Invalid Filepath (unused)
            IntPtr invalidArrayHandle = IntPtr.Zero;
            //Overwrite Filepath
            IntPtr overWriteFilePathHandle = IntPtr.Zero;

            try
            {
                uint err = (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_INTERNAL_ERROR;

                //Destination Filepath
                err = DPPMWare.DppMWCreatePathArray(out destArrayHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // A null array throws here, after the destination array was created; the finally
                // block still releases it. An empty array sends an empty destination list to the
                // check.
                foreach (var path in oldBatchScriptFilePath)
                {
                    err = DPPMWare.DppMWAddPathArrayItem(destArrayHandle, path);
                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }
                }

                // The native check takes three array handles, so this one must exist even though
                // its contents are not used afterwards.
                err = DPPMWare.DppMWCreatePathArray(out invalidArrayHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                //Overwrite Filepath
                err = DPPMWare.DppMWCreatePathArray(out overWriteFilePathHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }


                //----------------------------------------------
                //Check DstFilePath
                //----------------------------------------------

                err = DPPMWare.DppMWCheckBatchDestinationFilepath(scriptHandle, destArrayHandle, invalidArrayHandle, overWriteFilePathHandle);
                // The native check compares the script with the given destination paths and fills
                // the other two arrays.
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // Result invalid file
                int overWriteDestFilePathCount = 0;
                // Reads how many paths the check placed in the overwrite array.
                err = DPPMWare.DppMWGetArrayCount(overWriteFilePathHandle, out overWriteDestFilePathCount);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // Only the overwrite count sets the flag. For example, 2 overwrite paths give true
                // and 0 give false.
                existInvalidFile = (overWriteDestFilePathCount > 0 ? true : false);
            }
            finally
            {
                // All three arrays are released in every case. Any that were never created are
                // still zero and are skipped.
                if (destArrayHandle != IntPtr.Zero)
                {
                    // Each handle is zeroed after release so that it is never released twice.
                    DPPMWare.DppMWRelease(destArrayHandle);
                    destArrayHandle = IntPtr.Zero;
                }
                if (invalidArrayHandle != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(invalidArrayHandle);
                    invalidArrayHandle = IntPtr.Zero;
                }
                if (overWriteFilePathHandle != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(overWriteFilePathHandle);
                    overWriteFilePathHandle = IntPtr.Zero;
                }
            }

		    // Reached only after the overwrite count was read successfully.
		    return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        public uint SetRecipePath(string recipeFilePath)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // The string overload is used here, so no explicit value size is passed.
            return DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, RecipePathPropertyId, 0, recipeFilePath);
        }

        public uint SetJpegQuality(uint jpegQuality)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // The uint is passed with the 4-byte value size, so the whole 32-bit quality value
            // reaches the property.
            return DPPMWare.DppMWSetPropertyDataWithIDValue(scriptHandle, 0, JpegQualityPropertyId, 0, PropertyValueSize, jpegQuality);
        }

        public uint SetImageResolution(uint imageResolution)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // Same 4-byte scalar write as the JPEG quality, under the resolution ID.
            return DPPMWare.DppMWSetPropertyDataWithIDValue(scriptHandle, 0, ImageResolutionPropertyId, 0, PropertyValueSize, imageResolution);
        }

        public uint SetICCProfile(int iccProfile)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // The int is written as given, with no range check in this layer.
            return DPPMWare.DppMWSetPropertyDataWithIDValue(scriptHandle, 0, IccProfileFlagPropertyId, 0, PropertyValueSize, iccProfile);
        }

        public uint SetOutputImageSize(DPPMWare.DppSize imageSize)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // The generic overload writes the whole DppSize struct and is given no explicit size,
            // unlike the scalar setters.
            return DPPMWare.DppMWSetPropertyDataWithID<DPPMWare.DppSize>(scriptHandle, 0, OutputImageSizePropertyId, 0, imageSize);
        }

        public uint SetFixedAspect(int fixedAspect)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }
            // The aspect value is written as a 4-byte int, as given.
            return DPPMWare.DppMWSetPropertyDataWithIDValue(scriptHandle, 0, FixedAspectPropertyId, 0, PropertyValueSize, fixedAspect);
        }

        public uint SetSaveOnlyRAW(bool isSaveOnlyRAW)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }
            // Written as the int 1 or 0 to fit the 4-byte value size.
            var err = DPPMWare.DppMWSetPropertyDataWithIDValue(scriptHandle, 0, SaveOnlyRawPropertyId, 0, PropertyValueSize, isSaveOnlyRAW ? 1 : 0);
            return err;
        }

        public uint SetExifInfoLevel(DPPMWare.DppSaveExifInfoLevel exifInfoLevel)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // The enum is cast to uint so that exactly 4 bytes are written.
            return DPPMWare.DppMWSetPropertyDataWithIDValue(scriptHandle, 0, SaveExifInfoLevelPropertyId, 0, PropertyValueSize, (uint)exifInfoLevel);
        }

        public uint SetUpscaling(bool doUpscaling)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // Uses the same 1 or 0 conversion as SetSaveOnlyRAW, so true is stored as 1 and false
            // as 0.
            return DPPMWare.DppMWSetPropertyDataWithIDValue(scriptHandle, 0, UpscaleImagePropertyId, 0, PropertyValueSize, doUpscaling ? 1 : 0);
        }
    }
}
