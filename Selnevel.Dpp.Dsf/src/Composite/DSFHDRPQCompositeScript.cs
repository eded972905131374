/*
 * Builds an HDR PQ composite script in the middleware, either fresh from selected images or by
 * loading a saved script file. It exposes the script's auto-align flag and destination path as
 * properties with fixed ids. The fresh path creates the handle, copies the system recipe into it
 * and adds each image with its recipe. The file path creates the handle and deserializes the file
 * into it through a temporary stream. Each property accessor returns the invalid-handle code when
 * no handle is held.
 */
using System;
using Selnevel.Dpp.Dsf.Image;

#region Selnevel API (HDRPQ)

namespace Selnevel.Dpp.Dsf.Composite
{
    public class DSFHDRPQCompositeScript : DSFCompositeScript
    {
        private const uint AutoAlignPropertyId = 266240u;
        private const uint DstFilePathPropertyId = 66305u;

        /// <summary>
        /// Both factories always assign script, so callers get the instance along with the returned
        /// status.
        /// </summary>
        public static uint Create(DSFImage[] selectImageList, out DSFHDRPQCompositeScript script)
        {
            script = new DSFHDRPQCompositeScript();
            return script.Create(selectImageList);
        }

        public static uint Create(string scriptPath, out DSFHDRPQCompositeScript script)
        {
            script = new DSFHDRPQCompositeScript();
            return script.Create(scriptPath);
        }

        private uint Create(DSFImage[] selectImageList)
        {
            uint err = DPPMWare.DppMWCreateHDRPQCompositeScript(out scriptHandle);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            // The system recipe is set before any images are added; a failure here returns before
            // AddImage runs.
            err = DSF.SetSystemRecipeToHandle(scriptHandle);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            AddImage(selectImageList);

            return err;
        }

        private uint Create(string scriptPath)
        {
            uint err = (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_INTERNAL_ERROR;
            IntPtr stream = IntPtr.Zero;

            try
            {
                err = DPPMWare.DppMWCreateHDRPQCompositeScript(out scriptHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // The file is opened for reading and must already exist; the stream is only used
                // to deserialize into the freshly created handle.
                err = DPPMWare.DppMWCreateFileStream(scriptPath, DPPMWare.DppFileCreateDisposition.OpenExisting, DPPMWare.DppAccess.Read, out stream);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                err = DPPMWare.DppMWDeserialize(stream, scriptHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

            }
            finally
            {
                if (stream != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(stream);
                    stream = IntPtr.Zero;
                }
                // err stays at the internal-error code if a call throws before assigning it, so
                // both a failed load and an interrupted load dispose the object.
                if (DPPMWare.IsError(err))
                {
                    Dispose();
                }
            }

            return (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_NO_ERROR;
        }

        private uint AddImage(DSFImage[] images)
        {
            uint err = (uint)DPPMWare.DppMW.DppMWErrorDefine.DPP_MW_INTERNAL_ERROR;

            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            // Each image contributes its in-memory recipe; if that cannot be read, a newly created
            // recipe is used instead, and if creating it also fails, the image is skipped.
            Array.ForEach(images, image =>
            {
                DSFRecipe recipe;
                err = image.GetMemoryRecipe(out recipe);
                if (DPPMWare.IsError(err))
                {
                    err = DSFRecipe.Create(out recipe);
                    if (DPPMWare.IsError(err))
                    {
                        return;
                    }
                }

                err = DPPMWare.DppMWAddFileToHDRPQCompositeScript(scriptHandle, image.FullName, recipe.RecipeHandle);
                DPPMWare.IsError(err);
            });

            // err holds the status of the last image processed; with an empty array the loop never
            // runs and the preset internal-error code is returned.
            return err;
        }

        public uint SetbAutoAlign(bool bAutoAlign)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            return DPPMWare.DppMWSetPropertyDataWithID<bool>(scriptHandle, 0, AutoAlignPropertyId, 0, bAutoAlign);
        }
        public uint GetbAutoAlign(out bool bAutoAlign)
        {
            // The out value is set before the handle check, so callers receive false on the
            // invalid-handle path.
            bAutoAlign = false;

            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            return DPPMWare.DppMWGetPropertyDataWithID<bool>(scriptHandle, 0, AutoAlignPropertyId, 0, out bAutoAlign);
        }

        public uint SetDstFilePath(string path)
        {
            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            return DPPMWare.DppMWSetPropertyDataWithID(scriptHandle, 0, DstFilePathPropertyId, 0, path);
        }
        public uint GetDstFilePath(out string path)
        {
            // The out value is set first here too, so path is empty whenever the handle is
            // missing.
            path = string.Empty;

            if (scriptHandle == IntPtr.Zero)
            {
                return DPPMWare.DPP_ERR_INVALID_HANDLE;
            }

            return DPPMWare.DppMWGetPropertyStringDataWithID(scriptHandle, 0, DstFilePathPropertyId, 0, out path);
        }

    }
}
#endregion
