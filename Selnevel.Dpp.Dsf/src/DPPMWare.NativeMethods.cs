/*
 * Declares the managed entry points into DppMWare.dll as extern methods of a nested internal
 * static class inside the partial DPPMWare class, grouped by region, for the rest of DPPMWare to
 * call. Nearly all of them return a uint status and hand results back through out parameters or
 * through caller-supplied IntPtr buffers and native array objects. Native objects travel as IntPtr
 * handles: a Create call writes one through an out IntPtr, later calls take it as an argument, and
 * DppMWRetain and DppMWRelease adjust its reference count. Native arrays follow a create, add,
 * count and read pattern through the DppMWCreate...Array, DppMWAdd...ArrayItem, DppMWGetArrayCount
 * and item getter imports.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Selnevel.Dpp.Dsf
{
    /// <summary>
    /// DPP MW API Class
    /// </summary>
    public partial class DPPMWare
    {
        /// <summary>
        /// P/Invoke precompiled DppMWare.dll class
        /// </summary>
        internal static class NativeMethods
        {
            #region FileRecipeScript
            /// <summary>
            /// Every import in this class returns a uint status code, and callers must check it.
            /// When the call fails, out handles are not guaranteed to be usable.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateFileRecipeScript(out IntPtr outFileRecipeScriptHandle);

            /// <summary>
            /// Adds one entry to the script handle written by DppMWCreateFileRecipeScript. Path and
            /// recipe are IntPtr, so the runtime passes them through unchanged, and the caller
            /// decides how the path text is allocated and when it is freed.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileRecipeToFileRecipeScript(IntPtr inFileRecipeScriptHandle, IntPtr inFilepath, IntPtr inFileRecipe);

            /// <summary>
            /// The second argument is a file path pointer, not the in-memory handle from
            /// DppMWCreateFileRecipeScript. No parameter in this class links the two, so the caller
            /// has to connect them.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAdaptFileRecipeScript(IntPtr inBatchHandle, IntPtr inFileRecipeScriptFilepath);
            #endregion
            #region Thumbnail
            /// <summary>
            /// Given a JPEG thumbnail ID, writes a CR2 thumbnail ID to outCR2ThumbnailID.
            /// DppMWCR2FileHasJpegFile performs the lookup in the other direction on the same
            /// thumbnail handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWJpegFileHasCR2File(IntPtr inThumbnailHandle, ulong inJpegThumbnailID, out ulong outCR2ThumbnailID);

            /// <summary>
            /// Reverse of DppMWJpegFileHasCR2File: the input is the CR2 ID and the output is the
            /// JPEG ID. Both are 64-bit ulong values, the width of the other thumbnail ID
            /// parameters here.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCR2FileHasJpegFile(IntPtr inThumbnailHnadle, ulong inCR2ThumbnailID, out ulong outJpegThumbnailID);

            /// <summary>
            /// Takes two native arrays, thumbnail IDs and new file paths. They can be built with
            /// DppMWCreateNumber64Array and DppMWCreatePathArray, adding items in the same order so
            /// that index 0 of one matches index 0 of the other.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetRenameResultThumbnailProcess(IntPtr inThumbnailHandle, IntPtr inThumbnailIDArray, IntPtr inNewFilepathArray);

            /// <summary>
            /// Takes an extra uint selector, the same parameter type as the selector of
            /// DppMWGetCachedFileSizeEx.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWReleaseCacheEx(IntPtr inThumbnailHandle, uint inParam);

            /// <summary>
            /// The size comes back as a double, which holds integers exactly only up to 2^53, about
            /// 9.0e15. The Ex form below adds a uint selector.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetCachedFileSize(IntPtr inThumbnailHandle, out double outSize);

            /// <summary>
            /// Same output as DppMWGetCachedFileSize, with a uint selector placed before the out
            /// slot.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetCachedFileSizeEx(IntPtr inThumbnailHandle, uint inParam, out double outSize);
            #endregion
            #region CollectionManipulation
            /// <summary>
            /// Adds by path. DppMWAddFilesToCollection adds several paths at once, and
            /// DppMWAddCurrentFileToCollection adds by thumbnail ID instead.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileToCollection(IntPtr inCollectionName, IntPtr inFilepath);

            /// <summary>
            /// inFilepaths is a single pointer, so several paths travel as one native object, such
            /// as an array built with DppMWCreatePathArray and DppMWAddPathArrayItem, and not as a
            /// managed string array.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFilesToCollection(IntPtr inCollectionName, IntPtr inFilepaths);

            /// <summary>
            /// Both the current and the new name are unmanaged string pointers. The returned status
            /// is the only output, so it is the only way to tell whether the rename took effect.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRenameCollection(IntPtr inCollectionName, IntPtr inNewName);

            /// <summary>
            /// Reverts only the property IDs listed in inPropertyIDArray for one thumbnail.
            /// DppMWRevertRecipeToCaptured takes no list, and DppMWRevertRecipeItemToCaptured takes
            /// one uint property ID.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRevertRecipeItemsToCaptured(IntPtr inProcessRef, ulong inThumbnailID, IntPtr inPropertyIDArray);

            /// <summary>
            /// Ex form of the list revert with a trailing int inParam. The other Revert...Ex
            /// imports add the same int in the same last position.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRevertRecipeItemsToCapturedEx(IntPtr inProcessRef, ulong inThumbnailID, IntPtr inPropertyIDArray, int inParam);

            /// <summary>
            /// Adds a folder's files by name instead of listing them. inAttribute has the same
            /// DppPathAttribute type that DppMWCreateThumbnailProcess takes for its folder.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddAllFilesInFolderToCollection(
                IntPtr inCollectionName,
                IntPtr inName,
                DppPathAttribute inAttribute);

            /// <summary>
            /// Identifies the file by a thumbnail process handle and a 64-bit ID instead of by
            /// path, so the caller needs a live thumbnail process handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddCurrentFileToCollection(
                IntPtr inCollectionName,
                IntPtr inThumbnailHandle,
                ulong inThumbnailID);

            /// <summary>
            /// Marshalled as a managed ulong array pinned for the duration of the call. The native
            /// side must not keep the pointer after the call returns.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddCurrentFilesToCollection(
                IntPtr inCollectionName,
                IntPtr inThumbnailHandle,
                ulong[] inThumbnailIDs);

            /// <summary>
            /// inBufferSizeInWChar counts UTF-16 characters, not bytes. outFilepath must therefore
            /// have room for at least twice that many bytes.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWThumbnailProcessGetThumbnailPathAndExtensionTypeWithID(
                IntPtr inThumbnailHandle,
                ulong inThumbnailID,
                uint inBufferSizeInWChar,
                IntPtr outFilepath,
                out ulong outExtensionType);
            #endregion
            #region BatchManipulation
            /// <summary>
            /// Call this once per file: it takes the source path, the destination path, the output
            /// DppImageType and a recipe pointer. The script handle comes from the out parameter of
            /// DppMWCreateBatchScript.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileToBatchScript(
                IntPtr inBatchScriptHandle,
                IntPtr inSrcFilePath,
                IntPtr inDstFilePath,
                DppImageType inDstImageType,
                IntPtr inRecipe);

            /// <summary>
            /// Takes the batch script and an array of running script paths, and fills two output
            /// arrays, for valid and for invalid source paths. The outputs are plain IntPtr, not
            /// out handles, so the caller creates both arrays before the call, for example with
            /// DppMWCreatePathArray.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCheckBatchDestinationFilepath(
                IntPtr inBatchScript,
                IntPtr inRunningBatchScriptFilepathArray,
                IntPtr outValidSrcFilepathArray,
                IntPtr outInvalidSrcFilepathArray);

            /// <summary>
            /// Checks one source path against a destination path array and the running scripts. The
            /// answer is an int rather than a bool, so test it against zero instead of comparing it
            /// to 1.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCheckSaveFilepathWithBatchScripts(
                IntPtr inSrcFilepath,
                IntPtr inDstFilepathArray,
                IntPtr inRunningBatchScriptFilepathArray,
                out int outValid);
            #endregion
            #region HDRFunctions
            /// <summary>
            /// Writes a new HDR composite script handle to the out slot. Files are then added with
            /// DppMWAddFileToHDRCompositeScript.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateHDRCompositeScript(out IntPtr outHDRCompositeScript);

            /// <summary>
            /// Each added file carries its own memory recipe pointer, so the files in one composite
            /// can carry different recipes.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileToHDRCompositeScript(IntPtr inHDRCompositeScript, IntPtr inFilePath, IntPtr inMemoryRecipe);
            #endregion
            #region CropRotateTool
            /// <summary>
            /// A bool out parameter is marshalled by default as a 4-byte Win32 BOOL. The native
            /// side must write a value of that size.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateCheckPosition(
                IntPtr inPreviewHandle,
                DppPoint inPoint,
                out bool outOnImage);

            /// <summary>
            /// Takes a fixed point on the preview and writes the adjusted point through the out
            /// slot. inFixedPoint itself is an input and is not changed by the marshaller.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateAdjustPosition(
                IntPtr inPreviewHandle,
                DppPoint inFixedPoint,
                out DppPoint ioNewPoint);

            /// <summary>
            /// One of two sibling calls that take the current crop rect and write a new one. This
            /// one is named for X and Y, and DppMWCropRotateAdjustWH for width and height.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateAdjustXY(
                IntPtr inPreviewHandle,
                DppRect inCurrentCropRect,
                out DppRect ioNewCropRect);

            /// <summary>
            /// Same current-in, new-out shape as DppMWCropRotateAdjustXY. A caller that adjusts
            /// both aspects can feed the output of one call in as the input of the other.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateAdjustWH(
                IntPtr inPreviewHandle,
                DppRect inCurrentCropRect,
                out DppRect ioNewCropRect);

            /// <summary>
            /// Same current-in, adjusted-out shape as the crop rect calls, applied to a
            /// DppCircularInfo value. The adjusted mask comes back through the final out parameter.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateAdjustCircularMask(
                IntPtr inPreviewHandle,
                DppCircularInfo inCurrentCircularMask,
                out DppCircularInfo inNewCircularMask);

            /// <summary>
            /// Takes both a ratio list value and an explicit floating-point ratio as a DppFPoint,
            /// and writes the resulting crop rect through the out slot.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateAdjustRatio(
                IntPtr inPreviewHandle,
                DppImageCropRatioList inRatioList,
                DppFPoint inRatio,
                out DppRect ioNewCropRect);

            #endregion
            #region CroppedImage
            /// <summary>
            /// The ID and string arrays are filled in parallel.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetAllExifIDStringArray(IntPtr outIDArray, IntPtr outStringArray);

            /// <summary>
            /// Fills the caller-supplied outArray for one thumbnail. The IDs read from it are the
            /// kind that DppMWGetExifStringWithID takes as a uint inExifID.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetExifIDArrayWithID(IntPtr inProcessRef, ulong inID, IntPtr outArray);

            /// <summary>
            /// Reads one Exif item per call, selected by the uint inExifID. The text comes back in
            /// the caller's outArray object rather than as a returned string.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetExifStringWithID(
                IntPtr inProcessRef,
                ulong inID,
                uint inExifID,
                IntPtr outArray);

            /// <summary>
            /// Selects one XMP/IPTC value by category and property ID and writes it into the
            /// caller's string array. Read it back with DppMWGetArrayCount and
            /// DppMWCopyStringArrayItem.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetXMPIPTCStringWithID(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                DppXMPIPTCCategoryID inCategoryID,
                DppXMPIPTCPropertyID inPropertyID,
                IntPtr outStringArray);

            /// <summary>
            /// Renders through the preview handle, with inAction and inParam choosing the step. The
            /// result is a new image handle in outImage. inTaskContext and inSnapshot are opaque
            /// pointers passed through unchanged. DppMWCreateProcessSnapshot writes handles of the
            /// snapshot kind.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWProcessPreviewImage(
                IntPtr inPreviewHandle,
                DppRect inViewRect,
                DppRect inSrcRect,
                DppSize inDstSize,
                DppPreviewProcessAction inAction,
                int inParam,
                IntPtr inTaskContext,
                IntPtr inSnapshot,
                out IntPtr outImage);

            /// <summary>
            /// Variant without inViewRect and inDstSize, so only the source rect, action, param,
            /// task context and snapshot drive the render.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWProcessPreviewImageEx(
                IntPtr inPreviewHandle,
                DppRect inSrcRect,
                DppPreviewProcessAction inAction,
                int inParam,
                IntPtr inTaskContext,
                IntPtr inSnapshot,
                out IntPtr outImage);

            /// <summary>
            /// outImageRatio is passed by ref and must be initialised before the call.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCalculateImageFitRect(
                DppSize inViewSize,
                DppSize inImageSize,
                out DppRect outImageRect,
                ref double outImageRatio);

            /// <summary>
            /// outFileSize is passed by ref and must be initialised before the call.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWEstimateFileSize(
                DppImageType inDstImageType,
                DppSize inDstSize,
                ref ulong outFileSize);

            /// <summary>
            /// Both scroll flags are passed by ref and must be initialised before the call.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCalculateImageScrollRect(
                DppSize inViewSize,
                DppSize inImageSize,
                out DppRect outImageRect,
                ref bool outNeedHScroll,
                ref bool outNeedVScroll);
            #endregion
            #region Print
            /// <summary>
            /// Creates an empty print script. Files are then added one at a time with
            /// DppMWAddFileToPrintScript, or DppMWCreatePrintScriptEx builds a script from IDs in
            /// one step.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreatePrintScript(
                out IntPtr outPrintScriptHandle);

            /// <summary>
            /// Adds a target file path with its memory recipe to the print script handle written by
            /// DppMWCreatePrintScript.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileToPrintScript(
                IntPtr inPrintScriptHandle,
                IntPtr inTargetFilePath,
                IntPtr inMemoryRecipe);

            /// <summary>
            /// Builds a print script directly from a thumbnail process and an ID array instead of
            /// adding files one by one.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreatePrintScriptEx(
                IntPtr inThumbnailProcess,
                IntPtr inThumbnailIDArray,
                out IntPtr outPrintScript);

            /// <summary>
            /// Extends the Ex form with a focus index and a print mode. inFocusThumbnailIndex is a
            /// uint position, distinct from the 64-bit IDs that inThumbnailIDArray holds.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreatePrintScriptEx2(
                IntPtr inThumbnailProcess,
                IntPtr inThumbnailIDArray,
                uint inFocusThumbnailIndex,
                DppPrintMode inPrintMode,
                out IntPtr outPrintScript);
            #endregion
            #region Bookmark
            /// <summary>
            /// Takes a folder path pointer. DppMWRemoveFolderFromBookmark takes the same kind of
            /// pointer, and DppMWGetBookmarkFolderList reads the current folders into an array.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFolderToBookmark(IntPtr path);

            /// <summary>
            /// Appends a 32-bit int. The matching getter DppMWGetNumberArrayItem returns items as
            /// uint, so take care when comparing signed and unsigned values.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddNumberArrayItem(IntPtr inArray, int inValue);

            /// <summary>
            /// 64-bit counterpart for arrays from DppMWCreateNumber64Array, the element width used
            /// for thumbnail IDs. Read items back with DppMWGetNumber64ArrayItem.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddNumber64ArrayItem(IntPtr inArray, ulong inValue);

            /// <summary>
            /// Appends one path pointer. Entries are read back with DppMWCopyPathArrayItem into a
            /// buffer the caller allocates.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddPathArrayItem(IntPtr inArray, IntPtr inPath);

            /// <summary>
            /// Appends one DppPoint. DppMWGetPointArrayItem reads points back into caller memory by
            /// index.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddPointArrayItem(IntPtr inArray, DppPoint inPoint);

            /// <summary>
            /// Gives the item count that the index-based getters below must stay within, from 0 to
            /// count minus 1.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetArrayCount(IntPtr inArray, out int outCount);

            /// <summary>
            /// The index here is a uint, while the other array getters take int. Convert with care
            /// when passing indexes between them.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetNumberArrayItem(
                IntPtr inArray,
                uint inIndex,
                out uint outValue);

            /// <summary>
            /// Reads one 64-bit item by int index. For a count of 3 from DppMWGetArrayCount, the
            /// valid indexes are 0, 1 and 2.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetNumber64ArrayItem(IntPtr inArray, int inIndex, out ulong outValue);

            /// <summary>
            /// outString points into memory owned by the native array. Copy it before the array is
            /// released.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetStringArrayItem(
                IntPtr inArray,
                int inIndex,
                out IntPtr outString);

            /// <summary>
            /// inLength bounds how much is written to outString. The caller allocates the buffer,
            /// and inIndex must lie within the count reported by DppMWGetArrayCount.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCopyPathArrayItem(
                IntPtr inArray,
                int inIndex,
                int inLength,
                IntPtr outString);
            #endregion
            #region DPRAWStamp
            /// <summary>
            /// Sets the copy stamp pen type and radius on the preview. The radius is unsigned, so
            /// negative values cannot be expressed. DppMWSetCopyStampMaskEx adds a feather value.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetCopyStampMask(
                IntPtr inPreviewHandle,
                DppStampPenType inPenType,
                uint inRadius);

            /// <summary>
            /// Same as DppMWSetCopyStampMask, plus a uint inFeather as the last argument.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetCopyStampMaskEx(
                IntPtr inPreviewHandle,
                DppStampPenType inPenType,
                uint inRadius,
                uint inFeather);

            /// <summary>
            /// Takes a source point and a destination point and returns a new image handle rendered
            /// for the given source rect and destination size. DppMWCommitCopyStamp takes only the
            /// preview handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplyCopyStamp(
                IntPtr inPreviewHandle,
                DppPoint inSrcStampPoint,
                DppPoint inDstStampPoint,
                DppRect inSrcImageRect,
                DppSize inDstImageSize,
                out IntPtr outImage);

            /// <summary>
            /// Has the same parameter list as DppMWApplyCopyStamp, so the two are interchangeable
            /// at a call site and only the native entry point differs.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplyLineCopyStamp(
                IntPtr inPreviewHandle, 
                DppPoint inSrcStampPoint,
                DppPoint inDstStampPoint,
                DppRect inSrcImageRect,
                DppSize inDstImageSize,
                out IntPtr outImage);

            /// <summary>
            /// Works at a single destination point and takes a DppDustReductionType in place of a
            /// source point. Its render inputs and image output match the stamp calls.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplyDustReduction(
                IntPtr inPreviewHandle,
                DppDustReductionType inDustReductionType,
                DppPoint inDstStampPoint,
                DppRect inSrcImageRect,
                DppSize inDstImageSize,
                out IntPtr outImage);

            /// <summary>
            /// Takes no point at all, only the render rect and size, and returns the resulting
            /// image handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplyDustDeleteData(
                IntPtr inPreviewHandle,
                DppRect inSrcImageRect,
                DppSize inDstImageSize,
                out IntPtr outImage);

            /// <summary>
            /// Takes only the preview handle and returns no image, unlike the apply, revert, undo
            /// and redo stamp calls.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCommitCopyStamp(
                IntPtr inPreviewHandle);

            /// <summary>
            /// Reports five capability flags in one call. A caller can use outCanRevert,
            /// outCanUndo, outCanRedo and outCanApplyAll to decide whether to call
            /// DppMWRevertCopyStamp, DppMWUndoCopyStamp, DppMWRedoCopyStamp and
            /// DppMWApplyAllCopyStamp.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetCopyStampCapability(
                IntPtr inPreviewHandle,
                out bool outCanDDD,
                out bool outCanRevert,
                out bool outCanUndo,
                out bool outCanRedo,
                out bool outCanApplyAll);

            /// <summary>
            /// Revert, undo, redo and apply-all share one shape: the preview handle, a render rect,
            /// a destination size and a new image handle written out.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRevertCopyStamp(
                IntPtr inPreviewHandle,
                DppRect inSrcImageRect,
                DppSize inDstImageSize,
                out IntPtr outImage);

            /// <summary>
            /// Same shape as DppMWRevertCopyStamp. Check outCanUndo from
            /// DppMWGetCopyStampCapability first.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWUndoCopyStamp(
                IntPtr inPreviewHandle,
                DppRect inSrcImageRect,
                DppSize inDstImageSize,
                out IntPtr outImage);

            /// <summary>
            /// Same shape again. outCanRedo from DppMWGetCopyStampCapability reports whether a redo
            /// is available.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRedoCopyStamp(
                IntPtr inPreviewHandle,
                DppRect inSrcImageRect,
                DppSize inDstImageSize,
                out IntPtr outImage);

            /// <summary>
            /// Same shape again. outCanApplyAll from DppMWGetCopyStampCapability reports whether
            /// apply-all is available.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplyAllCopyStamp(
                IntPtr inPreviewHandle,
                DppRect inSrcImageRect,
                DppSize inDstImageSize,
                out IntPtr outImage);
            #endregion
            #region Dpp_CropRotatedImage
            /// <summary>
            /// Clears the crop info through a preview handle. DppMWCropRotateClearCropInfoEx does
            /// the same through a process handle and thumbnail ID, with an extra int.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateClearCropInfo(
                IntPtr inPreviewHandle);

            /// <summary>
            /// Addresses the image by process handle and 64-bit thumbnail ID, so it needs no
            /// preview handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateClearCropInfoEx(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                int inParam);

            /// <summary>
            /// inArbitraryAngle is given in degrees, matching the value stored by the crop and
            /// rotate tool.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateProcessCropRotateImage(
                IntPtr inPreviewHandle,
                double inArbitraryAngle,
                out IntPtr outImage,
                out DppSize outFullviewSize,
                out DppRect outValidRect,
                out bool outIsUserCrop);

            /// <summary>
            /// Passes the view size to the preview handle as a DppSize. Nothing comes back except
            /// the status.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateNotifyImageViewSize(
                IntPtr inPreviewHandle,
                DppSize inViewSize);

            /// <summary>
            /// Returns the full-view size, valid rect and user-crop flag without rendering. These
            /// are the same three outputs that DppMWCropRotateProcessCropRotateImage returns next
            /// to its image.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateGetCropRotateInfo(
                IntPtr inPreviewHandle,
                out DppSize outFullviewSize,
                out DppRect outValidRect,
                out bool outIsUserCrop);

            /// <summary>
            /// Ex form that adds an angle input and an extra outImageSize output alongside the
            /// full-view size.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCropRotateGetCropRotateInfoEx(
                IntPtr inPreviewHandle,
                double inArbitraryAngle,
                out DppSize outFullviewSize,
                out DppSize outImageSize,
                out DppRect outValidRect,
                out bool outIsUserCrop);
            #endregion
            #region EditColor
            /// <summary>
            /// Appends to a native string array, such as one from DppMWCreateStringArray.
            /// DppMWCopyStringArrayItem reads entries back by index.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddStringArrayItem(
                IntPtr inArray,
                IntPtr inPath);

            /// <summary>
            /// Changes the image behind ioImageRef using the profile at path and the given
            /// rendering intent. No new image handle is returned.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplyDeviceProfile(
                IntPtr ioImageRef,
                DppRenderingIntent inRenderingIntent, 
                IntPtr path);

            /// <summary>
            /// Monitor profile counterpart with the same in-place shape as DppMWApplyDeviceProfile.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplyMonitorProfile(
                IntPtr ioImageRef,
                DppRenderingIntent inRenderingIntent, 
                IntPtr path);

            /// <summary>
            /// Simulation profile counterpart. Candidate profile paths can come from
            /// DppMWGetSimulationProfilePathAndNameArray.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplySimulationProfile(
                IntPtr ioImageRef, 
                DppRenderingIntent inRenderingIntent, 
                IntPtr path);

            /// <summary>
            /// Each warning is applied only when its flag is nonzero. The threshold is read at the
            /// given bit depth.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplyWarningColorToImage(
                IntPtr ioImageRef,
                int inApplyShadowWarning,
                uint inBitsPerSampleShadowThreshold,
                uint inShadowThreshold,
                IntPtr inShadowWarningColor,
                int inApplyHighlightWarning,
                uint inBitsPerSampleHighlightThreshold,
                uint inHighlightThreshold,
                IntPtr inHighlightWarningColor);

            /// <summary>
            /// Validity is an int, not a bool, so compare it with zero rather than with 1.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWIsValidFile(
                IntPtr inFilepath,
                out int outValid);

            /// <summary>
            /// Builds a script from the thumbnail process alone. Unlike DppMWCreateRenameScript, it
            /// takes no thumbnail ID array.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateExpCompositeScript(
                IntPtr inThumbnailProcess,
                out IntPtr outExpCompositeScript);

            /// <summary>
            /// Creates a composite handle from a background file and recipe. The runtime turns the
            /// event handler into a function pointer that stays valid only while the delegate
            /// object is reachable, so hold a reference for the life of the handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateExpCompositeProcess(
                IntPtr inBackgroundFilepath,
                IntPtr inBackgroundRecipe,
                DppObjectEventHandler inObjectEventHandler,
                IntPtr inProcessContext,
                out IntPtr outExpCompositeHandle);

            #endregion
            #region DPRAW
            /// <summary>
            /// Writes a tool script handle created from the thumbnail process.
            /// DppMWSetDPRAWToolResultScript passes a result back by file path.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateDPRAWToolScript(
                IntPtr inThumbnailProcess,
                out IntPtr outDPRAWToolScript);

            /// <summary>
            /// Feeds a result script, given as a file path pointer, back into the thumbnail
            /// process.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetDPRAWToolResultScript(
                IntPtr inThumbnailProcess,
                IntPtr inScriptFilepath);
            #endregion
            #region RBM
            /// <summary>
            /// Same shape as DppMWCreateDPRAWToolScript: a thumbnail process in and a script handle
            /// out.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateRBMToolScript(
                IntPtr inThumbnailProcess,
                out IntPtr outRBMToolScript);

            /// <summary>
            /// Same shape as DppMWSetDPRAWToolResultScript: the thumbnail process and a result
            /// script file path.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetRBMToolResultScript(
                IntPtr inThumbnailProcess,
                IntPtr inScriptFilepath);

            /// <summary>
            /// Opens a tool process for one thumbnail. The handle it writes is the input to
            /// DppMWProcessRBMToolImage, DppMWCreateRBMToolResultScript and the two save calls.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateRBMToolProcess(
                IntPtr inThumbnailProcess,
                ulong inThumbnailID,
                DppObjectEventHandler inObjectEventHandler,
                IntPtr inProcessContext,
                out IntPtr outRBMToolHandle);

            /// <summary>
            /// Renders through the tool handle. Unlike the preview render calls, it takes a
            /// DppPreviewRatio and sizes and rects expressed in that ratio.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWProcessRBMToolImage(
                IntPtr inRBMToolHandle,
                DppPreviewRatio inPreviewRatio,
                DppSize inFullViewSizeInRatio,
                DppRect inSrcRectInRatio,
                DppPreviewProcessAction inAction,
                int inParam,
                IntPtr inTaskContext,
                IntPtr inSnapshot,
                out IntPtr outImage);

            /// <summary>
            /// Writes a result script handle made from the tool handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateRBMToolResultScript(IntPtr inRBMToolHandle, out IntPtr outRBMToolResultScript);

            /// <summary>
            /// Saves to inNewFilePath and reports progress through the delegate. Keep a managed
            /// reference to the delegate until the save has finished, because native code calls it
            /// through a raw pointer.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSaveAsRBMFile(
                IntPtr inRBMToolHandle,
                DppBatchProgressCallback inProgressCallback,
                IntPtr inCallbackContext,
                IntPtr inNewFilePath);

            /// <summary>
            /// Same as DppMWSaveAsRBMFile but with no destination path argument.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSaveSeparatelyAsRBMFile(
                IntPtr inRBMToolHandle,
                DppBatchProgressCallback inProgressCallback,
                IntPtr inCallbackContext);
            #endregion
            #region FocusStacking
            /// <summary>
            /// There is no out flag, so the answer is carried only by the uint returned by the
            /// call.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanFocusStacking(
                IntPtr inThumbnailProcess,
                ulong inBaseThumbnail,
                ulong inTargetThumbnail);

            /// <summary>
            /// Takes an input ID array and fills a caller-created output ID array, and returns
            /// three ints and one bool for the stacking parameters.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetFocusStakingParam(
                IntPtr inThumbnailProcess,
                IntPtr inThumbnailIDs,
                IntPtr outThumbnailIDs,
                out int outComplex,
                out int outBokeh,
                out int outSmooth,
                out bool outIsAutoBright);

            /// <summary>
            /// Writes a focus stacking batch script handle. Files are added with
            /// DppMWAddFileToFocusStackingBatchScript.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateFocusStackingBatchScript(
                IntPtr inThumbnailProcess,
                out IntPtr outFocusStackingBatchScript);

            /// <summary>
            /// Adds one file path with its memory recipe to the batch script handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileToFocusStackingBatchScript(
                IntPtr inFocusStackingBatchScript,
                IntPtr inFilepath,
                IntPtr inMemoryRecipe);

            /// <summary>
            /// The progress delegate must stay referenced until the batch has finished, because
            /// native code calls back through it.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateFocusStackingBatchProcess(
                IntPtr inScriptFilePath,
                DppBatchProgressCallback inProgressCallback,
                IntPtr inProcessContextForProgressCallback,
                out IntPtr outFocusStackingBatchHandle);

            /// <summary>
            /// Runs the batch handle written by DppMWCreateFocusStackingBatchProcess. Progress
            /// arrives through the callback given at creation.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWExecuteFocusStackingBatch(
                IntPtr inFocusStackingBatchHandle);

            /// <summary>
            /// Checks a material folder against one thumbnail and returns two flags, one for file
            /// names and one for image sizes.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetFocusStackingMaterialInfo(
                IntPtr inThumbnailProcess,
                ulong inThumbnailID,
                IntPtr inMaterialFolderPath,
                out bool outIsSameFilename,
                out bool outIsSameImageSize);
            #endregion
            #region FocusStackingTool
            /// <summary>
            /// Writes a tool script handle from the thumbnail process. Files are added with
            /// DppMWAddFileToFocusStackingToolScript.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateFocusStackingToolScript(
                IntPtr inThumbnailProcess, 
                out IntPtr outFocusStackingToolScript);

            /// <summary>
            /// Adds one file path and memory recipe to the tool script handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileToFocusStackingToolScript(
                IntPtr inFocusStackingToolScript, 
                IntPtr inFilepath, 
                IntPtr inMemoryRecipe);

            /// <summary>
            /// Both the event handler and the progress callback must outlive the tool handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateFocusStackingToolProcess(
                IntPtr inThumbnailProcess, 
                ulong inThumbnailID, 
                DppObjectEventHandler inObjectEventHandler, 
                IntPtr inProcessContext, 
                DppBatchProgressCallback inProgressCallback, 
                IntPtr inProcessContextForProgressCallback, 
                out IntPtr outFocusStackingToolHandle);

            /// <summary>
            /// Unlike the RBM render call, inParam is a uint here, not an int, so a negative value
            /// cannot be passed without a cast.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWProcessFocusStackingToolImage(
                IntPtr inFocusStackingToolHandle, 
                DppPreviewRatio inPreviewRatio, 
                DppSize inFullViewSizeInRatio, 
                DppRect inSrcRectInRatio, 
                DppPreviewProcessAction inAction, 
                uint inParam, 
                IntPtr inTaskContext, 
                IntPtr inSnapshot, 
                out IntPtr outImage);
            #endregion
            #region RawMovie
            /// <summary>
            /// Same script-from-thumbnail-process shape as the DPRAW and RBM tools.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateRawMovieToolScript(
                IntPtr inThumbnailProcess,
                out IntPtr outRawMovieToolScript);

            /// <summary>
            /// Passes a result script file path back to the thumbnail process.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetRawMovieToolResultScript(
                IntPtr inThumbnailProcess,
                IntPtr inScriptFilepath);

            /// <summary>
            /// inNeedsWriteRecipe is marshalled as a 4-byte BOOL.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateRawMovieToolResultScript(
                IntPtr inThumbnailProcess,
                bool inNeedsWriteRecipe,
                out IntPtr outRawMovieToolResultScript);

            /// <summary>
            /// Takes a thumbnail, an inMeta pointer, a caller ioDevelopingParam pointer passed
            /// unchanged, a uint inWParam and an int inLParam.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateRawMovieParam(
                IntPtr inThumbnailProcess,
                ulong inThumbnailID,
                IntPtr inMeta,
                IntPtr ioDevelopingParam,
                uint inWParam,
                int inLParam);

            /// <summary>
            /// Mirrors DppMWCreateRawMovieParam parameter for parameter, so a caller can pass the
            /// same values to both.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWReleaseRawMovieParam(
                IntPtr inThumbnailProcess,
                ulong inThumbnailID,
                IntPtr inMeta,
                IntPtr ioDevelopingParam,
                uint inWParam,
                int inLParam);

            /// <summary>
            /// Passes an RGB data pointer for one thumbnail. The runtime neither copies nor pins
            /// memory behind an IntPtr.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetVppRgbData(
                IntPtr inThumbnailProcess,
                ulong inThumbnailID,
                IntPtr inRgbData);
            #endregion
            #region HDRPQComposite
            /// <summary>
            /// Writes a new HDR PQ composite script handle. Files are then added with
            /// DppMWAddFileToHDRPQCompositeScript.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateHDRPQCompositeScript(out IntPtr outHDRPQCompositeScript);

            /// <summary>
            /// Adds one file with its own memory recipe to the HDR PQ script.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileToHDRPQCompositeScript(IntPtr inHDRPQCompositeScript, IntPtr inFilePath, IntPtr inMemoryRecipe);

            /// <summary>
            /// Creates a batch process from a script file path. The progress delegate is called
            /// from native code, so keep it referenced until DppMWExecuteHDRPQCompositeBatch has
            /// finished.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateHDRPQCompositeBatchProcess(
                IntPtr inScriptFilePath,
                DppBatchProgressCallback inProgressCallback,
                IntPtr inProcessContextForProgressCallback,
                out IntPtr outHDRPQCompositeBatchHandle);

            /// <summary>
            /// Runs the handle written by DppMWCreateHDRPQCompositeBatchProcess.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWExecuteHDRPQCompositeBatch(
                IntPtr inHDRPQCompositeBatchHandle);

            #endregion
            #region BatchWrapper
            /// <summary>
            /// Creates a wrapper process of the given DppMWBatchWrapperType with a progress
            /// callback. Destinations are then added with DppMWAddDstPathToBatchWrapper before
            /// DppMWExecuteBatchWrapper runs it.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateBatchWrapperProcess(
                DppMWBatchWrapperType inBatchWrapperType,
                DppBatchProgressCallback inProgressCallback,
                IntPtr inCallbackContext,
                out IntPtr outBatchWrapperProcess);

            /// <summary>
            /// Runs the wrapper after its destinations have been added.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWExecuteBatchWrapper(
                IntPtr inBatchWrapperProcess);

            /// <summary>
            /// Adds one destination: a process handle and a 64-bit thumbnail ID for the source, and
            /// an image type and a path pointer for the output.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddDstPathToBatchWrapper(
                IntPtr inBatchWrapperProcess,
                IntPtr inProcessRef,
                ulong inThumbnailID,
                DppImageType inDstImageType,
                IntPtr inDstPath);

            #endregion
            #region DLTool
            /// <summary>
            /// Writes a tool script handle from the thumbnail process. Files are added with
            /// DppMWAddFileToExtensionDLToolScript.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateExtensionDLToolScript(
                IntPtr inThumbnailProcess,
                out IntPtr outExtensionDLToolScript);

            /// <summary>
            /// The script handle is the only argument.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetDLCheckFilePathToExtensionDLToolScript(
                IntPtr outExtensionDLToolScript);

            /// <summary>
            /// Adds a source path, a destination path and a memory recipe to the tool script.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileToExtensionDLToolScript(
                IntPtr inExtensionDLToolScript,
                IntPtr inSrcFilepath,
                IntPtr inDstFilepath,
                IntPtr inMemoryRecipe);

            /// <summary>
            /// Writes the input file name at index into the caller memory ptr. The signature
            /// carries no buffer length, so ptr has to be large enough for the native write.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetInputFileNameDLTool(
                IntPtr inExtensionDLToolHandle,
                int index, 
                IntPtr ptr);

            /// <summary>
            /// filecount gives the range for the index passed to DppMWGetInputFileNameDLTool. For a
            /// count of 2, the valid indexes are 0 and 1.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetSelectFileCountDLTool(
                IntPtr inExtensionDLToolHandle,
                out int filecount);

            /// <summary>
            /// The list view callback must stay referenced while the tool runs.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWExecuteExtensionDLToolListView(
                IntPtr inExtensionDLToolHandle,
                DppListViewCallback inListViewCallback);

            /// <summary>
            /// Creates a tool process from a script file path with a progress callback. The handle
            /// it writes is executed by DppMWExecuteExtensionDLTool or
            /// DppMWExecuteExtensionDLUPSTool.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateExtensionDLToolProcess(
                IntPtr inScriptFilePath,
                DppBatchProgressCallback inProgressCallback,
                IntPtr inProcessContextForProgressCallback,
                out IntPtr outHDRPQCompositeBatchHandle);

            /// <summary>
            /// Runs the tool handle from DppMWCreateExtensionDLToolProcess.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWExecuteExtensionDLTool(
                IntPtr inExtensionDLToolHandle);

            /// <summary>
            /// Answers per file name through a bool out value. The returned uint is the call
            /// status, separate from that answer.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanDLProcess(
                IntPtr inFileName,
                out bool outCanDLProcess);

            /// <summary>
            /// Fills one DppDLSupportInfo value for the file through the out parameter.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetDLSupportInfo(
                IntPtr inFileName,
                out DppDLSupportInfo outDLSupportInfo);

            /// <summary>
            /// Returns a single 32-bit ID for one file. DppMWGetLensDownloadIDArray does the same
            /// for many thumbnails at once.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetLensDownloadID(
                IntPtr inFileName,
                out uint outlensDownloadID);

            /// <summary>
            /// Takes the same tool handle as DppMWExecuteExtensionDLTool but enters the UPS entry
            /// point.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWExecuteExtensionDLUPSTool(
                IntPtr inExtensionDLToolHandle);

            /// <summary>
            /// Per-file bool check, the same shape as DppMWCanDLProcess.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanDLResize(
                IntPtr inFileName,
                out bool outCanDLResize);

            /// <summary>
            /// Same question as DppMWCanDLResize, asked by process handle and thumbnail ID instead
            /// of by file name.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanDLResizeForImageServer(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                out bool outCanDLResize);
            #endregion
            #region Recipe
            /// <summary>
            /// Reports undo and redo availability together as one DppUndoRedoStatus value for the
            /// thumbnail.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanUndoRedoPropertyData(IntPtr inProcessHandle, ulong inThumbnailID, out DppUndoRedoStatus outUndoRedoStatus);

            /// <summary>
            /// Steps the thumbnail's property data back one step. Check
            /// DppMWCanUndoRedoPropertyData first.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWUndoPropertyData(IntPtr inProcessHandle, ulong inThumbnailID);

            /// <summary>
            /// Steps forward again after an undo.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRedoPropertyData(IntPtr inProcessHandle, ulong inThumbnailID);

            /// <summary>
            /// Fills the caller buffer outHistogram, whose extent is governed by inHistogramWidth,
            /// so size the buffer for the width passed.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCalculateRawHistogram(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                uint inHistogramWidth,
                IntPtr outHistogram);
            #endregion
            #region RefreshProperty
            /// <summary>
            /// inBufferSizeInWChar counts wide characters. Allocate at least twice that value in
            /// bytes for outBuffer.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCopyDPP4DataFolderpath(
                uint inBufferSizeInWChar,
                IntPtr outBuffer);

            /// <summary>
            /// Refreshes the process with a DppRefreshMode. DppMWRefreshResourceData takes no
            /// handle at all.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRefreshEx(
                IntPtr inProcessHandle,
                DppRefreshMode inMode);

            /// <summary>
            /// Takes no arguments and acts on no handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRefreshResourceData();

            /// <summary>
            /// Rebuilds the property for one thumbnail of the given process.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRecreateProperty(
                IntPtr inProcessHandle,
                ulong inThumbnailID);

            /// <summary>
            /// Fires the image-changed callback for every ID in the array, using the given
            /// parameter.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCallImageChangedCallback(
                IntPtr inProcessHandle,
                IntPtr inThumbnailIDArray,
                DppMWCallImageChangedCallbackParam inParam);

            /// <summary>
            /// Takes the same arguments as DppMWCallImageChangedCallback, including its
            /// DppMWCallImageChangedCallbackParam type, but enters the property-changed entry
            /// point.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCallPropertyChangedCallback(
                IntPtr inProcessHandle,
                IntPtr inThumbnailIDArray,
                DppMWCallImageChangedCallbackParam inParam);

            /// <summary>
            /// Lists which property IDs an undo or redo would change, with inUndoRedoType choosing
            /// between the two, so a caller can learn this before calling DppMWUndoPropertyData or
            /// DppMWRedoPropertyData.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetUndoRedoWillChangePropertyIDArray(
                IntPtr inThumbnailProcess,
                ulong inThumbnailID,
                DppMWUndoRedoType inUndoRedoType,
                IntPtr outWillChangePropertyIDArray);
            #endregion
            #region ShootingPars
            /// <summary>
            /// Converts an input point array into an output point array for the given line type.
            /// Both are caller objects, for example from DppMWCreatePointArray.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCalculateToneCurve(
                IntPtr inPointArray,
                DppToneCurveLineType inLineType,
                IntPtr outPointArray);

            /// <summary>
            /// Fills four caller buffers, one each for Y, R, G and B, each governed by the width
            /// and height passed. inIsModifiedHistogram is a uint flag where 0 means false.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCalculateYRGBHistogram(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                uint inHistogramWidth,
                uint inHistogramHeight,
                uint inIsModifiedHistogram,
                IntPtr outHistogramY,
                IntPtr outHistogramR,
                IntPtr outHistogramG,
                IntPtr outHistogramB);
            #endregion
            #region Dpp_ProcessBase
            /// <summary>
            /// Takes any process handle. The returned status is the only result.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCancelProcess(
                IntPtr inHandle);

            /// <summary>
            /// Reports what kind of process a handle is, which helps code that receives handles of
            /// mixed kinds.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetProcessInfo(
                IntPtr inHandle,
                out DppProcessType outProcessType);

            /// <summary>
            /// After this call the event handler passed at creation is no longer called. Only then
            /// can the managed delegate be released safely.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWClearProcessEventHandler(
                IntPtr inHandle);

            /// <summary>
            /// Detaches the progress callback, after which its delegate no longer needs to be kept
            /// alive.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWClearProcessProgressCallback(
                IntPtr inHandle);
            #endregion
            #region WhiteBalance
            /// <summary>
            /// The answer is a uint flag written to outCanClick, separate from the status code the
            /// call returns.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanClickWhiteBalance(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                out uint outCanClick);

            /// <summary>
            /// Takes a click point and an image source and writes the derived recipe into the
            /// caller-created outRecipe, for example one from DppMWCreateRecipe.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetClickWhiteBalanceRecipe(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                DppPoint inClickPoint,
                DppImageSource inImageSource,
                IntPtr outRecipe);

            /// <summary>
            /// Same flag-out shape as DppMWCanClickWhiteBalance.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanClickRGBGamma(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                out uint outCanClick);

            /// <summary>
            /// Like DppMWGetClickWhiteBalanceRecipe, with an extra DppLuminanceType choosing which
            /// luminance the click uses.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetClickRGBGammaRecipe(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                DppPoint inClickPoint,
                DppLuminanceType inType,
                DppImageSource inImageSource,
                IntPtr outRecipe);
            #endregion
            #region ExpComposite
            /// <summary>
            /// Writes a uint flag for the composite handle. The returned value is only the call
            /// status.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanRAWExpComposite(
                IntPtr inExpCompositeHandle,
                out uint outCanRAWExpComposite);

            /// <summary>
            /// Takes the same render parameters as DppMWProcessPreviewImage, applied to a composite
            /// handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWProcessExpCompositeImage(
                IntPtr inExpCompositeHandle,
                DppRect inViewRect,
                DppRect inSrcRect,
                DppSize inDstSize,
                DppPreviewProcessAction inAction,
                int inParam,
                IntPtr inTaskContext,
                IntPtr inSnapshot,
                out IntPtr outImage);

            /// <summary>
            /// Takes only the composite handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCommitExpComposite(
                IntPtr inExpCompositeHandle);
            #endregion

            #region HDRComposite
            /// <summary>
            /// Writes to several destinations in one call. The path array and the image type array
            /// are paired by index.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSaveCompositeImage(
                IntPtr inHDRCompositeHandle,
                IntPtr inDstFilePathArray,
                IntPtr inDstImageTypeArray);

            #endregion
            #region BatchManipulation
            /// <summary>
            /// Creates the native number array used by the 32-bit number item calls. Release it
            /// when done.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateNumberArray(
                out IntPtr outArray);

            /// <summary>
            /// Creates the 64-bit array that thumbnail ID parameters expect.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateNumber64Array(
                out IntPtr outArray);

            /// <summary>
            /// Creates a native path array, filled with DppMWAddPathArrayItem and read with
            /// DppMWCopyPathArrayItem.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreatePathArray(
                out IntPtr outArray);

            /// <summary>
            /// Creates a native string array, filled with DppMWAddStringArrayItem and read with
            /// DppMWCopyStringArrayItem or DppMWGetStringArrayItem.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateStringArray(
                out IntPtr outArray);
            #endregion

            #region CopyStamp
            /// <summary>
            /// Creates an AF frame array. DppMWGetAFFrameArrayItem reads it, and
            /// DppMWSetAFFrameArrayToSnapshot stores it in a snapshot.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateAFFrameArray(
                out IntPtr outArray);

            /// <summary>
            /// Creates a point array for DppMWAddPointArrayItem and DppMWGetPointArrayItem.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreatePointArray(
                out IntPtr outArray);

            /// <summary>
            /// Copies one frame into caller memory at outFrame. The buffer has to hold a whole
            /// frame, because no size is passed.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetAFFrameArrayItem(
                IntPtr inArray,
                int inIndex,
                IntPtr outFrame);

            /// <summary>
            /// Writes the property ID list handle of a recipe to the out slot.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetRecipePropertyIDList(
                IntPtr inRecipe,
                out IntPtr outPropertyIDList);

            /// <summary>
            /// Reverts the whole recipe of one thumbnail. The Item and Items forms narrow this to
            /// one ID or to a list.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRevertRecipeToCaptured(
                IntPtr inProcessRef,
                ulong inThumbnailID);

            /// <summary>
            /// Same as DppMWRevertRecipeToCaptured, with the trailing int shared by the Ex forms.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRevertRecipeToCapturedEx(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                int inParam);

            /// <summary>
            /// Reverts a single uint property ID.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRevertRecipeItemToCaptured(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                uint inPropertyID);

            /// <summary>
            /// Single-item revert with the trailing int.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRevertRecipeItemToCapturedEx(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                uint inPropertyID,
                int inParam);

            /// <summary>
            /// Reverts to the last saved recipe rather than the captured one.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRevertRecipeToLastSaved(
                IntPtr inProcessRef,
                ulong inThumbnailID);

            /// <summary>
            /// Last-saved revert with the trailing int.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRevertRecipeToLastSavedEx(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                int inParam);

            /// <summary>
            /// Writes one bool for the thumbnail. DppMWIsRecipeModifiedEx adds a comparison mode.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWIsRecipeModified(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                out bool outModified);

            /// <summary>
            /// inMode selects which recipe state the current one is compared against.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWIsRecipeModifiedEx(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                DppRecipeCompareMode inMode,
                out bool outModified);

            /// <summary>
            /// Takes only the process and thumbnail ID. A caller can check the recipe state first
            /// with DppMWIsRecipeModified.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCommitRecipe(
                IntPtr inProcessRef,
                ulong inThumbnailID);
            #endregion
            #region PreviewManipulation
            /// <summary>
            /// The third argument is a raw pointer, passed through unchanged.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSaveImageFileAs(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                IntPtr inPtr);
            #endregion

            #region ShootingPars
            /// <summary>
            /// Fills a caller-created string array with Exif strings for one thumbnail.
            /// DppMWGetArrayCount gives the range for the reads.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetSimpleExifStringArrayWithID(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                IntPtr outStringArray);

            /// <summary>
            /// Compares the recipes of two preview processes and fills a caller array with the
            /// property IDs that differ.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCompareRecipes(
                IntPtr inPreviewProcess1,
                IntPtr inPreviewProcess2,
                IntPtr outDifferentPropertyIDArray);
            #endregion
            #region CollectionManipulation
            /// <summary>
            /// Writes the number of files as a uint.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetCollectionFileCount(
                IntPtr inCollectionName,
                out uint outFileCount);

            /// <summary>
            /// Writes one DppMWCollectionType. DppMWCopyCollectionNameForType maps a type back to a
            /// name.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetCollectionType(
                IntPtr inCollectionName,
                out DppMWCollectionType outCollectionType);

            /// <summary>
            /// inStringLength bounds the text written into outCollectionName. The buffer must hold
            /// at least that much.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCopyCollectionNameForType(
                DppMWCollectionType inCollectionType,
                uint inStringLength,
                IntPtr outCollectionName);
            #endregion
            #region BatchManipulation
            /// <summary>
            /// inParamArray holds per-task parameters for the IDs in inThumbnailIDArray.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint
                DppMWCreateBatchTaskProcessEx(
                IntPtr inProcessRef,
                IntPtr inThumbnailIDArray,
                IntPtr inParamArray,
                DppBatchProgressCallback inProgressCallback,
                IntPtr inCallbackContext,
                out IntPtr outBatchTaskProcess);

            /// <summary>
            /// Writes one bool asking whether a progress window is needed before
            /// DppMWExecuteBatchTask runs.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWNeedBatchTaskProgressWindow(
                IntPtr inBatchTaskProcessRef,
                out bool outNeed);

            /// <summary>
            /// Runs the process from DppMWCreateBatchTaskProcessEx.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWExecuteBatchTask(
                IntPtr inBatchTaskProcessRef);

            /// <summary>
            /// Writes the script handle that DppMWAddFileToBatchScript and
            /// DppMWCheckBatchDestinationFilepath take.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateBatchScript(
                out IntPtr outBatchScriptHandle);
            #endregion

            #region Bookmark
            /// <summary>
            /// Undoes DppMWAddFolderToBookmark with the same kind of path pointer.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRemoveFolderFromBookmark(IntPtr path);
            #endregion
            #region CollectionManipulation
            /// <summary>
            /// Takes only a name pointer. The status shows whether the collection was created.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateCollection(IntPtr inCollectionName);

            /// <summary>
            /// Takes the same name pointer form as DppMWCreateCollection.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWDeleteCollection(IntPtr inCollectionName);
            #endregion
            #region PreviewManipulation
            /// <summary>
            /// The event handler delegate must outlive the preview handle, and the garbage
            /// collector must not reclaim it.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreatePreviewProcess(
                IntPtr inThumbnailHandle,
                ulong inID,
                DppObjectEventHandler inObjectEventHandler,
                IntPtr inProcessContext,
                out IntPtr outPreviewHandle);

            /// <summary>
            /// Makes a new preview handle from an existing one. The new handle has its own event
            /// handler and context, so that delegate too must stay referenced for the life of the
            /// new handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCopyPreviewProcess(
                IntPtr inParentPreviewHandle,
                DppObjectEventHandler inObjectEventHandler,
                IntPtr inProcessContext,
                out IntPtr outPreviewHandle);

            /// <summary>
            /// Sets the DppPreviewProcessType on a preview handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetPreviewProcessType(
                IntPtr inPreviewHandle,
                DppPreviewProcessType inPreviewProcessType);

            /// <summary>
            /// A managed bool is marshalled as a 4-byte BOOL unless stated otherwise, which applies
            /// to every bool parameter here.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWEnablePreviewImageCache(
                IntPtr inPreviewHandle,
                bool inEnableCache);

            /// <summary>
            /// Writes both the thumbnail handle and the 64-bit thumbnail ID behind a preview
            /// handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWPreviewProcessCopyThumbnailProcessInfo(
                IntPtr inPreviewHandle,
                out IntPtr outThumbnailHandle,
                out ulong outThumbnailID);

            /// <summary>
            /// Takes only the preview handle. DppMWRequestAdditionalPreviewSetup adds a uint
            /// parameter.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRequestPreviewSetup(
                IntPtr inPreviewHandle);

            /// <summary>
            /// Same as DppMWRequestPreviewSetup with a uint inParam.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRequestAdditionalPreviewSetup(
                IntPtr inPreviewHandle,
                uint inParam);

            /// <summary>
            /// Creates a preview from a mode and a folder path instead of from a thumbnail process.
            /// The event handler follows the same lifetime rule as in DppMWCreatePreviewProcess.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateIndependentPreviewProcess(
                DppPreviewMode inPreviewMode,
                IntPtr inFolderPath,
                DppObjectEventHandler inObjectEventHandler,
                IntPtr inProcessContext,
                out IntPtr outPreviewHandle);
            #endregion

            #region BatchManipulation
            /// <summary>
            /// Same contract as DppMWCopyPathArrayItem, applied to string arrays.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern  uint DppMWCopyStringArrayItem(
                IntPtr inArray,
                int inIndex, 
                int inLength,
                IntPtr outString);

            #endregion

            #region CopyStamp
            /// <summary>
            /// Copies one DppPoint into caller memory at outValue. Use DppMWGetArrayCount for the
            /// index range.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPointArrayItem(
                IntPtr inArray,
                int inIndex,
                IntPtr outValue);

            #endregion
            #region Develop
            /// <summary>
            /// The callback delegate must stay referenced for the whole lifetime of the process
            /// handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateDevelopProcess(
                IntPtr inFileName,
                DppBatchProgressCallback inCallback,
                IntPtr inCallbackContext,
                out IntPtr outDevelopProcessHandle);

            /// <summary>
            /// Renders from the develop handle for a source rect and destination size, and writes a
            /// new image handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWProcessImage(
                IntPtr inDevelopProcessHandle,
                DppImageSource inImageSource,
                DppRect inSrcRect,
                DppSize inDstSize,
                out IntPtr outImage);
            #endregion 

            #region Plugin
            /// <summary>
            /// The mode and name arrays are filled in parallel.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPluginPrintInfoArray(
                IntPtr outPluginPrintModeArray,
                IntPtr outPluginPrintNameArray);
            #endregion

            #region BatchManipulation
            /// <summary>
            /// Create this from a script file first, then run it with DppMWExecuteBatch. Keep the
            /// callback alive while the batch runs.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateBatchProcess(
                IntPtr inScriptFileName,
                DppBatchProgressCallback inBatchProgressCallback,
                IntPtr inProcessContext,
                out IntPtr outBatchProcessHandle);

            /// <summary>
            /// Runs the handle from DppMWCreateBatchProcess and reports through its callback.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWExecuteBatch(
                IntPtr inBatchProcessHandle);
            #endregion
            #region File
            /// <summary>
            /// Opens a file-backed stream with the given disposition and access. The resulting
            /// handle works with DppMWRead, DppMWWrite and DppMWSeek.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateFileStream(
                IntPtr inFileName,
                DppFileCreateDisposition inCreateDisposition,
                DppAccess inDesiredAccess,
                out IntPtr outStream);
            #endregion
            #region HDRComposite
            /// <summary>
            /// Three callbacks are involved, for the batch, preview events and preview progress.
            /// All of them must stay referenced while the handle exists.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateHDRCompositeProcess(
                IntPtr inScriptFileName,
                DppBatchProgressCallback inProgressCallbackForBatch,
                IntPtr inProcessContextForBatch,
                DppObjectEventHandler inObjectEventHandlerForPreview,
                IntPtr inProcessContextForPreviewEvent,
                DppBatchProgressCallback inProgressCallbackForPreview,
                IntPtr inProcessContextForPreviewCallback,
                out IntPtr outHDRCompositeHandle);

            /// <summary>
            /// Runs the composite handle from DppMWCreateHDRCompositeProcess.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWExecuteHDRComposite(
                IntPtr inHDRCompositeHandle);

            /// <summary>
            /// Takes the same render parameters as DppMWProcessPreviewImage, applied to an HDR
            /// composite handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWProcessHDRCompositeImage(
                IntPtr inHDRCompositeHandle,
                DppRect inViewRect,
                DppRect inSrcRect,
                DppSize inDstSize,
                DppPreviewProcessAction inAction,
                int inParam,
                IntPtr inTaskContext,
                IntPtr inSnapshot,
                out IntPtr outImage);
            #endregion
            #region Rename
            /// <summary>
            /// inCombineRawAndJpeg is an int flag where 0 means false. The script covers the IDs in
            /// the array.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateRenameScript(
                IntPtr inThumbnailProcess,
                IntPtr inThumbnailIDArray,
                int inCombineRawAndJpeg,
                out IntPtr outRenameScript);

            /// <summary>
            /// Passes a result script path back to the thumbnail process, the same shape as the
            /// other Set...ResultScript calls.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetRenameResultScript(
                IntPtr inThumbnailProcess,
                IntPtr inScriptFilepath);
            #endregion
            #region Stream
            /// <summary>
            /// The stream wraps a buffer supplied by the caller. inUserBuffer must stay allocated
            /// and unmoved for as long as the stream is in use.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateMemoryStreamFromPointer(
                IntPtr inUserBuffer,
                uint inBufferSize,
                out IntPtr outStream);

            /// <summary>
            /// The native side allocates inBufferSize bytes. Release the stream with DppMWRelease
            /// when it is no longer needed.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateMemoryStream(
                uint inBufferSize,
                out IntPtr outStream);

            /// <summary>
            /// The pointer is valid only while the stream is alive. Read up to the length returned
            /// by DppMWGetLength.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPointer(
                IntPtr inStreamRef,
                out IntPtr outPointer);

            /// <summary>
            /// The length is a uint, so at most 4294967295 bytes can be reported.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetLength(
                IntPtr inStreamRef,
                out uint outLength);
            #endregion
            #region BasicTypes
            /// <summary>
            /// Adds one reference to a native object. Each retain must be matched by one
            /// DppMWRelease, or the object is never freed.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRetain(
                IntPtr inRef);

            /// <summary>
            /// Drops one reference to an object returned through an out IntPtr or retained earlier.
            /// After the last release the handle must not be used again.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRelease(
                IntPtr inRef);

            /// <summary>
            /// outStream receives the serialized bytes. It must be a stream created beforehand.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSerialize(IntPtr inRef, IntPtr outStream);

            /// <summary>
            /// The inverse of DppMWSerialize. outRef must be an existing object that the data is
            /// loaded into.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWDeserialize(IntPtr inStream, IntPtr outRef);
            #endregion
            #region Thumbnail
            /// <summary>
            /// Takes an ID array, so processing can stop for several thumbnails in one call.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWStopProcessing(
                IntPtr inThumbnailHandle,
                IntPtr inThumbnailIDArray);
            #endregion
            #region Dpp_ProcessBase
            /// <summary>
            /// Writes a snapshot handle for one ID. The handle can be passed as inSnapshot to the
            /// render calls or compared with DppMWProcessSnapshotCompare.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateProcessSnapshot(
                IntPtr inProcessHandle,
                ulong inID,
                out IntPtr outSnapshot);

            /// <summary>
            /// outSame is passed by ref and must be initialised before the call.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWProcessSnapshotCompare(
                IntPtr inSnapshot1,
                IntPtr inSnapshot2,
                DppProcessSnapshotCompareType inSnapshotCompareType,
                ref bool outSame);

            /// <summary>
            /// Stores an AF frame array, for example one from DppMWCreateAFFrameArray, in the
            /// snapshot.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetAFFrameArrayToSnapshot(
                IntPtr inSnapshot,
                IntPtr inAFFrameArray);

            /// <summary>
            /// Writes the AF frame array handle of a snapshot to the out slot.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetAFFrameArrayFromSnapshot(
                IntPtr inSnapshot,
                out IntPtr outAFFrameArray);

            /// <summary>
            /// Creates an empty recipe object to pass as outRecipe to the getter calls below.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateRecipe(
                out IntPtr outRecipe);

            /// <summary>
            /// Fills a caller recipe with the full recipe. The recipe has to exist beforehand,
            /// because it is passed as a plain IntPtr.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetFullRecipeWithID(
                IntPtr inProcessRef,
                ulong inID,
                IntPtr outRecipe);

            /// <summary>
            /// Full recipe with an int inParam before the output.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetFullRecipeWithIDEx(
                IntPtr inProcessRef,
                ulong inID,
                int inParam,
                IntPtr outRecipe);

            /// <summary>
            /// Fills a caller recipe with the memory recipe.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetMemoryRecipeWithID(
                IntPtr inProcessRef,
                ulong inID,
                IntPtr outRecipe);

            /// <summary>
            /// Fills a caller recipe with the file recipe.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetFileRecipeWithID(
                IntPtr inProcessRef,
                ulong inID,
                IntPtr outRecipe);

            /// <summary>
            /// Fills a caller recipe with only the property groups listed in
            /// inPropertyGroupIDArray.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetGroupRecipe(
                IntPtr inBaseRef,
                ulong inThumbnailID,
                IntPtr inPropertyGroupIDArray,
                IntPtr outRecipe);

            /// <summary>
            /// inParam is forwarded unchanged, as in the other Ex variants.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetRecipeWithIDEx(
                IntPtr inProcessRef,
                ulong inID,
                int inParam,
                IntPtr inRecipe);

            /// <summary>
            /// Applies a recipe between same-image files in the direction chosen by the
            /// DppMWApplySameImageRecipeDirection value.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWApplySameImageRecipe(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                DppMWApplySameImageRecipeDirection inDirection);
            #endregion
                #region ThumbnailManipulation
            /// <summary>
            /// The event handler must stay referenced until the thumbnail process is released.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateThumbnailProcess(
                IntPtr inFolderPath,
                DppPathAttribute inAttribute,
                DppObjectEventHandler inObjectEventHandler,
                IntPtr inProcessContext,
                out IntPtr outHandle);

            /// <summary>
            /// cchBuffer is a count of characters, not bytes. outBuffer must be sized to match.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetThumbnailProcessName(
                IntPtr inThumbnailHandle,
                IntPtr outBuffer,
                uint cchBuffer,
                out ulong outAttribute);

            /// <summary>
            /// Enumeration can be paused with DppMWStopEnumThumbnail and continued with
            /// DppMWResumeEnumThumbnail on the same handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWEnumThumbnail(IntPtr inHandle);

            /// <summary>
            /// Takes the handle passed to DppMWEnumThumbnail.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWStopEnumThumbnail(IntPtr inHandle);

            /// <summary>
            /// Takes the same handle after DppMWStopEnumThumbnail.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWResumeEnumThumbnail(IntPtr inHandle);

            /// <summary>
            /// Renders one thumbnail at the given view size and writes a new image handle. The task
            /// context and snapshot are passed through as in the preview calls.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWProcessThumbnailImage(
                IntPtr inHandle,
                ulong inID,
                DppSize inViewSize,
                IntPtr inTaskContext,
                IntPtr inSnapshot,
                out IntPtr outImage);

            /// <summary>
            /// ref, so outCount must be initialised before the call, even though it is only written
            /// to.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetThumbnailCount(
                IntPtr inHandle,
                ref uint outCount);

            /// <summary>
            /// Fills a caller-created 64-bit array with thumbnail IDs. DppMWGetThumbnailCount gives
            /// the expected size.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetThumbnailIDList(
                IntPtr inHandle,
                IntPtr outArray);

            /// <summary>
            /// Sets the display order from a caller ID array. DppMWSetThumbnailRegionWithIndex and
            /// DppMWThumbnailProcessSetFocusIndex take positions in that order.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetDisplayOrderThumbnailIDList(
                IntPtr inHandle,
                IntPtr inArray);

            /// <summary>
            /// Start and end are indexes into the display order set by
            /// DppMWSetDisplayOrderThumbnailIDList.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetThumbnailRegionWithIndex(
                IntPtr inHandle,
                uint inStartIdx,
                uint inEndIdx);

            /// <summary>
            /// inIdx is a uint position in the display order, not a 64-bit thumbnail ID.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWThumbnailProcessSetFocusIndex(
                IntPtr inHandle,
                uint inIdx);

            /// <summary>
            /// Takes a 64-bit thumbnail ID rather than a position.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWThumbnailProcessSetPinnedImageID(
                IntPtr inThumbnailHandle,
                ulong inThumbnailID);

            /// <summary>
            /// Same ID form as DppMWThumbnailProcessSetPinnedImageID.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWThumbnailProcessSetCandidateImageID(
                IntPtr inThumbnailHandle,
                ulong inThumbnailID);

            /// <summary>
            /// Pair each enter with DppMWLeaveGetPropertySyncMode for the same handle and ID.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWEnterGetPropertySyncMode(
                IntPtr inProcessHandle,
                ulong inThumbnailID);

            /// <summary>
            /// Ends the mode started by DppMWEnterGetPropertySyncMode for the same handle and ID.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWLeaveGetPropertySyncMode(
                IntPtr inProcessHandle,
                ulong inThumbnailID);

            /// <summary>
            /// Sets up the tool palette tab settings for one thumbnail and tab.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetupToolPaletteTabSettings(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                DppToolPaletteTabID inTabID);

            /// <summary>
            /// Takes only a tab ID and reports through one bool.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanPasteToolPaletteTabSettings(
                DppToolPaletteTabID inTabID,
                out bool outCanPaste);

            /// <summary>
            /// Fills a caller recipe with the tab settings.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetToolPaletteTabSettings(
                DppToolPaletteTabID inTabID,
                IntPtr outRecipe);

            /// <summary>
            /// Writes an int flag where 0 means false.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCanReturnProperty(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                out int outCanRetureProperty);

            /// <summary>
            /// Asks for the property of one thumbnail. Nothing comes back except the status.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRequestProperty(
                IntPtr inThumbnailHandle,
                ulong inThumbnailID);

            /// <summary>
            /// Turns preload on or off for the thumbnail handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWEnablePreviewPreload(
                IntPtr inThumbnailHandle,
                bool inEnablePreviewPreload);

            /// <summary>
            /// Converts one gamma block, passed as a pointer, into a caller-supplied display gamma
            /// block.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWConvertRawGammaInfoToDisplay(
                 IntPtr inProcessHandle,
                 ulong inThumbnailID,
                 IntPtr inDevelopGamma,
                 IntPtr outDisplayGamma);

            /// <summary>
            /// Reverse direction: takes the parameter that changed, its new value and a link flag,
            /// uses ioDisplayGamma, and writes to outDevelopGamma.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWConvertRawGammaInfoToDevelop(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                DppRawGammaParam inChangedParam,
                double inModifiedValue,
                bool inIsLinkMid,
                IntPtr ioDisplayGamma,
                IntPtr outDevelopGamma);

            /// <summary>
            /// The input array holds 64-bit thumbnail IDs and the output array holds 32-bit lens
            /// IDs. Create each with the matching array constructor.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetLensDownloadIDArray(
                IntPtr inThumbnailProcess,
                IntPtr inThumbnailIDArray64,
                IntPtr outLensDownloadIDArray32);

            /// <summary>
            /// The string and picture style arrays come back in matching order.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetAdditionalPictureStyleArray(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                IntPtr outStringArray,
                IntPtr outPictureStyleArray);

            /// <summary>
            /// Takes a picture style file path pointer for one thumbnail.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetPictureStyleFile(
                IntPtr inProcessRef,
                ulong inThumbnailID,
                IntPtr inPictureStyleFilepath);

            /// <summary>
            /// Same as DppMWSetPictureStyleFile with an int inParam before the path.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetPictureStyleFileEx(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                int inParam,
                IntPtr inPictureStyleFilepath);

            /// <summary>
            /// The string and white balance arrays come back in matching order.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetAdditionalWhiteBalanceArray(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                IntPtr outStringArray,
                IntPtr outWhiteBalanceArray);

            /// <summary>
            /// Fills a caller-created array with the bookmark folders.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetBookmarkFolderList(
                IntPtr outFolders);

            /// <summary>
            /// Fills a caller-created array with the collection names.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetCollectionList(
                IntPtr outCollectionNames);

            #endregion
            #region ImageManipulation
            /// <summary>
            /// Reads the RGB value at one full-view point into caller memory at pDppRGB.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetFullviewRGB(
                 IntPtr inProcessHandle,
                 ulong inThumbnailID,
                 DppPoint inFullviewImagePoint,
                 IntPtr pDppRGB);

            /// <summary>
            /// Writes one DppImageInfo for an image handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetImageInfo(
                IntPtr inImageRef,
                out DppImageInfo outImageInfo);

            /// <summary>
            /// inBytesPerLine is the row stride written into outStream, for example 1000 pixels at
            /// 3 bytes each gives 3000.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWWriteImageToStream(
                IntPtr inImageRef,
                DppTargetImageType inImageType,
                uint inBytesPerLine,
                IntPtr outStream);

            /// <summary>
            /// Creates a new image, which is released separately from inImage.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWResizeImage(
                IntPtr inImage,
                DppSize inTargetSize,
                DppScalingMethod inMethod,
                out IntPtr outImage);

            /// <summary>
            /// inBytesPerLine must cover the row width of inImageSize for the chosen inImageType,
            /// and the stream must hold every row.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateImage(
                DppTargetImageType inImageType,
                IntPtr inImageStream,
                DppSize inImageSize,
                uint inBytesPerLine,
                out IntPtr outImage);
            #endregion
            #region FromIdNumber
            /// <summary>
            /// Call this first to learn the size and type of a property. Then allocate that many
            /// bytes and pass them to DppMWGetPropertyDataWithID.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPropertySizeWithID(
                IntPtr inRef,
                ulong inID,
                uint inPropertyID,
                int inParam,
                out DppDataType outDataType,
                out int outSize);

            /// <summary>
            /// inPropertySize must be at least the size reported by DppMWGetPropertySizeWithID for
            /// the same ID and param.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPropertyDataWithID(
                IntPtr inRef,
                ulong inID,
                uint inPropertyID,
                int inParam,
                int inPropertySize,
                IntPtr outPropertyData);

            /// <summary>
            /// Fills a caller recipe with only the property IDs in the array, compared with
            /// DppMWGetGroupRecipe, which selects by group.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPartialRecipe(
                IntPtr inProcessHandle,
                ulong inThumbnailID,
                IntPtr inPropertyIDArray,
                IntPtr outRecipe);
            #endregion


            #region ColorSpace
            /// <summary>
            /// Fills two caller arrays from one folder, paths and display strings, matched by
            /// index.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPrintProfilePathAndNameArray(
                IntPtr inProfileFolderPath,
                IntPtr outProfilePathArray,
                IntPtr outProfileStringArray);

            /// <summary>
            /// outPath is filled in by native code. inStringLength must not exceed the capacity of
            /// that StringBuilder, and the result is read back from the same instance.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint
                DppMWCopyColorSpaceProfilePath(
                DppColorSpace inColorSpace,
                uint inStringLength,
                StringBuilder outPath);

            /// <summary>
            /// Writes the color space of an image handle.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetImageColorSpace(
                IntPtr inImage,
                out DppColorSpace outColorSpace);

            /// <summary>
            /// Converts the image behind ioImage in place. No new handle is returned.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWConvertImageColorSpace(
                IntPtr ioImage,
                DppColorSpace inColorSpace);

            /// <summary>
            /// In-place conversion to the given DppHDRProcessMode.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWConvertImageHDRProcessMode(
                IntPtr ioImage,
                DppHDRProcessMode inProcessMode);

            /// <summary>
            /// Returns a new image with its own reference, to be released by the caller.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCopyImage(IntPtr inImage, uint inBitCount, out IntPtr outImage);

            /// <summary>
            /// Same paired-array output as the print profile list.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetSimulationProfilePathAndNameArray(
                IntPtr inProfileFolderPath,
                IntPtr outProfilePathArray,
                IntPtr outProfileStringArray);
            #endregion
            #region SystemProperty
            /// <summary>
            /// AsAny overload of the system property setter. inPropertySize must equal the
            /// marshalled byte size of inPropertyData.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetSystemPropertyData(
                DppSystemPropertyID inPropertyID,
                int inParam,
                int inPropertySize,
                [In, MarshalAs(UnmanagedType.AsAny)]
                object inPropertyData);

            /// <summary>
            /// Pointer overload of the same entry point, for data the caller has already placed in
            /// unmanaged memory.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetSystemPropertyData(
                DppSystemPropertyID inPropertyID,
                int inParam,
                int inPropertySize,
                IntPtr inPropertyData);

            /// <summary>
            /// inPropertySize gives the capacity of outPropertyData. The buffer must be allocated
            /// by the caller before the call.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetSystemPropertyData(
                DppSystemPropertyID inPropertyID,
                int inParam,
                uint inPropertySize,
                IntPtr outPropertyData);

            #endregion
            #region SystemRecipe
            /// <summary>
            /// Stores a recipe on the object given as inRef.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetSystemRecipe(IntPtr inRef, IntPtr inRecipe);

            /// <summary>
            /// Fills a caller recipe from the object given as inRef.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetSystemRecipe(IntPtr inRef, IntPtr outRecipe);
            #endregion
            #region FromIdNumber

            /// <summary>
            /// Accepts any blittable managed value or array through AsAny, so callers can pass a
            /// struct, number or array without pinning it themselves. inPropertySize must match the
            /// byte size of that object, because the native side reads exactly that many bytes.
            /// </summary>
            [DllImport("DppMWare.dll", EntryPoint = "DppMWSetPropertyDataWithID")]
            internal static extern uint SetPropertyDataWithID(
                IntPtr inRef,
                ulong inID,
                uint inPropertyID,
                int inParam,
                int inPropertySize,
                [In, MarshalAs(UnmanagedType.AsAny)]
                object inPropertyData);
            /// <summary>
            /// Same native entry point as SetPropertyDataWithID, but it takes a raw pointer. Use it
            /// when the data already lives in unmanaged memory. The caller owns that buffer and
            /// must keep it valid for the whole call.
            /// </summary>
            [DllImport("DppMWare.dll", EntryPoint = "DppMWSetPropertyDataWithID")]

            internal static extern uint DppMWSetPropertyDataWithID(
                IntPtr inRef,
                ulong inID,
                uint inPropertyID,
                int inParam,
                int inPropertySize,
                IntPtr inPropertyData);

            /// <summary>
            /// Writes one DppState for a property of one thumbnail.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPropertyStateWithID(
                IntPtr inRef,
                ulong inThumbnailID,
                uint inPropertyID,
                out DppState outPropertyState);

            /// <summary>
            /// Sets one DppState. DppMWSetPropertyStateWithIDEx adds an int.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetPropertyStateWithID(
                IntPtr inRef,
                ulong inThumbnailID,
                uint inPropertyID,
                DppState inPropertyState);

            /// <summary>
            /// Same as DppMWSetPropertyStateWithID with an int inParam.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetPropertyStateWithIDEx(
                IntPtr inRef,
                ulong inThumbnailID,
                uint inPropertyID,
                int inParam,
                DppState inPropertyState);

            /// <summary>
            /// Writes one bool telling whether the property holds its default value.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWIsPropertyDefaultValueWithID(
                IntPtr inRef,
                ulong inThumbnailID,
                uint inPropertyID,
                out bool outIsDefault);
            #endregion
            #region Main
            /// <summary>
            /// Must succeed before any other DppMW call is made.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWInitialize();

            /// <summary>
            /// Pairs with DppMWInitialize. Release handles before calling it, because no DppMW call
            /// is made after termination.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWTerminate();

            #endregion

            #region CollectionManipulation
            /// <summary>
            /// Removes one file by thumbnail handle and 64-bit ID.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRemoveFileFromCollection(IntPtr inThumbnailHandle, ulong inThumbnailID);

            /// <summary>
            /// Removes several files given as an ID array.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRemoveFilesFromCollection(IntPtr inThumbnailHandle, IntPtr inArray);
            #endregion

            #region ExpComposite
            /// <summary>
            /// Sets the front image of the composite as a file path and recipe, next to the
            /// background given at creation.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetExpCompositeFrontImage(
                IntPtr inExpCompositeHandle,
                IntPtr inFrontFilepath,
                IntPtr inFrontRecipe);
            #endregion
            #region ThumbnailManipulation
            /// <summary>
            /// Writes one DppIconInfo for a thumbnail.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetIconInfoWithID(
                IntPtr inThumbnailProcess,
                ulong inThumbnailID,
                out DppIconInfo outIconInfo);
            #endregion
            #region MapUtility
            /// <summary>
            /// Writes a map utility script handle. Files are added with
            /// DppMWAddFileToMapUtilityScript.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWCreateMapUtilityScript(
                out IntPtr outHandle);

            /// <summary>
            /// Adds one file path to the map utility script. No recipe is passed.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWAddFileToMapUtilityScript(
                IntPtr inHandle, 
                IntPtr inFilepath);
            #endregion
            #region BatchManipulation
            /// <summary>
            /// Writes one bool for the thumbnail process.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWThumbnailProcessHasTooManyThumbnails(
                IntPtr inThumbnailProcess,
                out bool outTooManyThumbnails);

            /// <summary>
            /// Writes one bool for a single thumbnail.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWIsValidForBatchSave(
                IntPtr inThumbnailProcess,
                ulong inThumbnailID,
                out bool outValid);

            /// <summary>
            /// Pair each start with DppMWEndFileOperation using the same handle and operation
            /// value, including when the operation is canceled.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWStartFileOperation(
                IntPtr inHandle,
                DppFileOperation inFileOperation,
                int filterMask,
                int sortKey);

            /// <summary>
            /// Ends the operation started by DppMWStartFileOperation and passes whether it was
            /// canceled.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWEndFileOperation(
                IntPtr inHandle,
                DppFileOperation inFileOperation,
                bool inIsCanceled);
            
            #endregion

            #region GPUAcceleration
            /// <summary>
            /// Pair each suspend with DppMWResumeGPUAcceleration.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSuspendGPUAcceleration();

            /// <summary>
            /// Ends a DppMWSuspendGPUAcceleration call. Neither call takes arguments.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWResumeGPUAcceleration();

            /// <summary>
            /// Takes the RAW file path and the data file path, and writes to the file path given in
            /// outFilePath.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWOutputCIPFromDLData(
                IntPtr inOriginalRAWFilePath, 
                IntPtr inDLDataFilePath, 
                IntPtr outFilePath);

            /// <summary>
            /// Takes one file path.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSetupCIPFile(
                IntPtr inFilePath);

            /// <summary>
            /// The count is returned in a pointer-sized slot, so it is 4 bytes in a 32-bit process
            /// and 8 bytes in a 64-bit one.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPartAdjustmentGroupCount(
                IntPtr inPreviewHandle,
                out IntPtr outLayerCount);

            /// <summary>
            /// Selects a group by a uint value. The range comes from
            /// DppMWGetPartAdjustmentGroupCount, whose IntPtr count converts with ToInt64, for
            /// example 3 becomes 3L.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSelectPartAdjustmentGroup(
                IntPtr inPreviewHandle,
                uint outLayerCount);

            /// <summary>
            /// Returns a new image holding only inPartialRect. That rect should lie inside the
            /// source image.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWPartialImage(
                IntPtr inImage,
                DppRect inPartialRect,
                out IntPtr outImage);

            /// <summary>
            /// Writes inSrcRect of the source into inDstImage at inDstPoint, modifying the
            /// destination in place.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWMergeImage(
                IntPtr inSrcImage,
                DppRect inSrcRect,
                IntPtr inDstImage,
                DppPoint inDstPoint);
            #endregion

            #region Stream
            /// <summary>
            /// Pair each open with DppMWClose on the same stream.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWOpen(IntPtr inStreamRef);

            /// <summary>
            /// Closes a stream opened with DppMWOpen.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWClose(IntPtr inStreamRef);

            /// <summary>
            /// outBuffer must have room for inReadSize bytes. outReadSize can be smaller near the
            /// end of the stream, and can be 0 there.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWRead(IntPtr inStreamRef, uint inReadSize, IntPtr outBuffer, out uint outReadSize);

            /// <summary>
            /// outWrittenSize can be less than inWriteSize, so check it.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWWrite(IntPtr inStreamRef, uint inWriteSize, IntPtr inBuffer, out uint outWrittenSize);

            /// <summary>
            /// The offset is a signed 32-bit value, so a single seek moves at most about 2 GB from
            /// the origin.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWSeek(IntPtr inStreamRef, int inSeekOffset, DppSeekOrigin inSeekOrigin);

            /// <summary>
            /// Reports the current offset as a uint. Together with DppMWGetLength it gives the
            /// bytes left, for example a length of 1000 at position 400 leaves 600.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern uint DppMWGetPosition(IntPtr inStreamRef, out uint outPosition);
            #endregion

            #region Debug
            /// <summary>
            /// message is an unmanaged string pointer. The caller allocates it and frees it after
            /// the call returns.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern void DppDebugOutput(IntPtr message);

            /// <summary>
            /// level and message are passed through unchanged. The caller owns and frees the
            /// message buffer.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern void DppDebugLog(uint level, IntPtr message);

            /// <summary>
            /// Only this import declares Cdecl; every other one uses the platform default, StdCall
            /// on x86. Changing either side unbalances the stack on 32-bit builds. len is the
            /// capacity of str, and the StringBuilder must be created with at least that capacity.
            /// </summary>
            [DllImport("DppMWare.dll", CallingConvention = CallingConvention.Cdecl)]
            public static extern int DppGetDebugLogFormat(IntPtr message, StringBuilder str, int len);

            /// <summary>
            /// The callback delegate must stay referenced in managed code for as long as native
            /// code may call it. Otherwise the garbage collector can reclaim it and leave a
            /// dangling function pointer.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern void DppDebugEntryCommand(string name, string description, DebugCommandDelegateWrap callback);
                
            /// <summary>
            /// buf must point to at least len bytes that the native code can write into.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern int DppDebugLoad(IntPtr name, uint key, byte rev, IntPtr buf, int len);

            /// <summary>
            /// buf must point to len readable bytes for the whole duration of the call.
            /// </summary>
            [DllImport("DppMWare.dll")]
            public static extern void DppDebugSave(IntPtr name, uint key, byte rev, IntPtr buf, int len);
            #endregion



        }
    }
}
