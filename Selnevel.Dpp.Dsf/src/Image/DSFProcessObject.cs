/*
 * Exposes one image or movie held by the processing engine as .NET members, keyed by ProcessHandle
 * and thumbnailID. The property getters and string getters read engine properties and turn each
 * error code into a fallback value, while the recipe methods create or receive an engine recipe
 * handle, fill it, and pass ownership to a DSFRecipe only on success. Geometry helpers rescale
 * rectangles and click points between thumbnail, panoramic and fullview sizes, using engine sizes
 * or the AF-frame and crop state that sit behind their own locks. GetExifInfoEx and GetExifString
 * build labelled display entries from the string getters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using DAPStrings.Properties;
using Selnevel.Dpp.Common.Model.Constants;
using Selnevel.Dpp.Common.Utility;
using static Selnevel.Dpp.Dsf.DPPMWare;
using Selnevel.Dpp.Dsf.Utility;

namespace Selnevel.Dpp.Dsf.Image
{
    /// <summary>
    /// Wraps one image or movie held by the processing engine, addressed by the process handle and
    /// thumbnailID. Almost every getter maps an engine error to false, zero, an empty string or
    /// null, so callers cannot tell "unset" from "failed" except where a nullable type is returned.
    /// </summary>
    public class DSFProcessObject : DSFHandleObject
    {
        /// <summary>
        /// Picture style number reported by GetPictureStyleAtCaptureInfo when the image was not
        /// shot in the creative zone or the lookup fails early.
        /// </summary>
        private const uint DefaultAtCapturePictureStyleNo = 0xF0;
        /// <summary>
        /// Picture style number written after a picture style file is applied, marking the style as
        /// user supplied.
        /// </summary>
        private const int UserSettingPictureStyleNo = 0xFF;
        /// <summary>
        /// Buffer length passed to the engine when reading the thumbnail path; longer paths depend
        /// on how the engine truncates them.
        /// </summary>
        private const int ThumbnailPathBufferLength = 1024;

        /// <summary>
        /// Set at the end of the first Dispose(bool) call. A later call returns at once from the
        /// try block, skipping the callback clearing, but finally still passes it on to
        /// base.Dispose.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// DefaultValueAttribute is metadata for designers and serializers only, so this
        /// auto-property starts as false like any bool until internal code sets it. The
        /// supported-movie check below needs it to be false.
        /// </summary>
        [DefaultValue(true)]
        public bool IsInvalidImage { get; internal set; }

        public Size RequestSize { get; internal set; }
        public Size InvalidImageSize { get; internal set; }


        /// <summary>
        /// The base class always reports Invalid. IsImageFile, IsMovieFile, IsRawImage, IsJpegImage
        /// and IsHeifFile all build on this value, so every one of them is false on a plain
        /// instance unless a derived type overrides FileType.
        /// </summary>
        public virtual DSFFileType FileType => DSFFileType.Invalid;

        /// <summary>
        /// A plain flag that any caller can set. Nothing in this class reads it and setting it
        /// makes no engine call, so whatever it means is up to the code that reads it.
        /// </summary>
        [DefaultValue(false)]
        public bool IsModificationStopped { get; set; }

        /// <summary>
        /// Reports whether the engine's recipe differs from the one it loaded. Any engine error
        /// reads as "not modified", so a failed query never triggers a save prompt.
        /// </summary>
        public bool IsRecipeModified
        {
            get
            {
                // Begins as false so that a failed call and a successful "not modified" both end
                // in the same value on the single return path.
                bool outIsModified = false;
                if (DPPMWare.DppMWIsRecipeModified(ProcessHandle, thumbnailID, out outIsModified) != DPPError.DPP_ERROR_NONE)
                {
                    // Reset after a failure so the result never depends on what the out parameter
                    // holds once the engine call returns an error.
                    outIsModified = false;
                }
                return outIsModified;
            }
        }

        /// <summary>
        /// Variant that reads the extended modify flag property. GetRecipeExistString uses it for
        /// the shooting-information text.
        /// </summary>
        public bool IsRecipeModifiedEx
        {
            get
            {
                bool outIsModified = false;
                // Reads DPP_MWPROP_RECIPE_MODIFY_EX rather than calling the recipe-modified engine
                // function that IsRecipeModified uses, so the two properties can disagree for the
                // same image.
                if (GetPropertyDataWithID<bool>((uint)DppMWPropID.DPP_MWPROP_RECIPE_MODIFY_EX, out outIsModified) != DPPError.DPP_ERROR_NONE)
                {
                    outIsModified = false;
                }
                return outIsModified;
            }
        }

        /// <summary>
        /// Reads the shooting-mode property as a bool. Only GetPictureStyleAtCaptureInfo uses it,
        /// to decide whether an at-capture style name is looked up at all.
        /// </summary>
        private bool IsCreativeZoneMode
        {
            get
            {
                var outIsCreativeZoneMode = false;

                // A failed read counts as "not creative zone". GetPictureStyleAtCaptureInfo then
                // returns its default tuple with success rather than passing an error back.
                if (GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_SHOOTING_MODE, out outIsCreativeZoneMode) != DPPError.DPP_ERROR_NONE)
                {
                    outIsCreativeZoneMode = false;
                }

                return outIsCreativeZoneMode;
            }
        }

        /// <summary>
        /// An engine error of DPP_ERROR_PROPID (property unknown) counts as supported, while every
        /// other error counts as unsupported. IsSupportedFileEx differs only in treating every
        /// error as unsupported.
        /// </summary>
        public bool IsSupportedFile
        {
            get
            {
                // Worked cases: a successful read of false returns false, DPP_ERROR_PROPID returns
                // true, and any other error code returns false.
                bool outIsSupportedFile = false;
                uint err = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IS_SUPPORTED_FILE, out outIsSupportedFile);
                if (err != DPPError.DPP_ERROR_NONE)
                {
                    // DPP_ERROR_PROPID is the one error that yields true; keep both branches if
                    // the error set changes.
                    if (err != DPPError.DPP_ERROR_PROPID)
                    {
                        outIsSupportedFile = false;
                    }
                    else
                    {
                        outIsSupportedFile = true;
                    }
                }
                return outIsSupportedFile;
            }
        }

        /// <summary>
        /// Same PROPID-means-true rule as IsSupportedFile. A file whose property set is not loaded
        /// yet therefore passes this check.
        /// </summary>
        public bool IsOriginalSelnevelMovieFile
        {
            get
            {
                // Same lenient rule as IsSupportedFile. When the read fails with DPP_ERROR_PROPID,
                // this flag is true even though nothing about the movie has been read.
                bool outIsOriginalSelnevelMovieFile = false;
                uint err = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IS_ORIGINAL_MOVIE, out outIsOriginalSelnevelMovieFile);
                if (err != DPPError.DPP_ERROR_NONE)
                {
                    if (err != DPPError.DPP_ERROR_PROPID)
                    {
                        outIsOriginalSelnevelMovieFile = false;
                    }
                    else
                    {
                        outIsOriginalSelnevelMovieFile = true;
                    }
                }
                return outIsOriginalSelnevelMovieFile;
            }
        }

        /// <summary>
        /// Strict form of IsSupportedFile: every error, PROPID included, reads as unsupported.
        /// IsSupportedSelnevelMovieFile depends on this strictness.
        /// </summary>
        public bool IsSupportedFileEx
        {
            get
            {
                bool outIsSupportedFile = false;
                if (GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IS_SUPPORTED_FILE, out outIsSupportedFile) != DPPError.DPP_ERROR_NONE)
                {
                    outIsSupportedFile = false;
                }
                return outIsSupportedFile;
            }
        }

        /// <summary>
        /// Uses the supported-file query only to see whether it fails with DPP_ERROR_PROPID. That
        /// error means the property set is not loaded; the supported value itself is ignored.
        /// </summary>
        public bool IsNotLoaded
        {
            get
            {
                // The supported value itself is discarded. It exists only as the out target that
                // the property query requires.
                bool outIsSupportedFile = false;
                bool outIsNotLoaded = false;
                uint err = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IS_SUPPORTED_FILE, out outIsSupportedFile);
                // Success and every other error both leave this false, so only a PROPID failure
                // reports "not loaded".
                if (err != DPPError.DPP_ERROR_NONE)
                {
                    if (err != DPPError.DPP_ERROR_PROPID)
                    {
                        outIsNotLoaded = false;
                    }
                    else
                    {
                        outIsNotLoaded = true;
                    }
                }
                return outIsNotLoaded;
            }
        }

        /// <summary>
        /// Any engine error reads as false, which matches a file the engine reports as not being of
        /// this kind, so a caller cannot tell the two apart.
        /// </summary>
        public bool IsDPRAWFile
        {
            get
            {
                // Starts false and stays false unless the engine read succeeds and reports true.
                bool outIsDPRAWFile = false;
                if (GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IS_DPRAW_FILE, out outIsDPRAWFile) != DPPError.DPP_ERROR_NONE)
                {
                    outIsDPRAWFile = false;
                }
                return outIsDPRAWFile;
            }
        }

        /// <summary>
        /// GetRawKind returns uint.MaxValue on error, so a failed read never equals the burst flag.
        /// </summary>
        public bool IsRAWBurstModeFile => (uint)RawKindFlags.DPP_MWCMN_RAW_BURST == GetRawKind();

        /// <summary>
        /// A failed read gives false, the same as "no warning", so a warning is shown only when the
        /// engine confirms one.
        /// </summary>
        public bool IsDLOApplyStatusWarning
        {
            get
            {
                bool outIsDLOApplyStatusWarning = false;
                if (GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IS_DLO_STATUS_WARNING, out outIsDLOApplyStatusWarning) != DPPError.DPP_ERROR_NONE)
                {
                    outIsDLOApplyStatusWarning = false;
                }
                return outIsDLOApplyStatusWarning;
            }
        }

        /// <summary>
        /// Negates the engine's batch-save validity check, so true means the image exceeds what
        /// batch save accepts.
        /// </summary>
        public bool IsExceededImage => !DPPMWare.DppMWIsValidForBatchSave(procHandle, thumbnailID);


        /// <summary>
        /// IsRawImage reads this flag for TIFF files only, where it decides whether a TIFF counts
        /// as raw. A failed read makes such a TIFF count as non-raw.
        /// </summary>
        public bool IsRawFile
        {
            get
            {
                bool outIsRawFile = false;
                uint err = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IS_RAW_FILE, out outIsRawFile);
                if (err != DPPError.DPP_ERROR_NONE)
                {
                    outIsRawFile = false;
                }
                return outIsRawFile;
            }
        }

        /// <summary>
        /// A TIFF counts as raw only when the engine flags it as a raw file. The other raw formats
        /// are judged by file type alone.
        /// </summary>
        public bool IsRawImage => (FileType == DSFFileType.Cr2 || FileType == DSFFileType.Cr3 || FileType == DSFFileType.Crw || FileType == DSFFileType.Crm || (FileType == DSFFileType.Tiff && IsRawFile));

        /// <summary>
        /// Like the other type checks, this depends on FileType, which is Invalid on the base
        /// class, so it needs a derived override to become true.
        /// </summary>
        public bool IsJpegImage => FileType == DSFFileType.Jpeg;

        /// <summary>
        /// Movies (Mov, Mp4), Invalid and Unknown are all excluded.
        /// </summary>
        public bool IsImageFile => (FileType == DSFFileType.Cr2 || FileType == DSFFileType.Cr3 || FileType == DSFFileType.Heif || FileType == DSFFileType.Crm || FileType == DSFFileType.Crw || FileType == DSFFileType.Jpeg || FileType == DSFFileType.Tiff);

        /// <summary>
        /// Decided from the FileType property, while IsMoveFile asks the engine through
        /// GetFileType. The two can disagree, for example while FileType is still the base Invalid
        /// and the engine reports a Mov file.
        /// </summary>
        public bool IsMovieFile => (FileType == DSFFileType.Mov || FileType == DSFFileType.Mp4);

        public bool IsHeifFile => FileType == DSFFileType.Heif;

        /// <summary>
        /// A failed read gives false. HasPBRCache, by contrast, uses null to keep a failed query
        /// apart from a known false.
        /// </summary>
        public bool IsPBRModel
        {
            get
            {
                bool outIsPBRModel = false;
                if (GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IS_PBR, out outIsPBRModel) != DPPError.DPP_ERROR_NONE)
                {
                    outIsPBRModel = false;
                }
                return outIsPBRModel;
            }
        }

        /// <summary>
        /// Null means the cache-exists query failed, as distinct from a known false.
        /// </summary>
        public bool? HasPBRCache
        {
            get
            {
                bool outHavePBRCache = false;
                uint err = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_PBR_CACHE_EXIST, out outHavePBRCache);
                if (err != DPPError.DPP_ERROR_NONE)
                {
                    return null;
                }
                return outHavePBRCache;
            }
        }

        /// <summary>
        /// Case-insensitive extension check on the engine-reported path. An empty path from
        /// GetFullName gives an empty extension, so the result is false.
        /// </summary>
        public bool IsCipFile
        {
            get
            {
                // GetFullName is virtual, so this null check covers overrides. The version in this
                // class returns an empty string on error, not null.
                string fileName = this.GetFullName();
                if(fileName == null)
                {
                    return false;
                }

                // Path.GetExtension includes the dot, so it is compared with ".cip". It returns
                // null only for a null path, which is already handled above.
                string extNoDot = Path.GetExtension(fileName);
                // Example: for "C:\\img\\A.CIP" GetExtension gives ".CIP", which the
                // case-insensitive compare accepts.
                if(extNoDot == null)
                {
                    return false;
                }

                // Only the last extension is compared, so "IMG.cip" matches and "IMG.cip.bak" does
                // not, because GetExtension returns ".bak" for the latter.
                return extNoDot.Equals(".cip", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Same case-insensitive extension test as IsCipFile, for ".crn".
        /// </summary>
        public bool IsCrnFile
        {
            get
            {
                string fileName = this.GetFullName();
                if (fileName == null)
                {
                    return false;
                }

                string extNoDot = Path.GetExtension(fileName);
                if (extNoDot == null)
                {
                    return false;
                }

                // Example: "A.CRN" and "a.crn" both match, while a name with no dot gives an empty
                // extension and returns false.
                return extNoDot.Equals(".crn", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsProcessedCR3
        {
            get
            {
                var outIsProcessedCR3 = false;
                // Reads the processed flag as a bool. Unlike the nullable getters further down, a
                // failed read here collapses into false.
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IS_PROCESSED_CR3, out outIsProcessedCR3);

                // Any result that IsError flags gives false, so this property cannot report that a
                // read failed.
                if (DPPMWare.IsError(ret))
                {
                    return false;
                }

                return outIsProcessedCR3;
            }
        }

        /// <summary>
        /// Null means the engine query failed. GetExifInfoEx shows a placeholder in that case
        /// instead of a yes/no string.
        /// </summary>
        public bool? IsQuickDevelopMode
        {
            get
            {
                var outIsQuickDevelopMode = false;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_QUICK_DEVELOP_MODE, out outIsQuickDevelopMode);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outIsQuickDevelopMode;
            }
        }

        /// <summary>
        /// Like the other nullable adjustment getters below, this returns null when the engine read
        /// fails, so a failed read stays distinct from a real exposure value of 0.0.
        /// </summary>
        public double? DigitalExposure
        {
            get
            {
                var outDigitalExposure = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DIGITAL_EXPOSURE, out outDigitalExposure);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outDigitalExposure;
            }
        }

        /// <summary>
        /// Returned as the raw number the engine reports. No name lookup happens here;
        /// GetAdditionalWhiteBalances is the member that pairs numbers with names.
        /// </summary>
        public uint? WhiteBalance
        {
            get
            {
                var outWhiteBalance = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_WHITE_BALANCE, out outWhiteBalance);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outWhiteBalance;
            }
        }

        /// <summary>
        /// Returns 0.0 on error. Unlike the nullable neighbours, callers cannot tell a failed read
        /// from a zero temperature.
        /// </summary>
        public double ColorTemperature
        {
            get
            {
                var outColorTemperature = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_COLOR_TEMPERATURE, out outColorTemperature);

                if (DPPMWare.IsError(ret))
                {
                    return 0.0;
                }

                return outColorTemperature;
            }
        }

        /// <summary>
        /// The green-magenta and amber-blue shifts are separate properties, and each can be null on
        /// its own when only one of the two reads fails.
        /// </summary>
        public double? WhiteBalanceShiftGM
        {
            get
            {
                var outWhiteBalanceShiftGM = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_WHITE_BALANCE_SHIFT_G_M, out outWhiteBalanceShiftGM);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outWhiteBalanceShiftGM;
            }
        }

        public double? WhiteBalanceShiftAB
        {
            get
            {
                var outWhiteBalanceShiftAB = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_WHITE_BALANCE_SHIFT_A_B, out outWhiteBalanceShiftAB);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outWhiteBalanceShiftAB;
            }
        }

        /// <summary>
        /// Passes the engine's uint through unchanged. Null marks a failed read, not a zero value.
        /// </summary>
        public uint? Linear
        {
            get
            {
                var outLinear = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_LINEAR, out outLinear);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outLinear;
            }
        }

        /// <summary>
        /// Reads the DPP_MWPROP_USER_GAMMA property. Nothing in this getter limits the value to
        /// capture-time data, so it returns whatever the engine holds for that id.
        /// </summary>
        public uint? AtCaptureUserGamma
        {
            get
            {
                var outUserGamma = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_USER_GAMMA, out outUserGamma);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outUserGamma;
            }
        }

        /// <summary>
        /// SetPictureStyleFile writes UserSettingPictureStyleNo (0xFF) to this same property after
        /// it loads a style file, so after that call succeeds this getter is where the 0xFF value
        /// can be read.
        /// </summary>
        public uint? PictureStyle
        {
            get
            {
                var outPictureStyle = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_PICTURE_STYLE, out outPictureStyle);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outPictureStyle;
            }
        }

        /// <summary>
        /// Reads the edit-file-name string property. Null on error, which differs from an empty
        /// name.
        /// </summary>
        public string AdditionalFilePictureStyleString
        {
            get
            {
                var outString = string.Empty;
                var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_EDIT_FILE_NAME, out outString);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outString;
            }
        }

        /// <summary>
        /// Contrast, color tone and color saturation each read their own double property, and each
        /// returns null on its own failure.
        /// </summary>
        public double? Contrast
        {
            get
            {
                var outContrast = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_CONTRAST, out outContrast);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outContrast;
            }
        }

        public double? ColorTone
        {
            get
            {
                var outColorTone = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_COLOR_TONE, out outColorTone);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outColorTone;
            }
        }

        public double? ColorSaturation
        {
            get
            {
                var outColorSaturation = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_COLOR_SATURATION, out outColorSaturation);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outColorSaturation;
            }
        }

        /// <summary>
        /// Returns 0 on engine error, the same as a real zero effect.
        /// </summary>
        public uint ToningEffect
        {
            get
            {
                var outToningEffect = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_TONING_EFFECT, out outToningEffect);

                if (DPPMWare.IsError(ret))
                {
                    return 0;
                }

                return outToningEffect;
            }
        }

        /// <summary>
        /// Follows the same zero-on-error rule as ToningEffect, so a failed read and a real zero
        /// filter effect look the same to a caller.
        /// </summary>
        public uint FilterEffect
        {
            get
            {
                var outFilterEffect = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_FILTER_EFFECT, out outFilterEffect);

                if (DPPMWare.IsError(ret))
                {
                    return 0;
                }

                return outFilterEffect;
            }
        }

        /// <summary>
        /// The highlight and shadow corrections below are separate double reads, each returning
        /// null only when its own query fails.
        /// </summary>
        public double? HilightCorrect
        {
            get
            {
                var outHighlightCorrection = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_HI_LIGHT_CORRECTION, out outHighlightCorrection);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outHighlightCorrection;
            }
        }

        public double? ShadowCorrect
        {
            get
            {
                var outShadowCorrection = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SHADOW_CORRECTION, out outShadowCorrection);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outShadowCorrection;
            }
        }

        /// <summary>
        /// Reads the property's on/off state, not its value; SharpnessMode reads the value of the
        /// same property.
        /// </summary>
        public bool? SharpnessState
        {
            get
            {
                var outSharpnessState = false;
                var ret = GetPropertyStateWithID((uint)DppMWPropID.DPP_MWPROP_SHARPNESS, out outSharpnessState);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outSharpnessState;
            }
        }

        /// <summary>
        /// Reads the value of the sharpness property whose on/off state SharpnessState reads. A
        /// failure gives 0 here, not null, so it can't be told apart from mode 0.
        /// </summary>
        public uint SharpnessMode
        {
            get
            {
                var outSharpnessMode = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SHARPNESS, out outSharpnessMode);

                if (DPPMWare.IsError(ret))
                {
                    return 0;
                }

                return outSharpnessMode;
            }
        }

        /// <summary>
        /// Level, frequency and threshold are three separate double properties, read one engine
        /// call at a time. Each is null only on its own failure, so a caller can receive a mix of
        /// values and nulls.
        /// </summary>
        public double? SharpnessLevel
        {
            get
            {
                var outSharpnessLevel = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SHARPNESS_LEVEL, out outSharpnessLevel);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outSharpnessLevel;
            }
        }

        public double? SharpnessFrequency
        {
            get
            {
                var outSharpnessFrequency = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SHARPNESS_FREQUENCY, out outSharpnessFrequency);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outSharpnessFrequency;
            }
        }

        public double? SharpnessThreshold
        {
            get
            {
                var outSharpnessThreshold = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SHARPNESS_THRESHOLD, out outSharpnessThreshold);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outSharpnessThreshold;
            }
        }

        /// <summary>
        /// Reads the strength property and falls back to 0.0 on error rather than null.
        /// </summary>
        public double Sharpness
        {
            get
            {
                var outSharpness = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SHARPNESS_STRENGTH, out outSharpness);

                if (DPPMWare.IsError(ret))
                {
                    return 0.0;
                }

                return outSharpness;
            }
        }

        /// <summary>
        /// True if any one of the R, G or B edge-point curves is modified. Null when any channel's
        /// status is unknown, even if another channel is known to be modified.
        /// </summary>
        public bool? ToneCurveIsModified()
        {
            // All three queries run before any result is checked, so a modified R channel does not
            // skip the G and B queries. Each query costs one engine call.
            var isModifiedR = IsPropertyModified((uint)DppMWPropID.DPP_MWPROP_TONE_CURVE_R_EDGE_POINTS);
            var isModifiedG = IsPropertyModified((uint)DppMWPropID.DPP_MWPROP_TONE_CURVE_G_EDGE_POINTS);
            var isModifiedB = IsPropertyModified((uint)DppMWPropID.DPP_MWPROP_TONE_CURVE_B_EDGE_POINTS);
            bool? isModified = null;

            // All three must be known; a single unknown channel makes the whole answer null.
            if (isModifiedR.HasValue && isModifiedG.HasValue && isModifiedB.HasValue)
            {
                // For example, R=false, G=true, B=false gives true. R=true with G unknown gives
                // null, because the HasValue check above fails first.
                isModified = isModifiedR.Value || isModifiedG.Value || isModifiedB.Value;
            }

            return isModified;
        }

        /// <summary>
        /// Returns the optimizer mode value. AutoLightingOptimizerState reads the on/off state of
        /// this same property id through the state query.
        /// </summary>
        public uint? AutoLightingOptimizer
        {
            get
            {
                var outOptimizeMode = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_AUTO_LIGHTING_OPTIMIZER, out outOptimizeMode);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outOptimizeMode;
            }
        }

        public bool? AutoLightingOptimizerState
        {
            get
            {
                var outOptimizeState = false;
                var ret = GetPropertyStateWithID((uint)DppMWPropID.DPP_MWPROP_AUTO_LIGHTING_OPTIMIZER, out outOptimizeState);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outOptimizeState;
            }
        }

        /// <summary>
        /// Reads the property's data as a bool, not its on/off state through
        /// GetPropertyStateWithID, unlike the State getters in this class.
        /// </summary>
        public bool? FaceReLighting
        {
            get
            {
                var outFaceReLighting = false;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_FACE_RELIGHT_ENABLED, out outFaceReLighting);

                if(DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outFaceReLighting;
            }
        }

        /// <summary>
        /// The luminance and chroma noise reductions are independent double reads, and each gives
        /// null when its own query fails.
        /// </summary>
        public double? YNoiseReduction
        {
            get
            {
                var outYNoiseReduction = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_Y_NOISE_REDUCTION, out outYNoiseReduction);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outYNoiseReduction;
            }
        }

        public double? CNoiseReduction
        {
            get
            {
                var outCNoiseReduction = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_C_NOISE_REDUCTION, out outCNoiseReduction);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCNoiseReduction;
            }
        }

        /// <summary>
        /// True if the state is on, false if it is off, null if the state query failed.
        /// </summary>
        public bool? ColorMoireReductionState
        {
            get
            {
                return IsAnyPropertiesStateTrue((uint)DppMWPropID.DPP_MWPROP_COLOR_MOIRE_REDUCTION);
            }
        }

        /// <summary>
        /// Reads the data of the same property whose on/off state ColorMoireReductionState reports,
        /// so strength can be non-zero while the state is off, or the reverse.
        /// </summary>
        public uint? ColorMoireReductionStrength
        {
            get
            {
                var outStrength = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_COLOR_MOIRE_REDUCTION, out outStrength);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outStrength;
            }
        }

        /// <summary>
        /// True as soon as any listed lens-correction property is modified. False only if at least
        /// one is known unmodified and none is modified. Null only when every status is unknown.
        /// </summary>
        public bool? LensAdjustment
        {
            get
            {
                // The array is rebuilt on every get. Its eleven ids are scanned in order, and the
                // scan stops at the first id reported as modified.
                var lensAdjustPropId = new[]
                {
                    (uint) DppMWPropID.DPP_MWPROP_DIGITAL_LENS_OPTIMIZER,
                    (uint) DppMWPropID.DPP_MWPROP_DIFF_CORR_ADJUST,
                    (uint) DppMWPropID.DPP_MWPROP_PERI_ILLUMI_CORRECTION,
                    (uint) DppMWPropID.DPP_MWPROP_CHROM_ABERRATION_CORR,
                    (uint) DppMWPropID.DPP_MWPROP_COLOR_BLUR_CORRECTION,
                    (uint) DppMWPropID.DPP_MWPROP_DIST_CORR_ADJUST,
                    (uint) DppMWPropID.DPP_MWPROP_DISTORTION_EFFECT_LEVEL,
                    (uint) DppMWPropID.DPP_MWPROP_DISTORTION_EFFECT_ADJUST,
                    (uint) DppMWPropID.DPP_MWPROP_LENS_ABERRATION_CORRECTION,
                    (uint) DppMWPropID.DPP_MWPROP_CHROM_ABERRATION_CORR_R,
                    (uint) DppMWPropID.DPP_MWPROP_CHROM_ABERRATION_CORR_RB
                };
                // For example, if the first id is unknown, the second is unmodified and no later
                // id is modified, the result is false, because one known status is enough to rule
                // out null.
                return IsAnyPropertiesModified(lensAdjustPropId);
            }
        }

        /// <summary>
        /// The Value and State getters for each lens correction below read the same property id.
        /// One goes through GetPropertyDataWithID and the other through GetPropertyStateWithID, so
        /// each can succeed or fail independently.
        /// </summary>
        public double? PeripheralIllumination
        {
            get
            {
                var outCorrectionValue = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_PERI_ILLUMI_CORRECTION, out outCorrectionValue);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionValue;
            }
        }

        public bool? PeripheralIlluminationState
        {
            get
            {
                var outCorrectionState = false;
                var ret = GetPropertyStateWithID((uint)DppMWPropID.DPP_MWPROP_PERI_ILLUMI_CORRECTION, out outCorrectionState);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionState;
            }
        }

        public double? ChromaticAberration
        {
            get
            {
                var outCorrectionValue = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_CHROM_ABERRATION_CORR, out outCorrectionValue);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionValue;
            }
        }

        public bool? ChromaticAberrationState
        {
            get
            {
                var outCorrectionState = false;
                var ret = GetPropertyStateWithID((uint)DppMWPropID.DPP_MWPROP_CHROM_ABERRATION_CORR, out outCorrectionState);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionState;
            }
        }

        /// <summary>
        /// Reads the R chromatic-aberration adjustment, the second-to-last id in the LensAdjustment
        /// list.
        /// </summary>
        public double? ChromaticAberrationAdjustR
        {
            get
            {
                var outCorrectionValue = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_CHROM_ABERRATION_CORR_R, out outCorrectionValue);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionValue;
            }
        }

        /// <summary>
        /// Despite the B suffix, this reads the DPP_MWPROP_CHROM_ABERRATION_CORR_RB id, which is
        /// also the last id in the LensAdjustment list.
        /// </summary>
        public double? ChromaticAberrationAdjustB
        {
            get
            {
                var outCorrectionValue = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_CHROM_ABERRATION_CORR_RB, out outCorrectionValue);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionValue;
            }
        }

        /// <summary>
        /// The property is read as a number; any value above zero counts as enabled.
        /// </summary>
        public bool? ColorBlur
        {
            get
            {
                var outUseState = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_COLOR_BLUR_CORRECTION, out outUseState);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outUseState > 0;
            }
        }

        /// <summary>
        /// The distortion correction value and state follow the same paired pattern as the
        /// peripheral-illumination getters above.
        /// </summary>
        public double? Distortion
        {
            get
            {
                var outCorrectionValue = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DIST_CORR_ADJUST, out outCorrectionValue);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionValue;
            }
        }

        public bool? DistortionState
        {
            get
            {
                var outCorrectionState = false;
                var ret = GetPropertyStateWithID((uint)DppMWPropID.DPP_MWPROP_DIST_CORR_ADJUST, out outCorrectionState);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionState;
            }
        }

        /// <summary>
        /// The distortion effect level is read as a uint, while the matching adjustment below is a
        /// double, so the two are separate engine properties of different types.
        /// </summary>
        public uint? DistortionEffect
        {
            get
            {
                var distortionEffectLevel = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DISTORTION_EFFECT_LEVEL, out distortionEffectLevel);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return distortionEffectLevel;
            }
        }

        public double? DistortionEffectAdjustment
        {
            get
            {
                var distortionEffectAdjustment = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DISTORTION_EFFECT_ADJUST, out distortionEffectAdjustment);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return distortionEffectAdjustment;
            }
        }

        /// <summary>
        /// The value and state of the digital lens optimizer are read separately. Both ids are
        /// among those LensAdjustment checks for modification.
        /// </summary>
        public double? DigitalLensOptimizer
        {
            get
            {
                var outCorrectionValue = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DIGITAL_LENS_OPTIMIZER, out outCorrectionValue);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionValue;
            }
        }

        public bool? DigitalLensOptimizerState
        {
            get
            {
                var outCorrectionState = false;
                var ret = GetPropertyStateWithID((uint)DppMWPropID.DPP_MWPROP_DIGITAL_LENS_OPTIMIZER, out outCorrectionState);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionState;
            }
        }

        /// <summary>
        /// The diffraction correction value is read as a number; any value above zero counts as
        /// enabled.
        /// </summary>
        public bool? Diffraction
        {
            get
            {
                var outCorrectionState = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DIFF_CORR_ADJUST, out outCorrectionState);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCorrectionState > 0;
            }
        }

        /// <summary>
        /// True if any raw-optimizer related state is on. Null if none is on and at least one state
        /// query failed.
        /// </summary>
        public bool? DPRawOptimizer
        {
            get
            {
                // Five state ids are checked in order, and the first one found on ends the scan.
                // For example, a failed first query followed by an "on" second query gives true. A
                // failed first query with the rest off gives null.
                return IsAnyPropertiesStateTrue((uint)DppMWPropID.DPP_MWPROP_DP_RAW_OPTIMIZER,
                    (uint)DppMWPropID.DPP_MWPROP_DLA_RAW_OPTIMIZER,
                    (uint)DppMWPropID.DPP_MWPROP_NR_RAW_MODE,
                    (uint)DppMWPropID.DPP_MWPROP_ALO_RAW_MODE,
                    (uint)DppMWPropID.DPP_MWPROP_COLOR_MOIRE_REDUCTION_RAW_MODE);
            }
        }

        /// <summary>
        /// Only the crop rectangle id is checked. The arbitrary rotation angle is read separately
        /// through ArbitraryAngle and does not affect this result.
        /// </summary>
        public bool? TrimmingIsModified()
        {
            // IsPropertyModified's nullable result is returned unchanged, so null means the crop
            // status could not be determined.
            return IsPropertyModified((uint)DppMWPropID.DPP_MWPROP_IMAGE_CROP_RECT);
        }

        /// <summary>
        /// The getter gives null on a failed read. The setter writes the caller's value to the same
        /// property id with no range check here.
        /// </summary>
        public uint? Orientation
        {
            get
            {
                var outDegree = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_ORIENTATION, out outDegree);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outDegree;
            }
            // The set result is ignored, so an engine failure goes unreported. Assigning null
            // relies on SetPropertyDataWithID accepting a nullable.
            set
            {
                SetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_ORIENTATION, value);
            }
        }

        /// <summary>
        /// The arbitrary crop-rotate angle is a double that is separate from the uint orientation
        /// above. Both can be set at the same time.
        /// </summary>
        public double? ArbitraryAngle
        {
            get
            {
                var outArbitraryAngle = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_CROP_ROTATE_ARBITRARY, out outArbitraryAngle);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outArbitraryAngle;
            }
        }

        /// <summary>
        /// Returned as the raw uint the retouch property holds. DustDeleteData below reads the
        /// matching dust-delete property in the same way.
        /// </summary>
        public uint? CopyStampData
        {
            get
            {
                var outCopyStampData = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IMAGE_RETOUCH_COPY_STAMP, out outCopyStampData);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outCopyStampData;
            }
        }

        public uint? DustDeleteData
        {
            get
            {
                var outDustDelete = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_IMAGE_RETOUCH_DUST_DELETE, out outDustDelete);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outDustDelete;
            }
        }

        /// <summary>
        /// Forwards any caller id straight to IsPropertyModified. Nothing limits it to the color
        /// ids that ColorAdjustment checks.
        /// </summary>
        public bool? IsModifiedSpecificColor(uint propID)
        {
            return IsPropertyModified(propID);
        }

        public bool? ColorAdjustment
        {
            get
            {
                // Ten ids are checked: two level properties, the gamma adjustment level, and seven
                // HSL hue ids. The same true/false/null rule as LensAdjustment applies, via
                // IsAnyPropertiesModified.
                var colorAdjustPropId = new[]
                {
                    (uint) DppMWPropID.DPP_MWPROP_SPECIFIC_COLOR_ADJUSTMENT_LEVEL,
                    (uint) DppMWPropID.DPP_MWPROP_WHITE_BALANCE_CORRECTION_LEVEL,
                    (uint) DppMWPropID.DPP_MWPROP_GAMMA_ADJUSTMENT_LEVEL,
                    (uint) DppMWPropID.DPP_MWPROP_HSL_ADJUSTMENT_RED_HUE,
                    (uint) DppMWPropID.DPP_MWPROP_HSL_ADJUSTMENT_ORANGE_HUE,
                    (uint) DppMWPropID.DPP_MWPROP_HSL_ADJUSTMENT_YELLOW_HUE,
                    (uint) DppMWPropID.DPP_MWPROP_HSL_ADJUSTMENT_GREEN_HUE,
                    (uint) DppMWPropID.DPP_MWPROP_HSL_ADJUSTMENT_AQUA_HUE,
                    (uint) DppMWPropID.DPP_MWPROP_HSL_ADJUSTMENT_BLUE_HUE,
                    (uint) DppMWPropID.DPP_MWPROP_HSL_ADJUSTMENT_PURPLE_HUE
                };
                // For example, if every id reports unmodified, the result is false. If all ten
                // queries are unknown, it is null.
                return IsAnyPropertiesModified(colorAdjustPropId);
            }
        }

        /// <summary>
        /// Reads the specific-color adjustment level, the first id that ColorAdjustment checks.
        /// </summary>
        public double? TotalColorTone
        {
            get
            {
                var totalColorTone = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SPECIFIC_COLOR_ADJUSTMENT_LEVEL, out totalColorTone);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return totalColorTone;
            }
        }

        /// <summary>
        /// Despite the name, this reads the white-balance-correction level property, the one that
        /// ColorAdjustment also checks.
        /// </summary>
        public double? TotalColorSaturation
        {
            get
            {
                var totalColorSaturation = 0.0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_WHITE_BALANCE_CORRECTION_LEVEL, out totalColorSaturation);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return totalColorSaturation;
            }
        }

        /// <summary>
        /// Starts at uint.MaxValue, but an error returns null, so the sentinel never escapes.
        /// </summary>
        public uint? ColorSpace
        {
            get
            {
                var outColorSpace = uint.MaxValue;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_COLOR_SPACE, out outColorSpace);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outColorSpace;
            }
        }

        /// <summary>
        /// The HDR process mode is passed through as a uint, and null marks a failed read.
        /// </summary>
        public uint? HDRProcessMode
        {
            get
            {
                var outHdrProcessMode = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_HDR_PROCESS_MODE, out outHdrProcessMode);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outHdrProcessMode;
            }
        }

        /// <summary>
        /// A per-instance flag with no engine call behind it, unlike the static message flag below,
        /// which every instance shares.
        /// </summary>
        public bool IsConvertedToSDR { get; set; }

        /// <summary>
        /// Static, so every instance shares it: setting it on one image changes the value seen
        /// through all of them.
        /// </summary>
        private static bool isValidConvertedToSDRMessage;

        public bool IsValidConvertedToSDRMessage
        {
            get { return isValidConvertedToSDRMessage; }
            set { isValidConvertedToSDRMessage = value; }
        }

        /// <summary>
        /// Plain settable state, null until some caller assigns it. No member of this class reads
        /// the engine for it.
        /// </summary>
        public bool? IsHDRMovie { get; set; }

        /// <summary>
        /// Like IsHDRMovie, this holds only what a caller stored, and starts out null.
        /// </summary>
        public uint? MaxDRL { get; set; }

        /// <summary>
        /// Reads the same magnification-ratio property that GetRawImageResizeModeString turns into
        /// text. Here it comes back as a raw uint, with null on failure.
        /// </summary>
        public uint? RawImageResizeMode
        {
            get
            {
                var rawImageResizeMode = uint.MaxValue;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_RECMODE_MAGNIFICATION_RATIO, out rawImageResizeMode);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return rawImageResizeMode;
            }
        }

        /// <summary>
        /// Formats as a signed number: 5 gives "+5", -3 gives "-3", 0 gives "0". A failed read
        /// shows the placeholder resource.
        /// </summary>
        public string ClarityString
        {
            get
            {
                // Read as a short, so the engine value is taken as a signed 16-bit number, which
                // lets negative clarity reach the formatter.
                short shortValue = 0;
                var ret = GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_CLARITY, out shortValue);

                if (DPPMWare.IsError(ret))
                {
                    return Resources.LOCAL0782;
                }

                // The custom format has three sections, for positive, negative and zero, and #
                // drops leading zeros. For example, 12 becomes "+12", and -1 stays "-1".
                return $"{shortValue:+#;-#;0}";
            }
        }

        /// <summary>
        /// A failed read gives false, the same as an engine that says the codec cannot be
        /// activated.
        /// </summary>
        public bool CanActivateHEVCCodec
        {
            get
            {
                var outCanActivateHEVCCodec = false;
                var ret = GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_CAN_ACTIVATE_HEVC, out outCanActivateHEVCCodec);

                if (DPPMWare.IsError(ret))
                {
                    return false;
                }

                return outCanActivateHEVCCodec;
            }
        }

        /// <summary>
        /// GetRawKind's error value uint.MaxValue never matches the raw-movie flag, so a failed
        /// read gives false.
        /// </summary>
        public bool IsRawMovieFile => (RawKindFlags.DPP_MWCMN_RAW_MOVIE == (RawKindFlags) GetRawKind());

        /// <summary>
        /// Null both for non-raw-movie files and for failed queries.
        /// </summary>
        public bool? HasRawMovieRecipe
        {
            get
            {
                // Checked first so that the recipe property is queried only for raw movies. Every
                // get therefore costs one raw-kind read before the real query.
                if (!IsRawMovieFile)
                {
                    return null;
                }

                var outHasRawMovieRecipe = false;
                var ret = GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_RAW_MOVIE_HAS_PROCESSING_INFO, out outHasRawMovieRecipe);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outHasRawMovieRecipe;
            }
        }

        public DPPMWare.DppSelnevelLogType? RawMovieSelnevelLog
        {
            get
            {
                var outLogType = (uint) 0;
                var ret = GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_RAW_MOVIE_SELNEVEL_LOG_INFO, out outLogType);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                // The engine value is cast without checking it against the enum's defined members.
                return (DPPMWare.DppSelnevelLogType) outLogType;
            }
        }

        public string HevcActivationCameraTagName
        {
            get
            {
                // Null on error. On success, the caller gets the engine string unchanged.
                var outTagName = (string) null;
                var ret = GetPropertyStringDataWithID((uint) DppMWPropID.DPP_MWPROP_HEVC_ACTIVATION_CAMERA_TAGNAME, out outTagName);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outTagName;
            }
        }

        /// <summary>
        /// The supported-movie check uses this with IsHEVCMovie: an HEVC movie is rejected when
        /// this reads false, and a failed read also reads as false.
        /// </summary>
        public bool CanUseHEVCCodec
        {
            get
            {
                var outCanUseHEVCCodec = false;
                var ret = GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_CAN_HEVC, out outCanUseHEVCCodec);

                if (DPPMWare.IsError(ret))
                {
                    return false;
                }

                return outCanUseHEVCCodec;
            }
        }

        /// <summary>
        /// Reports whether the engine supports the HEVC codec for this image. A failed read
        /// collapses into false.
        /// </summary>
        public bool IsSupportedHEVCCodec
        {
            get
            {
                var outIsSupportedHEVCCodec = false;
                var ret = GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_IS_SUPPORTED_HEVC_CODEC, out outIsSupportedHEVCCodec);

                if (DPPMWare.IsError(ret))
                {
                    return false;
                }

                return outIsSupportedHEVCCodec;
            }
        }

        /// <summary>
        /// A failed read gives "not HEVC". In the supported-movie check, !(IsHEVCMovie &amp;&amp;
        /// !CanUseHEVCCodec) is then true, so the codec test is skipped.
        /// </summary>
        public bool IsHEVCMovie
        {
            get
            {
                var outIsHEVCMovie = false;
                var ret = GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_IS_HEVC, out outIsHEVCMovie);

                if (DPPMWare.IsError(ret))
                {
                    return false;
                }

                return outIsHEVCMovie;
            }
        }

        public bool IsSupportedSelnevelMovieFile
        {
            // Requires a movie that is valid, strictly supported and originally from the camera.
            // An HEVC movie also needs the codec usable. IsOriginalSelnevelMovieFile returns true
            // on PROPID, so that part passes while properties are unloaded.
            get { return (IsMovieFile && !IsInvalidImage && IsSupportedFileEx && !(IsHEVCMovie && !CanUseHEVCCodec) && IsOriginalSelnevelMovieFile); }
        }

        /// <summary>
        /// The uint.MaxValue starting value never reaches the caller, because any read error
        /// returns null before the cast.
        /// </summary>
        public DPPMWare.DppColorSpace? SelnevelLogColorSpace
        {
            get
            {
                var outColorSpace = uint.MaxValue;
                var ret = GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_SELNEVEL_LOG_COLOR_SPACE, out outColorSpace);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                // The cast does not check the value against the members DppColorSpace defines, the
                // same as RawMovieSelnevelLog.
                return (DPPMWare.DppColorSpace) outColorSpace;
            }
        }

        /// <summary>
        /// Uses only bits 16-23 of the packed mode: the result is 1 when that byte equals 1,
        /// otherwise 0. For example, 0x00010003 gives 1 and 0x00020001 gives 0.
        /// </summary>
        public uint? DLDebayer
        {
            get
            {
                var dlDebayer = (uint)0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DL_BAYOPTIMIZER, out dlDebayer);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                // The low byte carries the DLO sub-mode that the state properties below read, so
                // it is masked out here.
                if ((dlDebayer & 0x00FF0000) == 0x00010000)
                {
                    dlDebayer = 1;
                }
                else
                {
                    dlDebayer = 0;
                }

                return dlDebayer;
            }
        }
        /// <summary>
        /// Read as a signed int, unlike the packed uint that the optimizer state properties decode.
        /// </summary>
        public int? DLNoiseReduction
        {
            get
            {
                int outDlNRLevel = 0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DL_NOISE_REDUCTION, out outDlNRLevel);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outDlNRLevel;
            }
        }

        /// <summary>
        /// Reads a separate DL lens-optimizer property. The State variants below decode the packed
        /// DPP_MWPROP_DL_BAYOPTIMIZER value instead.
        /// </summary>
        public int? DLDigitalLensOptimizer
        {
            get
            {
                int outDlDlo = 0;
                var ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DL_DIGITAL_LENS_OPTIMIZER, out outDlDlo);

                if (DPPMWare.IsError(ret))
                {
                    return null;
                }

                return outDlDlo;
            }
        }

        /// <summary>
        /// The three DLDigitalLensOptimizerState properties test the low byte of the same packed
        /// value against 1, 0 and 3. For 0x00010003 only the _Diffraction variant is true.
        /// </summary>
        public bool? DLDigitalLensOptimizerState
        {
            get
            {
                var dlDigitalLensOptimizer = false;
                var outMode = (uint)0;
                var err = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DL_BAYOPTIMIZER, out outMode);

                if (DPPMWare.IsError(err))
                {
                    return null;
                }

                if ((outMode & 0x000000FF) == 0x00000001)
                {
                    dlDigitalLensOptimizer = true;
                }

                return dlDigitalLensOptimizer;
            }
        }

        public bool? DLDigitalLensOptimizerState_Normal
        {
            get
            {
                var dlDigitalLensOptimizer = false;
                var outMode = (uint)0;
                var err = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DL_BAYOPTIMIZER, out outMode);

                if (DPPMWare.IsError(err))
                {
                    return null;
                }

                // For example, 0x00010000 has low byte 0, so _Normal is true even though DLDebayer
                // reports 1 for the same packed value.
                if ((outMode & 0x000000FF) == 0x00000000)
                {
                    dlDigitalLensOptimizer = true;
                }

                return dlDigitalLensOptimizer;
            }
        }

        public bool? DLDigitalLensOptimizerState_Diffraction
        {
            get
            {
                var dlDigitalLensOptimizer = false;
                var outMode = (uint)0;
                var err = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DL_BAYOPTIMIZER, out outMode);

                if (DPPMWare.IsError(err))
                {
                    return null;
                }

                if ((outMode & 0x000000FF) == 0x00000003)
                {
                    dlDigitalLensOptimizer = true;
                }

                return dlDigitalLensOptimizer;
            }
        }

        /// <summary>
        /// Reads the engine property three times. True when the low-byte mode is 0, 1 or 3; both
        /// failure (null) and other modes give false.
        /// </summary>
        public bool? DLLensAdjustment
        {
            get
            {
                var dlLens = DLDigitalLensOptimizerState;
                var dlNormal = DLDigitalLensOptimizerState_Normal;
                var dlDiffraction = DLDigitalLensOptimizerState_Diffraction;

                if (dlLens == true || dlNormal == true || dlDiffraction == true)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Guards only the afFrameInfoList reference. It is protected, so derived types can take
        /// the same lock around their own work on the list.
        /// </summary>
        protected object afFrameLock = new object();

        /// <summary>
        /// Starts as an empty list, so GetAFFrameInfo returns an empty copy and
        /// GetThumbnailAreaFromAFFrameInfo returns Rectangle.Empty before SetAFFrameInfo runs.
        /// </summary>
        private List<DSFAFFrameInfo> afFrameInfoList = new List<DSFAFFrameInfo>();

        /// <summary>
        /// A separate lock from afFrameLock, so readers of the AF frames and of the crop info do
        /// not block each other.
        /// </summary>
        protected object userSetImageCropInfoLock = new object();
        /// <summary>
        /// Starts as a new instance, so GetUserSetImageCropInfo returns a non-null object unless
        /// SetUserSetImageCropInfo stores null.
        /// </summary>
        private DSFUserSetImageCropInfo userSetImageCropInfo = new DSFUserSetImageCropInfo();

        /// <summary>
        /// Parameterless for derived types; the handle and thumbnailID stay at the base defaults.
        /// </summary>
        protected DSFProcessObject()
        {
            return;
        }

        /// <summary>
        /// The handle and thumbnail id go straight to the base class. Nothing here checks them or
        /// calls Retain.
        /// </summary>
        public DSFProcessObject(IntPtr handle, UInt64 tid) : base(handle, tid)
        {
            return;
        }

        /// <summary>
        /// The engine callbacks are cleared only on explicit disposal, before the base class
        /// releases the handle. The base Dispose runs even if clearing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // On a repeat call, this return still passes through finally, so base.Dispose runs
                // again. What it does then is up to the base class.
                if (disposed)
                {
                    return;
                }

                // Only on explicit disposal, because a finalizer path (disposing false) skips
                // these engine calls.
                if (disposing)
                {
                    // Cleared so the engine stops calling into an object that is being disposed.
                    DPPMWare.DppMWClearProcessProgressCallback(this.procHandle);
                    DPPMWare.DppMWClearProcessEventHandler(this.procHandle);
                }

                // Set even when disposing is false, so a later explicit Dispose will not clear the
                // engine callbacks.
                this.disposed = true;
            }
            finally
            {
                // Runs whether the block above returned early, finished, or threw, so the base
                // class always gets its Dispose call.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Adjusts the engine reference count of the process handle. Every Retain must be paired
        /// with a Release.
        /// </summary>
        public uint Retain()
        {
            return DPPMWare.DppMWRetain(this.procHandle);
        }

        /// <summary>
        /// Counterpart of Retain on the same procHandle. The engine's return value is passed back
        /// unchanged.
        /// </summary>
        public uint Release()
        {
            return DPPMWare.DppMWRelease(this.procHandle);
        }

        /// <summary>
        /// Public entry with flags 0. Derived types override the protected form below to add
        /// set-property flags, and the same split is used by the other Revert, SetRecipe and crop
        /// wrappers.
        /// </summary>
        public uint RevertRecipeToCaptured()
        {
            return RevertRecipeToCaptured(0);
        }

        /// <summary>
        /// The setPropFlags value reaches the engine unchanged. The base class adds no flags of its
        /// own.
        /// </summary>
        protected virtual uint RevertRecipeToCaptured(int setPropFlags)
        {
            return DPPMWare.DppMWRevertRecipeToCapturedEx(ProcessHandle, thumbnailID, setPropFlags);
        }

        /// <summary>
        /// Does nothing and reports success unless focusID is this image's thumbnailID, so callers
        /// can broadcast to every image.
        /// </summary>
        public uint RevertRecipeItemToCapturedForFocus(uint propertyID, ulong focusID)
        {
            uint err = DPPError.DPP_ERROR_NONE;

            if (thumbnailID == focusID)
            {
                err = RevertRecipeItemToCaptured(propertyID, 0);
            }
            return err;
        }

        /// <summary>
        /// Reverts one property id to its captured value with flags 0. The focus-filtered form
        /// above routes here only for the focused image.
        /// </summary>
        public uint RevertRecipeItemToCaptured(uint propertyID)
        {
            return RevertRecipeItemToCaptured(propertyID, 0);
        }

        /// <summary>
        /// Overridable for the same reason as RevertRecipeToCaptured(int). The property id is not
        /// checked here.
        /// </summary>
        protected virtual uint RevertRecipeItemToCaptured(uint propertyID, int setPropFlags)
        {
            return DPPMWare.DppMWRevertRecipeItemToCapturedEx(ProcessHandle, thumbnailID, propertyID, setPropFlags);
        }

        /// <summary>
        /// Same focus filter as the single-item form: other images return success untouched.
        /// </summary>
        public uint RevertRecipeItemsToCapturedForFocus(uint[] propertyIDs, ulong focusID)
        {
            uint err = DPPError.DPP_ERROR_NONE;

            if (thumbnailID == focusID)
            {
                err = RevertRecipeItemsToCaptured(propertyIDs, 0);
            }
            return err;
        }

        /// <summary>
        /// The multi-item counterpart of RevertRecipeItemToCaptured. The whole id array goes to the
        /// engine in one call.
        /// </summary>
        public uint RevertRecipeItemsToCaptured(uint[] propertyIDs)
        {
            return RevertRecipeItemsToCaptured(propertyIDs, 0);
        }

        /// <summary>
        /// The array is passed to the engine unchanged. A null or empty array is not checked here.
        /// </summary>
        protected virtual uint RevertRecipeItemsToCaptured(uint[] propertyIDs, int setPropFlags)
        {
            return DPPMWare.DppMWRevertRecipeItemsToCapturedEx(ProcessHandle, thumbnailID, propertyIDs, setPropFlags);
        }

        /// <summary>
        /// Restores the recipe last saved to the file, rather than the captured one.
        /// </summary>
        public uint RevertRecipeToLastSaved()
        {
            return RevertRecipeToLastSaved(0);
        }

        protected virtual uint RevertRecipeToLastSaved(int setPropFlags)
        {
            return DPPMWare.DppMWRevertRecipeToLastSavedEx(ProcessHandle, thumbnailID, setPropFlags);
        }

        /// <summary>
        /// Shorthand for GetRecipe with param 0.
        /// </summary>
        public uint GetRecipe(out DSFRecipe recipe)
        {
            return GetRecipe(0, out recipe);
        }

        /// <summary>
        /// Creates an engine recipe, fills it while in sync mode, and wraps it in a DSFRecipe. On
        /// any failure the engine recipe is released here, and recipe stays null.
        /// </summary>
        public uint GetRecipe(int param, out DSFRecipe recipe)
        {
            // Nulled first so that every early return leaves the out parameter set, which means
            // callers see null whenever the method reports an error.
            recipe = null;
            // Starts as an error code, so any path that leaves err unchanged is treated as a
            // failure by the release check in the outer finally.
            uint err = DPPError.DPP_ERROR_GENERAL;
            IntPtr pOutRecipe = IntPtr.Zero;
            try
            {
                // The empty recipe is created before sync mode is entered, so a creation failure
                // returns without needing a Leave call.
                err = DPPMWare.DppMWCreateRecipe(out pOutRecipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // Sync mode must be left on every path, so the Leave call sits in finally.
                try
                {
                    // Entering sync mode comes before the full-recipe read so that the read runs
                    // inside it. The inner finally leaves sync mode even when Enter itself failed.
                    err = EnterGetPropertySyncMode();
                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }
                    // param goes to the engine unchanged. The one-argument overload always passes
                    // 0.
                    err = DPPMWare.DppMWGetFullRecipeWithIDEx(ProcessHandle, thumbnailID, param, pOutRecipe);
                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }
                }
                finally
                {
                    // This overwrites err, so a failure from the get above is replaced by the
                    // Leave result. The check after the block then sees only the Leave result.
                    err = LeaveGetPropertySyncMode();
                }
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // If Create fails, err holds an error again, so the outer finally releases the
                // handle that no DSFRecipe took over.
                err = DSFRecipe.Create(pOutRecipe, out recipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // On success the handle belongs to the DSFRecipe and is not released here.
                if (DPPMWare.IsError(err))
                {
                    if (pOutRecipe != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(pOutRecipe);
                        pOutRecipe = IntPtr.Zero;
                    }
                }
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Same ownership and sync-mode pattern as GetRecipe, for the recipe stored in the file.
        /// </summary>
        public uint GetFileRecipe(out DSFRecipe recipe)
        {
            recipe = null;
            uint err = DPPError.DPP_ERROR_GENERAL;
            IntPtr pOutRecipe = IntPtr.Zero;
            try
            {
                err = DPPMWare.DppMWCreateRecipe(out pOutRecipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                try
                {
                    err = EnterGetPropertySyncMode();
                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }
                    // This read differs from GetRecipe's: it takes the recipe stored in the file
                    // and takes no param. Ownership and cleanup match GetRecipe.
                    err = DPPMWare.DppMWGetFileRecipeWithID(ProcessHandle, thumbnailID, pOutRecipe);
                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }
                }
                finally
                {
                    err = LeaveGetPropertySyncMode();
                }
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                err = DSFRecipe.Create(pOutRecipe, out recipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (DPPMWare.IsError(err))
                {
                    if (pOutRecipe != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(pOutRecipe);
                        pOutRecipe = IntPtr.Zero;
                    }
                }
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Reads the in-memory recipe without entering sync mode, unlike GetRecipe and
        /// GetFileRecipe.
        /// </summary>
        public uint GetMemoryRecipe(out DSFRecipe recipe)
        {
            recipe = null;
            uint err = DPPError.DPP_ERROR_GENERAL;
            IntPtr pOutRecipe = IntPtr.Zero;
            try
            {
                err = DPPMWare.DppMWCreateRecipe(out pOutRecipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // The read goes straight into the created recipe, so a failure here leaves err set
                // to an error and the finally block releases the handle.
                err = DPPMWare.DppMWGetMemoryRecipeWithID(ProcessHandle, thumbnailID, pOutRecipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                err = DSFRecipe.Create(pOutRecipe, out recipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // After Create succeeds, err is DPP_ERROR_NONE, so the handle is left to the
                // DSFRecipe and not released here.
                if (DPPMWare.IsError(err))
                {
                    if (pOutRecipe != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(pOutRecipe);
                        pOutRecipe = IntPtr.Zero;
                    }
                }
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// The engine allocates the recipe itself here, so there is no create step. The release on
        /// failure applies only if a handle was returned.
        /// </summary>
        public uint GetPartialRecipe(uint[] propertyIDs, out DSFRecipe recipe)
        {
            recipe = null;
            uint err = DPPError.DPP_ERROR_GENERAL;
            IntPtr pOutRecipe = IntPtr.Zero;
            try
            {
                // The engine returns a new recipe in pOutRecipe. propertyIDs goes through
                // unchanged, and a null or empty array is not checked here.
                err = DPPMWare.DppMWGetPartialRecipe(ProcessHandle, thumbnailID, propertyIDs, out pOutRecipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // A failure in Create leaves pOutRecipe set and err set to an error, so the
                // finally block releases the recipe the engine handed back.
                err = DSFRecipe.Create(pOutRecipe, out recipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (DPPMWare.IsError(err))
                {
                    if (pOutRecipe != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(pOutRecipe);
                        pOutRecipe = IntPtr.Zero;
                    }
                }
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// A non-changing set with flags 0. Callers that send intermediate values use the
        /// two-argument overload with isPropertyChanging true.
        /// </summary>
        public uint SetRecipe(DSFRecipe recipe)
        {
            return SetRecipe(recipe, false);
        }

        /// <summary>
        /// Adds flags 0 and forwards isPropertyChanging to the protected overload, which derived
        /// types can override.
        /// </summary>
        public uint SetRecipe(DSFRecipe recipe, bool isPropertyChanging)
        {
            return SetRecipe(recipe, 0, isPropertyChanging);
        }

        /// <summary>
        /// A null recipe returns a parameter error without reaching the engine. Passing
        /// isPropertyChanging adds the "changing" flag so the engine can treat the set as
        /// intermediate.
        /// </summary>
        protected virtual uint SetRecipe(DSFRecipe recipe, int setPropFlags, bool isPropertyChanging)
        {
            if(recipe == null)
            {
                return DPPError.DPP_ERROR_PARAM;
            }

            // For example, setPropFlags 0 with isPropertyChanging true sends only the changing
            // bit. Any bits already in setPropFlags are kept by the OR.
            setPropFlags |= (isPropertyChanging ? (int) SetPropertyOption.DPP_SET_PROPERTY_CHANGING : 0);
            // Only the recipe's handle is passed. This method neither disposes nor releases the
            // DSFRecipe, so the caller keeps responsibility for it.
            uint err = DPPMWare.DppMWSetRecipeWithIDEx(ProcessHandle, thumbnailID, setPropFlags, recipe.RecipeHandle);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Passes the engine result straight through, with no sync mode and no flags involved.
        /// </summary>
        public uint CommitRecipe()
        {
            return DPPMWare.DppMWCommitRecipe(ProcessHandle, thumbnailID);
        }

        /// <summary>
        /// Sends the engine's property request for this image and returns its result code
        /// unchanged, without waiting for any callback.
        /// </summary>
        public uint RequestParseFile()
        {
            return DPPMWare.DppMWRequestProperty(ProcessHandle, thumbnailID);
        }

        /// <summary>
        /// Builds a one-element id array holding this thumbnailID and asks the engine to fire its
        /// property-changed callback for all categories. The array is released on every path.
        /// </summary>
        public uint RequestCallPropertyChangedCallback()
        {
            IntPtr outNumber64Array = IntPtr.Zero;
            uint err = DPPError.DPP_ERROR_GENERAL;

            err = DPPMWare.DppMWCreateNumber64Array(out outNumber64Array);
            // Each step runs only if the one before it succeeded, so err carries the first failure
            // back to the caller.
            if (DPPMWare.IsOK(err))
            {
                err = DPPMWare.DppMWAddNumber64ArrayItem(outNumber64Array, thumbnailID);
            }
            if (DPPMWare.IsOK(err))
            {
                err = DPPMWare.DppMWCallPropertyChangedCallback(ProcessHandle, outNumber64Array, DppMWCallImageChangedCallbackParam.AllRequestedImages);
            }
            // Released whether the callback request succeeded or not, because the array is a
            // temporary built only for this request.
            if (outNumber64Array != IntPtr.Zero)
            {
                DPPMWare.DppMWRelease(outNumber64Array);
                outNumber64Array = IntPtr.Zero;
            }

            return err;
        }

        /// <summary>
        /// Asks the engine to rebuild the property set for this image, and returns its result code
        /// unchanged.
        /// </summary>
        public uint RecreateProperty()
        {
            return DPPMWare.DppMWRecreateProperty(ProcessHandle, thumbnailID);
        }

        /// <summary>
        /// A zero handle or this object's own handle reads through this image's thumbnailID. Any
        /// other handle is read with thumbnail id 0.
        /// </summary>
        public uint GetPropertyDataWithID(IntPtr handle, uint inPropertyID, out DppRect outSize)
        {
            // Set to default first so that a failed read leaves the caller with an all-zero
            // rectangle.
            outSize = default(DppRect);
            // Marshal.SizeOf gives the unmanaged size of DppRect. It sets both the allocation and
            // the byte count the engine may write.
            int sizeNum = Marshal.SizeOf(typeof(DppRect));
            // The unmanaged buffer is freed in finally whether the read succeeds or fails.
            IntPtr outSizePtr = Marshal.AllocHGlobal(sizeNum);

            try
            {
                uint err = DPPError.DPP_ERROR_GENERAL;
                // GetImageFitRatio passes ProcessHandle here, so its read takes this branch and
                // uses this image's thumbnailID.
                if (handle == IntPtr.Zero || handle == ProcessHandle)
                {
                    err = DPPMWare.DppMWGetPropertyDataWithID(ProcessHandle, thumbnailID, inPropertyID, 0, sizeNum, outSizePtr);
                }
                else
                {
                    // A foreign handle is read at thumbnail id 0 rather than this image's id, so
                    // the result belongs to whatever object that handle addresses.
                    err = DPPMWare.DppMWGetPropertyDataWithID(handle, 0, inPropertyID, 0, sizeNum, outSizePtr);
                }
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // Copies the unmanaged bytes into a managed struct before finally frees the
                // buffer, so outSize never points at freed memory.
                outSize = (DppRect)Marshal.PtrToStructure(outSizePtr, typeof(DppRect));
            }
            finally
            {
                if (outSizePtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(outSizePtr);
                    outSizePtr = IntPtr.Zero;
                }
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Returns deep copies made under the lock, so callers can change them without touching
        /// shared state.
        /// </summary>
        public List<DSFAFFrameInfo> GetAFFrameInfo()
        {
            lock (afFrameLock)
            {
                // ConvertAll builds a new list, so adding or removing items in the result never
                // touches the stored list, and the Clone calls keep the items apart as well.
                return this.afFrameInfoList.ConvertAll((DSFAFFrameInfo af) => { return (DSFAFFrameInfo)af.Clone(); });
            }
        }

        /// <summary>
        /// Stores the caller's list itself, not a copy, so later changes the caller makes to it
        /// show through GetAFFrameInfo.
        /// </summary>
        internal void SetAFFrameInfo(List<DSFAFFrameInfo> afFrameInfoList)
        {

            lock (afFrameLock)
            {
                this.afFrameInfoList = afFrameInfoList;
            }
        }

        /// <summary>
        /// Returns the stored instance itself. The lock guards only the reference swap, not changes
        /// made through the returned object.
        /// </summary>
        public DSFUserSetImageCropInfo GetUserSetImageCropInfo()
        {
            lock (userSetImageCropInfoLock)
            {
                return this.userSetImageCropInfo;
            }
        }

        internal void SetUserSetImageCropInfo(DSFUserSetImageCropInfo userSetImageCropInfo)
        {
            lock (userSetImageCropInfoLock)
            {
                // Accepts null. GetThumbnailAreaFromUserSetImageCropInfo checks for null and
                // returns Rectangle.Empty in that case.
                this.userSetImageCropInfo = userSetImageCropInfo;
            }
        }

        /// <summary>
        /// Returns (number, name) pairs, taking the names and numbers from two parallel engine
        /// arrays by the same index. The count comes from the name array. Any failure returns early
        /// with a partial list, and both arrays are always released.
        /// </summary>
        public uint GetAdditionalWhiteBalances(out List<Tuple<uint, string>> additionalWhiteBalanceList)
        {
            // Created before any engine call, so even an immediate failure hands back an empty
            // list rather than null.
            additionalWhiteBalanceList = new List<Tuple<uint, string>>();

            // Both handles start at IntPtr.Zero, so finally releases only the arrays that were
            // actually created.
            IntPtr additionalWhiteBalanceNameArray = IntPtr.Zero;
            IntPtr additionalWhiteBalanceNoArray = IntPtr.Zero;
            try
            {
                uint err = DPPError.DPP_ERROR_GENERAL;
                err = DPPMWare.DppMWCreateStringArray(out additionalWhiteBalanceNameArray);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                err = DPPMWare.DppMWCreateNumberArray(out additionalWhiteBalanceNoArray);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // The engine fills both arrays in one call. Entry i of the name array is paired
                // with entry i of the number array.
                err = DPPMWare.DppMWGetAdditionalWhiteBalanceArray(ProcessHandle, thumbnailID, additionalWhiteBalanceNameArray, additionalWhiteBalanceNoArray);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                var arrayCount = 0;
                string wbName = string.Empty;
                uint wbNo = 0;
                // The count comes from the name array only, and the loop reads the number array at
                // the same indexes.
                err = DPPMWare.DppMWGetArrayCount(additionalWhiteBalanceNameArray, out arrayCount);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // For example, names [A, B] and numbers [5, 9] give [(5, A), (9, B)]. A failure at
                // index 1 returns with only (5, A) in the list.
                for (int arrayIndex = 0; arrayIndex < arrayCount; arrayIndex++)
                {
                    err = DPPMWare.DppMWCopyStringArrayItem(additionalWhiteBalanceNameArray, arrayIndex, out wbName);

                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }

                    // The number-array getter takes a uint index while the string-array copy takes
                    // an int, hence the cast.
                    err = DPPMWare.DppMWGetNumberArrayItem(additionalWhiteBalanceNoArray, (uint)arrayIndex, out wbNo);

                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }

                    additionalWhiteBalanceList.Add(Tuple.Create(wbNo, wbName));
                }

            }
            finally
            {
                if (additionalWhiteBalanceNameArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(additionalWhiteBalanceNameArray);
                    additionalWhiteBalanceNameArray = IntPtr.Zero;
                }
                if (additionalWhiteBalanceNoArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(additionalWhiteBalanceNoArray);
                    additionalWhiteBalanceNoArray = IntPtr.Zero;
                }
            }

            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Defaults to (DefaultAtCapturePictureStyleNo, "") and keeps that default outside
        /// creative-zone mode. Names are looked up only for numbers 0x21-0x23 and 0x87-0x88; other
        /// numbers are returned with an empty name.
        /// </summary>
        public uint GetPictureStyleAtCaptureInfo(out Tuple<uint, string> atCaptureInfo)
        {
            // Set before the mode check, so the non-creative-zone return and every early failure
            // all leave (0xF0, empty) in the out parameter.
            atCaptureInfo = Tuple.Create(DefaultAtCapturePictureStyleNo, string.Empty);

            // Returns success, not an error, so callers cannot tell "not creative zone" from a
            // successful default.
            if (!IsCreativeZoneMode)
            {
                return DPPError.DPP_ERROR_NONE;
            }

            var ret = DPPError.DPP_ERROR_NONE;
            var atCapturePictureStyleNo = (uint)0;
            var atCapturePictureStyleName = string.Empty;

            // The at-capture number comes from the DPP_MWPROP_SCND_SHOOTING_MODEL_INFO property,
            // not from the PictureStyle getter.
            ret = GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SCND_SHOOTING_MODEL_INFO, out atCapturePictureStyleNo);

            if (DPPMWare.IsError(ret))
            {
                return ret;
            }

            // The number itself also serves as the index into the slot-name array in the second
            // range.
            if (0x0021 <= atCapturePictureStyleNo && atCapturePictureStyleNo <= 0x0023)
            {
                // For 0x21-0x23, the name is read from the user-setting name property with no
                // index, unlike the indexed slot-name lookup below.
                ret = GetPropertyStringDataWithID((uint)(DppMWPropID.DPP_MWPROP_USER_SETTING_STYLE_NAME_ARRAYS), out atCapturePictureStyleName);
            }
            else if (0x0087 <= atCapturePictureStyleNo && atCapturePictureStyleNo <= 0x0088)
            {
                ret = GetPropertyStringDataWithID((uint)(DppMWPropID.DPP_MWPROP_PC_SLOT_NAMES_ARRAYS), (int)atCapturePictureStyleNo, out atCapturePictureStyleName);
            }
            else
            {
                atCapturePictureStyleName = string.Empty;
            }

            // A failed name lookup returns its error with the default tuple still in place, not
            // the number with an empty name.
            if (DPPMWare.IsError(ret))
            {
                return ret;
            }

            // For example, number 0x22 with name "X" returns (0x22, "X"). Number 0x10 returns
            // (0x10, "") with success, because it falls into the else branch.
            atCaptureInfo = Tuple.Create(atCapturePictureStyleNo, atCapturePictureStyleName);

            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Same parallel-array pattern as GetAdditionalWhiteBalances, for picture styles.
        /// </summary>
        public uint GetAdditionalPictureStyles(out List<Tuple<uint, string>> additionalPictureStyleList)
        {
            additionalPictureStyleList = new List<Tuple<uint, string>>();

            IntPtr additionalPictureStyleNameArray = IntPtr.Zero;
            IntPtr additionalPictureStyleNoArray = IntPtr.Zero;
            try
            {
                uint err = DPPError.DPP_ERROR_GENERAL;
                err = DPPMWare.DppMWCreateStringArray(out additionalPictureStyleNameArray);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                err = DPPMWare.DppMWCreateNumberArray(out additionalPictureStyleNoArray);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // As with white balances, the engine fills names and numbers together, and they
                // are paired by index in the loop below.
                err = DPPMWare.DppMWGetAdditionalPictureStyleArray(ProcessHandle, thumbnailID, additionalPictureStyleNameArray, additionalPictureStyleNoArray);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                var arrayCount = 0;
                string wbName = string.Empty;
                uint wbNo = 0;
                // The count is taken from the name array, so the number array is read at the same
                // indexes, up to that count.
                err = DPPMWare.DppMWGetArrayCount(additionalPictureStyleNameArray, out arrayCount);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                for (int arrayIndex = 0; arrayIndex < arrayCount; arrayIndex++)
                {
                    err = DPPMWare.DppMWCopyStringArrayItem(additionalPictureStyleNameArray, arrayIndex, out wbName);

                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }

                    err = DPPMWare.DppMWGetNumberArrayItem(additionalPictureStyleNoArray, (uint)arrayIndex, out wbNo);

                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }

                    additionalPictureStyleList.Add(Tuple.Create(wbNo, wbName));
                }

            }
            finally
            {
                if (additionalPictureStyleNameArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(additionalPictureStyleNameArray);
                    additionalPictureStyleNameArray = IntPtr.Zero;
                }
                if (additionalPictureStyleNoArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(additionalPictureStyleNoArray);
                    additionalPictureStyleNoArray = IntPtr.Zero;
                }
            }

            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Flags 0. Derived types override the protected form below to add set-property flags.
        /// </summary>
        public uint SetPictureStyleFile(string filePath)
        {
            return SetPictureStyleFile(filePath, 0);
        }

        /// <summary>
        /// Loads the style file first, then sets the picture style number to
        /// UserSettingPictureStyleNo. If the second step fails, the file stays applied but the
        /// number is left unchanged.
        /// </summary>
        protected virtual uint SetPictureStyleFile(string filePath, int setPropFlags)
        {
            if (DPPExtension.IsNullOrEmpty(filePath))
            {
                return DPPError.DPP_ERROR_PARAM;
            }
            uint err = DPPError.DPP_ERROR_GENERAL;

            // The same setPropFlags reach both the file load and the picture-style number write
            // that follows it.
            err = DPPMWare.DppMWSetPictureStyleFileEx(ProcessHandle, thumbnailID, setPropFlags, filePath);

            if (DPPMWare.IsError(err))
            {
                return err;
            }

            // Runs only after the file load succeeded, so 0xFF is never written for a style file
            // that was not applied.
            err = SetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_PICTURE_STYLE, setPropFlags, UserSettingPictureStyleNo, false);

            if (DPPMWare.IsError(err))
            {
                return err;
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Scales the panoramic rectangle down by fullview/panoramic width. For example, fullview
        /// 6000 and panoramic 1500 give ratio 4, so a rect at x=400 maps to x=100. A zero panoramic
        /// width leaves Rectangle.Empty but still reports success.
        /// </summary>
        public uint GetThumbnailArea(out Rectangle thumbnailArea)
        {
            // Set to Rectangle.Empty first, so a failed read or a zero width leaves an empty area.
            thumbnailArea = Rectangle.Empty;

            uint err = DPPError.DPP_ERROR_GENERAL;

            DppSize panoramicSize;
            panoramicSize = default(DppSize);
            // Three reads in a fixed order. The first failure returns its error, and the later
            // reads are skipped.
            err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_PANORAMIC_SIZE, out panoramicSize);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            DppSize fullviewSize;
            fullviewSize = default(DppSize);
            err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_FULLVIEW_SIZE, out fullviewSize);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            DppRect panoramicRect;
            panoramicRect = default(DppRect);
            err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_GEOMETRY_PANORAMIC_RECT, out panoramicRect);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            if (panoramicSize.width != 0)
            {
                double ratio = (double)fullviewSize.width / (double)panoramicSize.width;
                // A zero or negative fullview width makes the ratio non-positive, and the area
                // stays empty even though the method reports success.
                if (ratio > 0)
                {
                    // The int casts truncate toward zero. For example, x=401 with ratio 4 gives
                    // 100, not 100.25.
                    thumbnailArea = new Rectangle(
                        (int)(panoramicRect.point.x / ratio),
                        (int)(panoramicRect.point.y / ratio),
                        (int)(panoramicRect.size.width / ratio),
                        (int)(panoramicRect.size.height / ratio));
                }
            }

            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Uses the first AF frame entry only. It divides the display area by thumbnail/fullview
        /// width; for example, thumbnail 160 and fullview 6000 give ratio about 0.0267, so x=4 maps
        /// to x=150. Any empty size gives Rectangle.Empty.
        /// </summary>
        public Rectangle GetThumbnailAreaFromAFFrameInfo()
        {
            Rectangle thumbnailArea = Rectangle.Empty;

            // Works on a deep copy taken under the lock, so the sizes read below cannot change
            // partway through.
            var afInfoList = GetAFFrameInfo();
            // An empty list skips every step and returns Rectangle.Empty. Only entry 0 is used
            // when there are several.
            if (afInfoList != null && afInfoList.Count > 0)
            {
                if (!afInfoList[0].FullviewSize.IsEmpty)
                {
                    if (!afInfoList[0].ThumbnailSize.IsEmpty)
                    {
                        if (!afInfoList[0].ThumbnailDisplayArea.IsEmpty)
                        {
                            Size fullviewSize = afInfoList[0].FullviewSize;
                            Size thumbnailSize = afInfoList[0].ThumbnailSize;
                            Rectangle thumbnailDisplayArea = afInfoList[0].ThumbnailDisplayArea;

                            // Size.IsEmpty is true only when both dimensions are zero, so a size
                            // of 0x120 passes the check above and is stopped here.
                            if (fullviewSize.Width != 0)
                            {
                                // Dividing by thumbnail/fullview equals multiplying by
                                // fullview/thumbnail width. The width ratio alone is used for both
                                // axes, unlike the per-axis crop version below.
                                double ratio = (double)thumbnailSize.Width / (double)fullviewSize.Width;
                                if (ratio > 0)
                                {
                                    thumbnailArea = new Rectangle(
                                       (int)(thumbnailDisplayArea.X / ratio),
                                       (int)(thumbnailDisplayArea.Y / ratio),
                                       (int)(thumbnailDisplayArea.Width / ratio),
                                       (int)(thumbnailDisplayArea.Height / ratio));
                                }
                            }
                        }
                    }
                }
            }

            return thumbnailArea;
        }

        /// <summary>
        /// Scales each axis on its own by fullview/thumbnail. For example, 6000x4000 over 160x120
        /// gives 37.5 and about 33.3, so (4,3) maps to (150,100).
        /// </summary>
        public Rectangle GetThumbnailAreaFromUserSetImageCropInfo()
        {
            Rectangle thumbnailArea = Rectangle.Empty;

            // Returns the stored instance, not a copy, and its fields are then read here without
            // holding the lock.
            var userSetImageCropInfo = GetUserSetImageCropInfo();
            if (userSetImageCropInfo != null)
            {
                if (!userSetImageCropInfo.FullviewSize.IsEmpty)
                {
                    if (!userSetImageCropInfo.ThumbnailSize.IsEmpty)
                    {
                        if (!userSetImageCropInfo.ThumbnailDisplayArea.IsEmpty)
                        {
                            Size fullviewSize = userSetImageCropInfo.FullviewSize;
                            Size thumbnailSize = userSetImageCropInfo.ThumbnailSize;
                            Rectangle thumbnailDisplayArea = userSetImageCropInfo.ThumbnailDisplayArea;

                            // Both thumbnail dimensions are checked because each axis gets its own
                            // ratio. Size.IsEmpty alone would let a 0x120 thumbnail through to a
                            // division by zero width.
                            if ((thumbnailSize.Width != 0) &&
                                (thumbnailSize.Height != 0))
                            {
                                double fullviewRatioW = (double)fullviewSize.Width / (double)thumbnailSize.Width;
                                double fullviewRatioH = (double)fullviewSize.Height / (double)thumbnailSize.Height;
                                thumbnailArea = new Rectangle(
                                   (int)(thumbnailDisplayArea.X * fullviewRatioW),
                                   (int)(thumbnailDisplayArea.Y * fullviewRatioH),
                                   (int)(thumbnailDisplayArea.Width * fullviewRatioW),
                                   (int)(thumbnailDisplayArea.Height * fullviewRatioH));
                            }
                        }
                    }
                }
            }

            return thumbnailArea;
        }

        /// <summary>
        /// Only a flag of exactly 1 enables the action; errors and other values disable it.
        /// </summary>
        public bool CanClickWhiteBalance()
        {
            uint enableFlag = 0;
            var ret = DPPMWare.DppMWCanClickWhiteBalance(ProcessHandle, thumbnailID, out enableFlag);

            if (DPPMWare.IsError(ret))
            {
                return false;
            }

            // For example, flag 1 gives true, while flag 0 or 2 gives false.
            return enableFlag == 1;
        }

        /// <summary>
        /// Converts the click to image coordinates, then asks the engine for a white-balance recipe
        /// taken from the preview or full image. The engine recipe is released on failure.
        /// </summary>
        public uint GetClickWhiteBalanceRecipe(Point clickPoint, bool isPreview, out DSFRecipe recipe)
        {
            recipe = null;
            uint err = DPPError.DPP_ERROR_GENERAL;
            IntPtr pOutRecipe = IntPtr.Zero;
            try
            {
                err = DPPMWare.DppMWCreateRecipe(out pOutRecipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                DppPoint imagePoint = default(DppPoint);
                // Conversion runs after the recipe is created, so a conversion failure sets err to
                // an error and the finally block releases the recipe.
                err = this.ConvertClickPointToDppPoint(clickPoint, isPreview, out imagePoint);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // isPreview picks both the coordinate conversion above and the image source here,
                // which keeps the point and the source in the same space.
                err = DPPMWare.DppMWGetClickWhiteBalanceRecipe(ProcessHandle, thumbnailID, imagePoint, (isPreview ? DppImageSource.Preview : DppImageSource.FullView), pOutRecipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                err = DSFRecipe.Create(pOutRecipe, out recipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (DPPMWare.IsError(err))
                {
                    if (pOutRecipe != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(pOutRecipe);
                        pOutRecipe = IntPtr.Zero;
                    }
                }
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Same exactly-1 rule as CanClickWhiteBalance. An engine error also gives false.
        /// </summary>
        public bool CanClickRGBGamma()
        {
            uint enableFlag = 0;
            var ret = DPPMWare.DppMWCanClickRGBGamma(ProcessHandle, thumbnailID, out enableFlag);

            if (DPPMWare.IsError(ret))
            {
                return false;
            }

            return enableFlag == 1;
        }

        public uint GetClickRGBGammaRecipe(DSFClickType clickType, Point clickPoint, bool isPreview, out DSFRecipe recipe)
        {
            // Follows the same create, convert, fetch and wrap sequence, with the same
            // release-on-error rule, as GetClickWhiteBalanceRecipe, and adds a luminance type.
            recipe = null;
            uint err = DPPError.DPP_ERROR_GENERAL;
            IntPtr pOutRecipe = IntPtr.Zero;
            try
            {
                err = DPPMWare.DppMWCreateRecipe(out pOutRecipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                DppPoint imagePoint = default(DppPoint);
                err = this.ConvertClickPointToDppPoint(clickPoint, isPreview, out imagePoint);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // Gray maps to middle luminance and Shadow to shadow; every other click type, not
                // just highlight, maps to highlight.
                DppLuminanceType luminanceType = (clickType == DSFClickType.Gray ? DppLuminanceType.Gray : (clickType == DSFClickType.Shadow ? DppLuminanceType.Shadow : DppLuminanceType.Hilight));
                // The luminance type and image source go to the engine along with the converted
                // point, and the engine fills pOutRecipe.
                err = DPPMWare.DppMWGetClickRGBGammaRecipe(ProcessHandle, thumbnailID, imagePoint, luminanceType, (isPreview ? DppImageSource.Preview : DppImageSource.FullView), pOutRecipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                err = DSFRecipe.Create(pOutRecipe, out recipe);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (DPPMWare.IsError(err))
                {
                    if (pOutRecipe != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(pOutRecipe);
                        pOutRecipe = IntPtr.Zero;
                    }
                }
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Preview clicks pass through unchanged. Full-image clicks scale by fullview/panoramic
        /// width; for example, 6000/1500 = 4 turns (100,50) into (400,200).
        /// </summary>
        private uint ConvertClickPointToDppPoint(Point clickPoint, bool isPreview, out DppPoint dppPoint)
        {
            // The click is copied first, so the preview path and the zero-width path both return
            // it unchanged.
            dppPoint.x = clickPoint.X;
            dppPoint.y = clickPoint.Y;
            if (isPreview)
            {
                return DPPError.DPP_ERROR_NONE;
            }
            uint err = DPPError.DPP_ERROR_GENERAL;
            try
            {
                DppSize panoramicSize;
                panoramicSize = default(DppSize);
                err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_PANORAMIC_SIZE, out panoramicSize);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                DppSize fullviewSize;
                fullviewSize = default(DppSize);
                err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_FULLVIEW_SIZE, out fullviewSize);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // A zero panoramic width skips scaling, so the point stays as clicked and the
                // method still reports success.
                if (panoramicSize.width != 0)
                {
                    double ratio = (double)fullviewSize.width / (double)panoramicSize.width;
                    if (ratio > 0)
                    {
                        // For example, a ratio of 6000/1600 = 3.75 turns x=101 into 378.75, and
                        // the Int32 cast truncates that to 378.
                        dppPoint.x = (Int32)((float)dppPoint.x * ratio);
                        dppPoint.y = (Int32)((float)dppPoint.y * ratio);
                    }
                }
            }
            finally
            {
                // On failure the point is reset to (0,0).
                if (DPPMWare.IsError(err))
                {
                    dppPoint.x = 0;
                    dppPoint.y = 0;
                }
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Fits inSize to the crop rectangle and reports the fitted size and ratio. An empty crop
        /// keeps Size.Empty and ratio 1.0 with success.
        /// </summary>
        public uint GetImageFitRatio(Size inSize, out Size outSize, out double outRatio)
        {
            // Defaults cover the empty-crop case: Size.Empty and a ratio of 1.0 reach the caller
            // with success.
            outSize = Size.Empty;
            outRatio = 1.0;

            uint err = DPPError.DPP_ERROR_GENERAL;

            DppRect panoramicRect;
            panoramicRect = default(DppRect);
            // Passing ProcessHandle makes the DppRect overload use this image's thumbnailID for
            // the crop rectangle read.
            err = GetPropertyDataWithID(ProcessHandle, (uint)DppMWPropID.DPP_MWPROP_IMAGE_CROP_RECT, out panoramicRect);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            if (!panoramicRect.size.IsEmpty())
            {
                DppRect resultRect;
                // inSize is the view and the crop size is the image, the same argument order
                // CalculateImageFitRect uses. outRatio goes by ref starting at 1.0, so the
                // engine's ratio replaces it.
                err = DPPMWare.DppMWCalculateImageFitRect(new DppSize { width = inSize.Width, height = inSize.Height }, panoramicRect.size, out resultRect, ref outRatio);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // Only the fitted size is kept. The fitted rectangle's position is dropped.
                outSize = new Size(resultRect.size.width, resultRect.size.height);
            }
            return DPPError.DPP_ERROR_NONE;
        }

        public uint CalculateImageFitRect(Size inViewSize, Size inImageSize, out Rectangle outImageRect, out double outRatio)
        {
            outImageRect = Rectangle.Empty;
            // Unlike GetImageFitRatio, the ratio starts at 0.0 here and is copied out only when
            // the engine call succeeds.
            outRatio = 0.0;

            DppRect imageRect;
            imageRect = default(DppRect);
            double ratio = 0.0;
            // ConvertToDppSize and ConvertToRectangle convert between System.Drawing types and
            // engine types, and the local ratio stands in as the ref target.
            uint err = DPPMWare.DppMWCalculateImageFitRect(inViewSize.ConvertToDppSize(), inImageSize.ConvertToDppSize(), out imageRect, ref ratio);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            outImageRect = imageRect.ConvertToRectangle();
            outRatio = ratio;
            return DPPError.DPP_ERROR_NONE;
        }

        public uint EstimateFileSize(DppImageType inDstImageType, Size inDstSize, out UInt64 outFileSize)
        {
            outFileSize = 0;
            UInt64 fileSize = 0;
            // The estimate depends only on output type and size. No process handle or thumbnail id
            // is passed.
            uint err = DPPMWare.DppMWEstimateFileSize(inDstImageType, inDstSize.ConvertToDppSize(), ref fileSize);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            outFileSize = fileSize;
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Sends the tab id to the engine for this image, and returns the engine result unchanged.
        /// </summary>
        public uint SetupToolPaletteTabSettings(DppToolPaletteTabID inTabID)
        {
            return DPPMWare.DppMWSetupToolPaletteTabSettings(ProcessHandle, thumbnailID, inTabID);
        }

        /// <summary>
        /// Items the engine fails to copy are skipped, not treated as errors, so the list may be
        /// shorter than the engine array.
        /// </summary>
        public uint GetSimpleExifInfo(out List<string> simpleExifInfo)
        {
            simpleExifInfo = new List<string>();

            IntPtr simpleExifInfoArray = IntPtr.Zero;
            try
            {
                uint err = DPPError.DPP_ERROR_GENERAL;
                err = DPPMWare.DppMWCreateStringArray(out simpleExifInfoArray);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                err = DPPMWare.DppMWGetSimpleExifStringArrayWithID(ProcessHandle, thumbnailID, simpleExifInfoArray);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                var arrayCount = 0;
                err = DPPMWare.DppMWGetArrayCount(simpleExifInfoArray, out arrayCount);

                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // The loop runs to the engine's count even after a failed copy. Each failure only
                // skips its own item.
                for (int arrayIndex = 0; arrayIndex < arrayCount; arrayIndex++)
                {
                    string infoItem = string.Empty;
                    err = DPPMWare.DppMWCopyStringArrayItem(simpleExifInfoArray, arrayIndex, out infoItem);

                    if (DPPMWare.IsError(err))
                    {
                        continue;
                    }

                    simpleExifInfo.Add(infoItem);
                }

            }
            finally
            {
                if (simpleExifInfoArray != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(simpleExifInfoArray);
                    simpleExifInfoArray = IntPtr.Zero;
                }
            }

            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Each requested id adds a (id, name, value) tuple, with value null when it could not be
        /// read. Ids at or above the multi mask are handled only for FMLINFO; other such ids are
        /// left out. Errors never fail the whole call.
        /// </summary>
        public uint GetExifString(List<UInt32> exifIdList, out List<Tuple<uint, string, string>> exifPropStringList)
        {
            exifPropStringList = new List<Tuple<uint, string, string>>();

            // A zero handle returns DPP_ERROR_MIDDLEWARE with an empty list before any id is read.
            if (ProcessHandle == IntPtr.Zero)
            {
                return DPPError.DPP_ERROR_MIDDLEWARE;
            }

            uint err = DPPError.DPP_ERROR_GENERAL;
            // Errors inside the loop affect only their own id. Once the handle check passes, the
            // method returns success.
            for (int i = 0; i < exifIdList.Count; i++)
            {
                // Each iteration owns at most one string array at a time, and the finally at the
                // end of the iteration releases it.
                IntPtr stringList = IntPtr.Zero;
                try
                {
                    // The string array holds the item name at index 0 and its value at index 1.
                    if (exifIdList[i] < DSFUtility.DSF_MWCMN_EXIF_MULTI_MASK)
                    {
                        err = DSFUtility.CreateStringArray(out stringList);
                        if (DPPMWare.IsOK(err))
                        {
                            err = DPPMWare.DppMWGetExifStringWithID(ProcessHandle, thumbnailID, exifIdList[i], stringList);
                        }

                        if (DPPMWare.IsOK(err))
                        {
                            string itemName = String.Empty;
                            // If the name copy fails, nothing is added for this id. If only the
                            // value copy fails, the entry keeps its name with a null value.
                            err = DSFUtility.CopyStringArrayItem(stringList, 0, out itemName);
                            if (DPPMWare.IsOK(err))
                            {
                                string itemValue = String.Empty;
                                err = DSFUtility.CopyStringArrayItem(stringList, 1, out itemValue);
                                if (DPPMWare.IsOK(err))
                                {
                                    exifPropStringList.Add(Tuple.Create(exifIdList[i], itemName, itemValue));
                                }
                                else
                                {
                                    exifPropStringList.Add(Tuple.Create(exifIdList[i], itemName, (string) null));
                                }
                            }
                        }
                        else
                        {
                            string itemName = string.Empty;
                            // This is reached when the array cannot be created or filled. The
                            // label comes from DSFUtility.GetExifItemName, the value is null, and
                            // if that lookup also fails the id is left out.
                            err = DSFUtility.GetExifItemName(exifIdList[i], out itemName);
                            if (DPPMWare.IsOK(err))
                            {
                                exifPropStringList.Add(Tuple.Create(exifIdList[i], itemName, (string) null));
                            }
                        }
                    }
                    else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_MULTI_FMLINFO)
                    {
                        // Ids at or above the multi mask other than FMLINFO match neither branch,
                        // so they add nothing to the output list.
                        List<uint> exifIdMultiList = null;
                        // Always true inside this branch, so the three-item list (exposure, F
                        // number, ISO) is always used.
                        if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_MULTI_FMLINFO)
                        {
                            exifIdMultiList = new List<uint> { DSFUtility.DSF_MWCMN_EXIF_EXPOSURE_TIME, DSFUtility.DSF_MWCMN_EXIF_F_NUMBERED, DSFUtility.DSF_MWCMN_EXIF_ISO_SPEED };
                        }
                        else
                        {
                            exifIdMultiList = new List<uint> { DSFUtility.DSF_MWCMN_EXIF_EXPOSURE_TIME, DSFUtility.DSF_MWCMN_EXIF_F_NUMBERED };
                        }

                        Int32 exifIdCount = exifIdMultiList.Count;
                        string fmlInfo = string.Empty;
                        // Reset to success so the first pass can create its array. From then on, a
                        // failure blocks every later step in the loop.
                        err = DPPError.DPP_ERROR_NONE;

                        for (Int32 j = 0; j < exifIdCount; j++)
                        {
                            if (stringList != IntPtr.Zero)
                            {
                                DPPMWare.DppMWRelease(stringList);
                            }
                            stringList = IntPtr.Zero;
                            // The chain stops at the first failure; later items are skipped and
                            // the whole entry gets a null value. Each earlier array is released at
                            // the start of the next pass, and the last one in finally.
                            if (DPPMWare.IsOK(err))
                            {
                                err = DSFUtility.CreateStringArray(out stringList);
                            }

                            if (DPPMWare.IsOK(err))
                            {
                                err = DPPMWare.DppMWGetExifStringWithID(ProcessHandle, thumbnailID, exifIdMultiList[j], stringList);
                            }

                            if (DPPMWare.IsOK(err))
                            {
                                string itemValue = String.Empty;
                                err = DSFUtility.CopyStringArrayItem(stringList, 1, out itemValue);
                                if (DPPMWare.IsOK(err))
                                {
                                    if (exifIdMultiList[j] == DSFUtility.DSF_MWCMN_EXIF_F_NUMBERED)
                                    {
                                        // The F prefix comes before the value. The exposure time
                                        // value is added as returned, with no prefix.
                                        fmlInfo += "F";
                                    }
                                    else if (exifIdMultiList[j] == DSFUtility.DSF_MWCMN_EXIF_ISO_SPEED)
                                    {
                                        fmlInfo += "ISO";
                                        // Keeps only the digits of the ISO value, so "ISO 400"
                                        // joins as "ISO400"; a result looks like "1/125 F5.6
                                        // ISO400".
                                        Regex regex = new Regex("[^0-9]");
                                        itemValue = regex.Replace(itemValue, "");
                                    }
                                    fmlInfo += itemValue;
                                    // Every item but the last gets a trailing space, based on its
                                    // position in the three-item list.
                                    if (j < exifIdCount - 1)
                                    {
                                        fmlInfo += " ";
                                    }
                                }
                            }
                        }

                        if (DPPMWare.IsOK(err))
                        {
                            // The combined entry has an empty label, so callers get only the
                            // joined value string.
                            exifPropStringList.Add(Tuple.Create(exifIdList[i], "", fmlInfo));
                        }
                        else
                        {
                            var itemName = string.Empty;
                            exifPropStringList.Add(Tuple.Create(exifIdList[i], itemName, (string) null));
                        }
                    }
                }
                finally
                {
                    if (stringList != IntPtr.Zero)
                    {
                        DPPMWare.DppMWRelease(stringList);
                        stringList = IntPtr.Zero;
                    }
                }
            }

            return DPPError.DPP_ERROR_NONE;
        }

        public uint GetRawHistogram(uint histogramWidth, out double[] histogram)
        {
            // Allocates a buffer of histogramWidth elements for the engine to fill. A width of 0
            // gives an empty array.
            histogram = new double[histogramWidth];
            // The engine writes into the managed array passed here, and its result code is
            // returned as is.
            return DPPMWare.DppMWCalculateRawHistogram(ProcessHandle, thumbnailID, histogramWidth, histogram);
        }

        /// <summary>
        /// Reads the develop-side gamma info and converts it for display. When syncMode is set, the
        /// conversion runs in sync mode, which is always left in finally.
        /// </summary>
        public uint GetDispRawGammaInfo(bool syncMode, out DppDispRawGammaInfo dispRawGammaInfo)
        {
            dispRawGammaInfo = default(DppDispRawGammaInfo);
            uint err = DPPError.DPP_ERROR_GENERAL;
            DppRawGammaInfo outRawGammaInfo;
            outRawGammaInfo = default(DppRawGammaInfo);
            // The develop-side gamma is read before sync mode. A failure here returns without
            // entering or leaving sync mode.
            err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_GAMMA_ADJUSTMENT_VALUE, out outRawGammaInfo);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            try
            {
                if (syncMode)
                {
                    // This calls the same engine function, with the same arguments, as
                    // EnterGetPropertySyncMode.
                    err = DPPMWare.DppMWEnterGetPropertySyncMode(ProcessHandle, thumbnailID);
                    if (DPPMWare.IsError(err))
                    {
                        return err;
                    }
                }
                err = DPPMWare.DppMWConvertRawGammaInfoToDisplay(ProcessHandle, thumbnailID, outRawGammaInfo, out dispRawGammaInfo);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                if (syncMode)
                {
                    // The Leave result is ignored, so the caller sees only the Enter error, the
                    // conversion error, or success.
                    DPPMWare.DppMWLeaveGetPropertySyncMode(ProcessHandle, thumbnailID);
                }
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Converts display gamma, with the one changed parameter, back to develop form and stores
        /// it.
        /// </summary>
        public uint SetRawGammaValue(DppDispRawGammaInfo dispRawGammaInfo, DppRawGammaParam changedParam, double modifiedValue, bool isLinkMid, bool isPropertyChanging)
        {
            uint err = DPPError.DPP_ERROR_GENERAL;
            DppRawGammaInfo outRawGammaInfo;
            outRawGammaInfo = default(DppRawGammaInfo);
            // dispRawGammaInfo is a by-value parameter, so the ref pass lets the engine change
            // only this method's copy, never the caller's struct.
            err = DPPMWare.DppMWConvertRawGammaInfoToDevelop(ProcessHandle, thumbnailID, changedParam, modifiedValue, isLinkMid, ref dispRawGammaInfo, out outRawGammaInfo);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            // isPropertyChanging is forwarded to the setter, so the write can be flagged as
            // intermediate in the same way SetRecipe does.
            err = SetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_GAMMA_ADJUSTMENT_VALUE, outRawGammaInfo, isPropertyChanging);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            return DPPError.DPP_ERROR_NONE;
        }


        /// <summary>
        /// Flags 0. The protected overload takes the flags, as the other wrappers do.
        /// </summary>
        public uint CropRotateClearCropInfo()
        {
            return CropRotateClearCropInfo(0);
        }

        protected virtual uint CropRotateClearCropInfo(int setPropFlags)
        {
            return DPPMWare.DppMWCropRotateClearCropInfoEx(ProcessHandle, thumbnailID, setPropFlags);
        }

        /// <summary>
        /// Maps the engine extension type to DSFFileType. Unmatched types give Unknown, and errors
        /// leave Invalid.
        /// </summary>
        protected uint GetFileType(IntPtr processHandle, UInt64 thumbnailID, out DSFFileType fileType)
        {
            // Starts at Invalid, so a failed engine call reports Invalid along with the error
            // code.
            fileType = DSFFileType.Invalid;
            string fileTypeStr = string.Empty;
            UInt64 extensionType = 0;

            // Same path-and-extension call as GetFullName. Here only the extension type is kept
            // and the path is dropped.
            var ret = DPPMWare.DppMWThumbnailProcessGetThumbnailPathAndExtensionTypeWithID(processHandle, thumbnailID, ThumbnailPathBufferLength, out fileTypeStr, out extensionType);

            if (DPPMWare.IsError(ret))
            {
                return ret;
            }

            // A nested conditional maps nine engine extension types, and any other value reaches
            // the final branch, which yields DSFFileType.Invalid.
            fileType = (extensionType == (ulong) DppExtensionType.DPP_MWPROC_TYPE_CR2 ? DSFFileType.Cr2 :
                                        (extensionType == (ulong) DppExtensionType.DPP_MWPROC_TYPE_CR3 ? DSFFileType.Cr3 :
                                        (extensionType == (ulong) DppExtensionType.DPP_MWPROC_TYPE_CRW ? DSFFileType.Crw :
                                        (extensionType == (ulong) DppExtensionType.DPP_MWPROC_TYPE_JPEG ? DSFFileType.Jpeg :
                                        (extensionType == (ulong) DppExtensionType.DPP_MWPROC_TYPE_HEIF ? DSFFileType.Heif :
                                        (extensionType == (ulong) DppExtensionType.DPP_MWPROC_TYPE_CRM ? DSFFileType.Crm :
                                        (extensionType == (ulong) DppExtensionType.DPP_MWPROC_TYPE_MOV ? DSFFileType.Mov :
                                        (extensionType == (ulong) DppExtensionType.DPP_MWPROC_TYPE_TIFF ? DSFFileType.Tiff :
                                        (extensionType == (ulong) DppExtensionType.DPP_MWPROC_TYPE_MP4 ? DSFFileType.Mp4 :
                                                DSFFileType.Invalid)))))))));

            return DPPError.DPP_ERROR_NONE;
        }
        /// <summary>
        /// Each Enter must be paired with a Leave. GetRecipe and GetFileRecipe make the Leave call
        /// in finally.
        /// </summary>
        public uint EnterGetPropertySyncMode()
        {
            return DPPMWare.DppMWEnterGetPropertySyncMode(ProcessHandle, thumbnailID);
        }

        /// <summary>
        /// GetRecipe and GetFileRecipe take this result as their err after the inner block, so a
        /// Leave failure turns into their return value.
        /// </summary>
        public uint LeaveGetPropertySyncMode()
        {
            return DPPMWare.DppMWLeaveGetPropertySyncMode(ProcessHandle, thumbnailID);
        }

        /// <summary>
        /// Builds one (label, value) pair per requested id, in order. Combined ids join only their
        /// non-empty parts with spaces. Unknown ids and empty values show the placeholder resource,
        /// so every id yields an entry.
        /// </summary>
        public uint GetExifInfoEx(List<UInt32> exifIdList, out List<KeyValuePair<string, string>> exifInfoList, DSFImage image = null)
        {
            // A new list on every call. Entries follow the order of exifIdList, including
            // duplicate ids.
            exifInfoList = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < exifIdList.Count; i++)
            {
                string exifName = string.Empty;
                string exifValue = string.Empty;
                if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_FILE_NAME)
                {
                    exifName = Resources.LOCAL0938;
                    // The optional image supplies only the file name. Every other entry is read
                    // from this object.
                    if (image == null)
                    {
                        exifValue = GetFileName();
                    }
                    else
                    {
                        exifValue = image.GetFileName();
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_MODEL_NAME)
                {
                    exifName = Resources.LOCAL0944;
                    var modelName = GetModelName();
                    // GetModelName is empty both for unsupported files and on error, and either
                    // case shows the placeholder.
                    if (modelName.Length == 0)
                    {
                        modelName = Resources.LOCAL0782;
                    }
                    exifValue = modelName;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_OWNER_NAME)
                {
                    exifName = Resources.LOCAL1325;
                    var ownerName = GetOwnerNameString();
                    if (ownerName.Length == 0)
                    {
                        ownerName = Resources.LOCAL0782;
                    }
                    exifValue = ownerName;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_MODEL_OWNER)
                {
                    exifName = Resources.LOCAL1330;
                    var modelName = GetModelName();
                    var ownerName = GetOwnerNameString();
                    // For example, model "A" with owner "B" gives "A B". When only one of them is
                    // present, it is shown on its own.
                    if (modelName.Length != 0 && ownerName.Length != 0)
                    {
                        exifValue = modelName + " " + ownerName;
                    }
                    else if (modelName.Length != 0 && ownerName.Length == 0)
                    {
                        exifValue = modelName;
                    }
                    else if (modelName.Length == 0 && ownerName.Length != 0)
                    {
                        exifValue = ownerName;
                    }
                    else
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_PHOTOGRAPHING_DATE_TIME)
                {
                    exifName = Resources.LOCAL0941;
                    // No placeholder is set here, so an empty date is caught by the final guard
                    // below.
                    exifValue = GetPhotoDateString();
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_CHECKMARK)
                {
                    exifName = Resources.LOCAL0942;
                    var checkmarkString = GetCheckmarkStringEx();
                    // LOCAL0547 is what GetCheckmarkStringEx returns for values outside 1-5, so
                    // "no checkmark" shows the placeholder.
                    if (checkmarkString == Resources.LOCAL0547)
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                    else
                    {
                        exifValue = checkmarkString;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_RATING)
                {
                    exifName = Resources.LOCAL0943;
                    var rating = GetRatingString();
                    // LOCAL0967 is index 0 of the rating table, so a zero rating shows the
                    // placeholder.
                    if (rating == Resources.LOCAL0967)
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                    else
                    {
                        exifValue = rating;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_CHECKMARK_RATING)
                {
                    exifName = Resources.LOCAL1329;
                    var checkmarkString = GetCheckmarkStringEx();
                    var rating = GetRatingString();
                    // Blanked so the joining below treats a missing checkmark or a zero rating as
                    // an empty part.
                    if (checkmarkString == Resources.LOCAL0547)
                    {
                        checkmarkString = "";
                    }
                    if (rating == Resources.LOCAL0967)
                    {
                        rating = "";
                    }
                    if (checkmarkString.Length != 0 && rating.Length != 0)
                    {
                        exifValue = checkmarkString + " " + rating;
                    }
                    else if (checkmarkString.Length != 0 && rating.Length == 0)
                    {
                        exifValue = checkmarkString;
                    }
                    else if (checkmarkString.Length == 0 && rating.Length != 0)
                    {
                        exifValue = rating;
                    }
                    else
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_SHUTTER_SPEED)
                {
                    exifName = Resources.LOCAL0947;
                    exifValue = GetShutterSpeedValueCaption();
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_APERTURE_VALUE)
                {
                    exifName = Resources.LOCAL0948;
                    exifValue = DSFImage.CustomizeStringForAv(GetApertureValueCaption());
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_FML_INFO)
                {
                    exifName = Resources.LOCAL1350;
                    var shutterSpeed = GetShutterSpeedValueCaption();
                    var aperture = DSFImage.CustomizeStringForAv(GetApertureValueCaption());
                    // Shutter speed is read first but aperture comes first in the text. For
                    // example, shutter "1/125" and aperture "F5.6" give "F5.6 1/125".
                    if (shutterSpeed.Length != 0 && aperture.Length != 0)
                    {
                        exifValue = aperture + " " + shutterSpeed;
                    }
                    else if (shutterSpeed.Length != 0 && aperture.Length == 0)
                    {
                        exifValue = shutterSpeed;
                    }
                    else if (shutterSpeed.Length == 0 && aperture.Length != 0)
                    {
                        exifValue = aperture;
                    }
                    else
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_ISO_SPEED)
                {
                    exifName = Resources.LOCAL0946;
                    var isoSpeed = DSFImage.CustomizeStringForISO(GetISOSpeedString());
                    // A customised value of "0" counts as missing, just as an empty string does.
                    if (isoSpeed.Length == 0 || isoSpeed == "0")
                    {
                        isoSpeed = Resources.LOCAL0782;
                    }
                    exifValue = isoSpeed;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_ISO_SPEED_RATINGS)
                {
                    exifName = Resources.LOCAL0946;
                    var isoRatings = GetISOSpeedRatings();
                    // GetISOSpeedRatings returns 0 on error. If customising that leaves "0", the
                    // placeholder is shown.
                    var isoSpeedRatings = DSFImage.CustomizeStringForISO(isoRatings.ToString());
                    if (isoSpeedRatings.Length == 0 || isoSpeedRatings == "0")
                    {
                        isoSpeedRatings = Resources.LOCAL0782;
                    }
                    exifValue = isoSpeedRatings;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_SHOOTING_MODE)
                {
                    exifName = Resources.LOCAL1326;
                    var shootingMode = GetShootingModeString();
                    if (shootingMode.Length == 0)
                    {
                        shootingMode = Resources.LOCAL0782;
                    }
                    exifValue = shootingMode;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_METERING_MODE)
                {
                    exifName = Resources.LOCAL1327;
                    var meteringMode = GetMeteringModeString();
                    if (meteringMode.Length == 0)
                    {
                        meteringMode = Resources.LOCAL0782;
                    }
                    exifValue = meteringMode;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_SHOOTING_MODEL_METERING_MODE)
                {
                    exifName = Resources.LOCAL1328;
                    var shootingMode = GetShootingModeString();
                    var meteringMode = GetMeteringModeString();
                    if (shootingMode.Length != 0 && meteringMode.Length != 0)
                    {
                        exifValue = shootingMode + " " + meteringMode;
                    }
                    else if (shootingMode.Length != 0 && meteringMode.Length == 0)
                    {
                        exifValue = shootingMode;
                    }
                    else if (shootingMode.Length == 0 && meteringMode.Length != 0)
                    {
                        exifValue = meteringMode;
                    }
                    else
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_FILE_TYPE)
                {
                    exifName = Resources.LOCAL0940;
                    var fileType = GetFileTypeString();
                    if (fileType.Length == 0)
                    {
                        fileType = Resources.LOCAL0782;
                    }
                    exifValue = fileType;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_LENS_NAME)
                {
                    exifName = Resources.LOCAL0945;
                    // No placeholder is set here, so an empty lens name reaches the final guard.
                    exifValue = GetLensName();
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_FOCAL_LENGTH)
                {
                    exifName = Resources.LOCAL0949;
                    exifValue = GetFocalLengthCaption();
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_LENS_NAME_FOCAL_INFO)
                {
                    exifName = Resources.LOCAL1349;
                    var lensName = GetLensName();
                    var focalLength = GetFocalLengthCaption();
                    if (lensName.Length != 0 && focalLength.Length != 0)
                    {
                        // For example, lens "L" and focal length "50mm" give "L (50mm)". A focal
                        // length alone gives "(50mm)".
                        exifValue = lensName + @" (" + focalLength + @")";
                    }
                    else if (lensName.Length != 0 && focalLength.Length == 0)
                    {
                        exifValue = lensName;
                    }
                    else if (lensName.Length == 0 && focalLength.Length != 0)
                    {
                        exifValue = @"(" + focalLength + @")";
                    }
                    else
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_FULLVIEW_SIZE_AT_CAPTURED)
                {
                    exifName = Resources.LOCAL0956;
                    exifValue = GetFullviewSizeAtCapturedCaption();
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_RAW_FILE_KIND_DISPLAY_CHAR)
                {
                    exifName = Resources.LOCAL1332;
                    var rawKind = GetRawKindString();
                    if (rawKind.Length == 0)
                    {
                        rawKind = Resources.LOCAL0782;
                    }
                    exifValue = rawKind;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_FILE_SIZE)
                {
                    exifName = Resources.LOCAL0939;
                    var fileSize = GetFileSizeString();
                    if (fileSize.Length == 0)
                    {
                        fileSize = Resources.LOCAL0782;
                    }
                    exifValue = fileSize;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_FULLVIEW_SIZE_AT_CAPTURED_RAW_INFO)
                {
                    exifName = Resources.LOCAL1351;
                    var fullviewSizeAtCaptured = GetFullviewSizeAtCapturedCaption();
                    var rawKind = GetRawKindString();
                    if (rawKind.Length != 0 && fullviewSizeAtCaptured.Length != 0)
                    {
                        // The size caption comes before the raw kind in the text, although raw
                        // kind is tested first in the conditions.
                        exifValue = fullviewSizeAtCaptured + " " + rawKind;
                    }
                    else if (rawKind.Length != 0 && fullviewSizeAtCaptured.Length == 0)
                    {
                        exifValue = rawKind;
                    }
                    else if (rawKind.Length == 0 && fullviewSizeAtCaptured.Length != 0)
                    {
                        exifValue = fullviewSizeAtCaptured;
                    }
                    else
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_FULLVIEW_SIZE_AT_CAPTURED_RAW_INFO_FILE_SIZE)
                {
                    exifName = Resources.LOCAL1352;
                    var fullviewSizeAtCaptured = GetFullviewSizeAtCapturedCaption();
                    var rawKind = GetRawKindString();
                    var fileSize = GetFileSizeString();
                    // All eight combinations of the three parts are covered, so only the case
                    // where all three are empty reaches the placeholder.
                    if (fullviewSizeAtCaptured.Length != 0 && rawKind.Length != 0 && fileSize.Length != 0)
                    {
                        exifValue = fullviewSizeAtCaptured + " " + rawKind + " " + fileSize;
                    }
                    else if (fullviewSizeAtCaptured.Length != 0 && rawKind.Length == 0 && fileSize.Length == 0)
                    {
                        exifValue = fullviewSizeAtCaptured;
                    }
                    else if (fullviewSizeAtCaptured.Length == 0 && rawKind.Length != 0 && fileSize.Length == 0)
                    {
                        exifValue = rawKind;
                    }
                    else if (fullviewSizeAtCaptured.Length == 0 && rawKind.Length == 0 && fileSize.Length != 0)
                    {
                        exifValue = fileSize;
                    }
                    else if (fullviewSizeAtCaptured.Length != 0 && rawKind.Length != 0 && fileSize.Length == 0)
                    {
                        exifValue = fullviewSizeAtCaptured + " " + rawKind;
                    }
                    else if (fullviewSizeAtCaptured.Length != 0 && rawKind.Length == 0 && fileSize.Length != 0)
                    {
                        exifValue = fullviewSizeAtCaptured + " " + fileSize;
                    }
                    else if (fullviewSizeAtCaptured.Length == 0 && rawKind.Length != 0 && fileSize.Length != 0)
                    {
                        exifValue = rawKind + " " + fileSize;
                    }
                    else
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_RECIPE_EXISTS)
                {
                    exifName = Resources.LOCAL1334;
                    // GetRecipeExistString always returns one of two resources, so this entry sets
                    // no placeholder of its own.
                    exifValue = GetRecipeExistString();
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_PSF_SCORE)
                {
                    exifName = Resources.LOCAL1738;
                    var result = GetPSFScoreString();
                    // LOCAL1739 is index 0 of the score table, which covers failed reads, zero,
                    // and scores above 4.
                    if (result == Resources.LOCAL1739)
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                    else
                    {
                        exifValue = result;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_EXPOSURE_AND_BRACKETING)
                {
                    exifName = Resources.LOCAL0955;
                    var exposureComp = GetExposureCompensationString();
                    var aeb = GetAutoExposureBracketingCaption();
                    // A zero compensation is shown as "±0".
                    if (exposureComp == "0")
                    {
                        exposureComp = "±" + exposureComp;
                    }
                    // The bracketing caption alone, without a compensation value, falls through to
                    // the placeholder.
                    if (exposureComp.Length != 0 && aeb.Length != 0)
                    {
                        exifValue = exposureComp + @" (" + aeb + @")";
                    }
                    else if (exposureComp.Length != 0 && aeb.Length == 0)
                    {
                        exifValue = exposureComp;
                    }
                    else
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_RAW_IMAGE_RESIZE_MODE)
                {
                    exifName = Resources.LOCAL1399;
                    var resizeMode = GetRawImageResizeModeString();
                    if (resizeMode.Length != 0)
                    {
                        exifValue = resizeMode;
                    }
                    else
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_PART_ADJUSTMENT)
                {
                    exifName = Resources.LOCAL1405;
                    // Null from a failed read shows the placeholder, and 1 means at least one part
                    // slot is modified. 0 takes the last branch.
                    var partAdjustmentData = GetPartAdjustmentData;
                    if (partAdjustmentData == null)
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                    else if (partAdjustmentData == 1)
                    {
                        exifValue = Resources.LOCAL0778;
                    }
                    else
                    {
                        exifValue = DAPStrings.Properties.Resources.LOCAL0779;
                    }
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_CLARITY)
                {
                    exifName = Resources.LOCAL1523;
                    // ClarityString already returns the placeholder itself when the read fails.
                    exifValue = ClarityString;
                }
                else if (exifIdList[i] == DSFUtility.DSF_MWCMN_EXIF_QUICK_DEVELOP_MODE)
                {
                    exifName = Resources.LOCAL1639;
                    var isQuickDevelopMode = IsQuickDevelopMode;
                    if (isQuickDevelopMode == null)
                    {
                        exifValue = Resources.LOCAL0782;
                    }
                    else if (isQuickDevelopMode.Value)
                    {
                        exifValue = Resources.LOCAL1655;
                    }
                    else
                    {
                        exifValue = Resources.LOCAL1732;
                    }
                }
                else
                {
                    // An unknown id still adds an entry, with the placeholder as both label and
                    // value, so the output keeps one entry per requested id.
                    exifName = Resources.LOCAL0782;
                    exifValue = Resources.LOCAL0782;
                }
                // Final guard: any empty value, including one from branches that apply no
                // placeholder of their own, shows the placeholder.
                if (exifValue.Length == 0)
                {
                    exifValue = Resources.LOCAL0782;
                }
                // Appended once per loop pass, so the list length always equals exifIdList.Count.
                exifInfoList.Add(new KeyValuePair<string, string>(exifName, exifValue));
            }
            return DPPError.DPP_ERROR_NONE;
        }

        /// <summary>
        /// Like the other caption getters in this class, maps any engine error to an empty string,
        /// which GetExifInfoEx then turns into the placeholder.
        /// </summary>
        public string GetOwnerNameString()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_OWNER_NAME, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public string GetShootingModeString()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_SHOOTING_MODE_DISPLAY_STRING, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public string GetMeteringModeString()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_METERING_MODE_DISPLAY_STRING, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public string GetFileSizeString()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint) DppMWPropID.DPP_MWPROP_FILE_SIZE_DISPLAY_STRING, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public string GetFileName()
        {
            // Path.GetFileName of an empty string is empty, so a failed path lookup gives an empty
            // name.
            return Path.GetFileName(GetFullName());
        }

        /// <summary>
        /// Virtual, so derived types can supply the path. IsCipFile, IsCrnFile and GetFileName all
        /// go through it.
        /// </summary>
        public virtual string GetFullName()
        {
            string thumbnailPath = string.Empty;
            UInt64 extensionType = 0;

            // The path is read into a buffer of ThumbnailPathBufferLength. On error, the string is
            // reset to empty rather than left as the engine returned it.
            uint err = DPPMWare.DppMWThumbnailProcessGetThumbnailPathAndExtensionTypeWithID(ProcessHandle, thumbnailID, ThumbnailPathBufferLength, out thumbnailPath, out extensionType);
            if (DPPMWare.IsError(err))
            {
                thumbnailPath = string.Empty;
            }
            return thumbnailPath;
        }

        public string GetLensName()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_LENS_NAME, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        /// <summary>
        /// Returns an empty string for files not counted as supported.
        /// </summary>
        public string GetModelName()
        {
            var resultString = string.Empty;

            // Uses the lenient IsSupportedFile, so a file whose properties report DPP_ERROR_PROPID
            // still gets a model name lookup.
            if (IsSupportedFile)
            {
                resultString = GetModelNameForTooltip();
            }

            return resultString;
        }

        /// <summary>
        /// Drops the prefix checked below, with its space, when the name starts with it.
        /// </summary>
        public string GetModelNameForTooltip()
        {
            var tempString = string.Empty;
            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_MODEL_NAME, out tempString);
            var resultString = string.Empty;

            if (!DPPMWare.IsError(ret))
            {
                // IndexOf without a comparison type is culture-sensitive. The prefix must sit at
                // index 0, so the same text later in the name is left in place.
                if (tempString.IndexOf("Selnevel ") == 0)
                {
                    resultString = tempString.Substring("Selnevel ".Length);
                }
                else
                {
                    resultString = tempString;
                }
            }
            return resultString;
        }

        public uint GetISOSpeedRatings()
        {
            UInt32 ISOSpeedRatings = 0;
            uint err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_ISO_SPEED_RATINGS, out ISOSpeedRatings);
            if (DPPMWare.IsError(err))
            {
                // 0 on error, the same as a real zero reading. GetExifInfoEx shows the placeholder
                // for both.
                return (UInt32)0;
            }

            return ISOSpeedRatings;
        }

        /// <summary>
        /// The read error is ignored, so a failure gives "0/0".
        /// </summary>
        public string GetShutterSpeedValueString()
        {
            string shutterSpeedValueString = string.Empty;
            DppRational ShutterSpeedValue;
            ShutterSpeedValue = default(DppRational);
            this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SHUTTER_SPEED_VALUE, out ShutterSpeedValue);
            // The numerator is cast to UInt32 and the denominator is used as read. For example, 1
            // and 250 give "1/250".
            UInt32 exposureTimeNumerator = (UInt32)ShutterSpeedValue.Numerator;
            UInt32 exposureTimeDenominator = ShutterSpeedValue.Denominator;
            shutterSpeedValueString = exposureTimeNumerator.ToString() + "/" + exposureTimeDenominator.ToString();
            return shutterSpeedValueString;
        }
        public double GetApertureValue()
        {
            double apertureValue;
            DppRational ApertureValue;
            ApertureValue = default(DppRational);
            uint err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_APERTURE_VALUE, out ApertureValue);

            // Guards division by a zero denominator; both an error and a zero denominator give
            // 0.0.
            if (DPPMWare.IsError(err) || ApertureValue.Denominator <= 0)
            {
                return 0.0;
            }
            // For example, numerator 56 and denominator 10 give 5.6.
            apertureValue = (double)ApertureValue.Numerator / ApertureValue.Denominator;
            return apertureValue;
        }

        public string GetPhotoDateString()
        {
            string photoDate = string.Empty;
            // The birth-time string is returned as the engine formats it. No date parsing happens
            // here.
            uint err = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_BIRTH_TIME, out photoDate);
            if (DPPMWare.IsError(err))
            {
                return string.Empty;
            }

            return photoDate;
        }

        /// <summary>
        /// Returns uint.MaxValue on error, which matches no raw-kind flag.
        /// </summary>
        public uint GetRawKind()
        {
            uint componentNumber = 0;
            uint err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_CMN_RAW_KIND, out componentNumber);
            if (DPPMWare.IsError(err))
            {
                return UInt32.MaxValue;
            }

            return componentNumber;
        }

        /// <summary>
        /// Unmatched kinds and errors give an empty string, which callers turn into the
        /// placeholder.
        /// </summary>
        public string GetRawKindString()
        {
            string rawKindString = string.Empty;
            uint rawKindInt = 0;
            uint err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_CMN_RAW_KIND, out rawKindInt);
            if (DPPMWare.IsOK(err))
            {
                // Values are compared exactly, not as bit flags, so a kind with extra bits set
                // matches no branch and the string stays empty.
                if (rawKindInt == 0x20000000)
                {
                    rawKindString = Resources.LOCAL1224;
                }
                else if (rawKindInt == 0)
                {
                    rawKindString = Resources.LOCAL1344;
                }
                else if (rawKindInt == 1)
                {
                    rawKindString = Resources.LOCAL1345;
                }
                else if (rawKindInt == 2)
                {
                    rawKindString = Resources.LOCAL1346;
                }
                else if (rawKindInt == 0x10000001)
                {
                    rawKindString = Resources.LOCAL1347;
                }
                else if (rawKindInt == 0x10000002)
                {
                    rawKindString = Resources.LOCAL1348;
                }
                else if (rawKindInt == 0x40000000)
                {
                    rawKindString = Resources.LOCAL1394;
                }
                else if (rawKindInt == 0x80000000)
                {
                    rawKindString = Resources.LOCAL1429;

                }
                else if (rawKindInt == 0x1000000)
                {
                    rawKindString = Resources.LOCAL1529;
                }
            }
            return rawKindString;
        }

        private string GetRecipeExistString()
        {
            string recipeExist = null;
            // Uses the extended modify flag, not IsRecipeModified. A failed read counts as not
            // modified and selects LOCAL1343.
            if (IsRecipeModifiedEx)
            {
                recipeExist = DAPStrings.Properties.Resources.LOCAL1342;
            }
            else
            {
                recipeExist = DAPStrings.Properties.Resources.LOCAL1343;
            }

            return recipeExist;
        }

        /// <summary>
        /// Empty on error, so the bracketing entry in GetExifInfoEx shows the placeholder when
        /// compensation is missing.
        /// </summary>
        private string GetExposureCompensationString()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_EXPOSURE_COMPENSATION_STRING, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        private string GetISOSpeedString()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_ISO_SPEED_RATINGS_DISPLAY, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public Size GetImageFullSize()
        {
            Size outSize = new Size(0, 0);
            // this can never be null here, so the check has no effect. The later read leaves the
            // size at (0,0) if the engine fails.
            if (this == null)
            {
                return outSize;
            }

            uint err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_CMN_FULL_SIZE, out outSize);
            DPPMWare.IsError(err);
            return outSize;
        }

        public string GetFileTypeString()
        {
            string fileTypeString = string.Empty;
            DSFFileType fileType = DSFFileType.Invalid;
            // On failure fileType stays Invalid, so the chain below gives an empty string.
            if (this.GetFileType(ProcessHandle, thumbnailID, out fileType) != DPPError.DPP_ERROR_NONE)
            {
                fileTypeString = string.Empty;
            }

            // Each known type maps to its own resource. Invalid, and any value not listed, leaves
            // the empty string.
            if (fileType == DSFFileType.Cr2)
            {
                fileTypeString = Resources.LOCAL0789;
            }
            else if (fileType == DSFFileType.Cr3)
            {
                fileTypeString = Resources.LOCAL1403;
            }
            else if (fileType == DSFFileType.Crw)
            {
                fileTypeString = Resources.LOCAL0790;
            }
            else if (fileType == DSFFileType.Jpeg)
            {
                fileTypeString = Resources.LOCAL0791;
            }
            else if (fileType == DSFFileType.Mov)
            {
                fileTypeString = Resources.LOCAL0792;
            }
            else if (fileType == DSFFileType.Tiff)
            {
                fileTypeString = Resources.LOCAL0793;
            }
            else if (fileType == DSFFileType.Mp4)
            {
                fileTypeString = Resources.LOCAL0794;
            }
            else if (fileType == DSFFileType.Heif)
            {
                fileTypeString = Resources.LOCAL1451;
            }
            else if (fileType == DSFFileType.Crm)
            {
                fileTypeString = Resources.LOCAL1525;
            }
            return fileTypeString;
        }

        /// <summary>
        /// Values 1-5 map to checkmark strings. Anything else, including an error, gives LOCAL0547,
        /// which callers treat as "no checkmark".
        /// </summary>
        public string GetCheckmarkStringEx()
        {
            string checkmarkString = string.Empty;
            int checkmarkInt = 0;
            uint err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_CHECK_MARK, out checkmarkInt);
            if (DPPMWare.IsError(err))
            {
                checkmarkString = string.Empty;
            }

            // For example, 3 gives LOCAL0550, and 0 or 6 gives LOCAL0547.
            if (checkmarkInt == 1)
            {
                checkmarkString = Resources.LOCAL0548;
            }
            else if (checkmarkInt == 2)
            {
                checkmarkString = Resources.LOCAL0549;
            }
            else if (checkmarkInt == 3)
            {
                checkmarkString = Resources.LOCAL0550;
            }
            else if (checkmarkInt == 4)
            {
                checkmarkString = Resources.LOCAL0551;
            }
            else if (checkmarkInt == 5)
            {
                checkmarkString = Resources.LOCAL0552;
            }
            else
            {
                checkmarkString = Resources.LOCAL0547;
            }
            return checkmarkString;
        }

        /// <summary>
        /// -1 selects LOCAL0966; 0-5 index the resource table. The read error is ignored, so a
        /// failure reads as rating 0.
        /// </summary>
        public string GetRatingString()
        {
            string ratingString = string.Empty;
            int ratingInt = 0;
            // The table is built on every call. Index 0 is LOCAL0967, which GetExifInfoEx treats
            // as "no rating".
            string[] ratingResource = { Resources.LOCAL0967, Resources.LOCAL0148, Resources.LOCAL0149, Resources.LOCAL0150, Resources.LOCAL0151, Resources.LOCAL0152 };

            this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_RATING, out ratingInt);

            if (ratingInt == -1)
            {
                ratingString = Resources.LOCAL0966;
            }
            else
            {
                // For example, rating 3 gives LOCAL0150, and rating 0 gives LOCAL0967.
                ratingString = ratingResource[ratingInt];
            }
            return ratingString;
        }

        public string GetPSFScoreString()
        {
            string PSFScoreString = string.Empty;
            int PSFScoreInt = 0;
            // Scores above 4 fold to index 0.
            string[] PSFScoreResource = { Resources.LOCAL1739, Resources.LOCAL0148, Resources.LOCAL0149, Resources.LOCAL0150, Resources.LOCAL0151 };
            uint err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_PSF_SCORE, out PSFScoreInt);

            if (DPPMWare.IsError(err))
            {
                return PSFScoreResource[0];
            }

            // For example, score 3 gives LOCAL0150, while score 7 folds to 0 and gives LOCAL1739.
            PSFScoreInt = (PSFScoreInt > 4) ? 0 : PSFScoreInt;
            PSFScoreString = PSFScoreResource[PSFScoreInt];
            return PSFScoreString;
        }

        public bool IsDpp3EngineModel
        {
            get
            {
                var outIsDpp3EngineModel = false;
                if (GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_DPP_VERSION_FLAG, out outIsDpp3EngineModel) != DPPError.DPP_ERROR_NONE)
                {
                    outIsDpp3EngineModel = false;
                }
                return outIsDpp3EngineModel;
            }
        }

        public bool IsLensDistortionRequired
        {
            get
            {
                var outIsLensDistortionRequired = false;
                ushort value = 0;
                // Read as a ushort. Any non-zero value means true, and a failed read leaves false.
                if (GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_LENS_DISTORTION_REQUIRED, out value) == DPPError.DPP_ERROR_NONE)
                {
                    if (value != 0)
                    {
                        outIsLensDistortionRequired = true;
                    }
                }
                return outIsLensDistortionRequired;
            }
        }

        public bool IsInvalidDecodeStatus
        {
            get
            {
                var outIsInvalidDecodeStatus = false;
                ushort value = 0;
                // Same non-zero-means-true rule as IsLensDistortionRequired, applied to the
                // decode-status parameter id.
                if (GetPropertyDataWithID((uint)DppMWPropID.DPP_MCTRL_PRM_ID_DLO_DECODE_STATUS, out value) == DPPError.DPP_ERROR_NONE)
                {
                    if (value != 0)
                    {
                        outIsInvalidDecodeStatus = true;
                    }
                }
                return outIsInvalidDecodeStatus;
            }
        }

        public bool IsFocusBracket
        {
            get
            {
                var outIsFocusBracket = false;
                var outFocusBracket = 0;

                // Read as an int. Any non-zero value means bracketing info is present, and a
                // failed read gives false.
                if (GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_FOCUS_BRACKETING_INFO, out outFocusBracket) == DPPError.DPP_ERROR_NONE)
                {
                    outIsFocusBracket = (outFocusBracket != 0);
                }
                return outIsFocusBracket;
            }
        }

        public bool IsSelnevelLog3
        {
            get
            {
                var outIsSelnevelLog3 = false;
                var outSelnevelLog3 = 0;

                // Any non-zero log type makes this true, so the getter does not tell one non-zero
                // type from another.
                if (GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_SELNEVEL_LOG_TYPE, out outSelnevelLog3) == DPPError.DPP_ERROR_NONE)
                {
                    outIsSelnevelLog3 = (outSelnevelLog3 != 0);
                }
                return outIsSelnevelLog3;
            }
        }

        public DppCameraGroupID? CameraGroupID
        {
            get
            {
                // Stays null on failure, so callers can tell a failed read from a real group id.
                DppCameraGroupID? cameraGroupId = null;
                DppCameraGroupID outCameraGroupId = default(DppCameraGroupID);

                if (GetPropertyDataWithID((uint) DppMWPropID.DPP_MWPROP_CAMERA_GROUP_ID, out outCameraGroupId) ==
                    DPPError.DPP_ERROR_NONE)
                {
                    cameraGroupId = outCameraGroupId;
                }

                return cameraGroupId;
            }
        }

        /// <summary>
        /// Returns the engine's display string as is. GetExifInfoEx joins it with the aperture
        /// caption.
        /// </summary>
        public string GetShutterSpeedValueCaption()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_SHUTTER_SPEED_VALUE_DISPLAY_STRING, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public string GetApertureValueCaption()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_APERTURE_VALUE_DISPLAY_STRING, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public string GetFocalLengthCaption()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_FOCAL_LENGTH_IN35MM_STRING, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public string GetFullviewSizeAtCapturedCaption()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_FULLVIEW_SIZE_AT_CAPTURED_CAPTION, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public string GetAutoExposureBracketingCaption()
        {
            var resultString = string.Empty;

            var ret = GetPropertyStringDataWithID((uint)DppMWPropID.DPP_MWPROP_AUTO_EXPOSURE_BRACKET_ALL_STRING, out resultString);

            if (DPPMWare.IsError(ret))
            {
                return string.Empty;
            }

            return resultString;
        }

        public bool IsMoveFile()
        {
            bool isMoveFile = false;

            DSFFileType fileType = DSFFileType.Invalid;

            // Unlike IsMovieFile, this asks the engine on every call, so it does not depend on
            // FileType being overridden.
            uint err = GetFileType(ProcessHandle, thumbnailID, out fileType);
            if (DPPMWare.IsError(err))
            {
                isMoveFile = false;
            }
            else if (fileType == DSFFileType.Mov)
            {
                isMoveFile = true;
            }
            else if (fileType == DSFFileType.Mp4)
            {
                isMoveFile = true;
            }
            else
            {
                isMoveFile = false;
            }
            return isMoveFile;
        }

        /// <summary>
        /// Index 0 is "-"; resize modes 1-3 map to resources. A failed read leaves -1 and returns
        /// an empty string.
        /// </summary>
        public string GetRawImageResizeModeString()
        {
            string resizeModeString = string.Empty;
            int resizeMode = -1;
            // Index 0 is a literal dash, not a resource. Indexes 1, 2 and 3 map to LOCAL1396,
            // LOCAL1398 and LOCAL1397 in that order.
            var resourceStrings = new []{ "-", Resources.LOCAL1396, Resources.LOCAL1398, Resources.LOCAL1397 };

            uint err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_RECMODE_MAGNIFICATION_RATIO, out resizeMode);
            if (DPPMWare.IsError(err))
            {
                resizeModeString = string.Empty;
            }

            if (resizeMode != -1)
            {
                // For example, mode 2 gives LOCAL1398 and mode 0 gives "-".
                resizeModeString = resourceStrings[resizeMode];
            }
            return resizeModeString;
        }

        /// <summary>
        /// 1 if any of the six part-adjustment slots is flagged as modified, otherwise 0. Null on
        /// read error.
        /// </summary>
        public uint? GetPartAdjustmentData
        {
            get
            {
                UInt32 ret = 0;
                DppPartAdjustmentDataInfo dataInfo;
                dataInfo = default(DppPartAdjustmentDataInfo);

                uint err = this.GetPropertyDataWithID((uint)DppMWPropID.DPP_MWPROP_PART_ADJUSTMENT_INFO, out dataInfo);

                if (DPPMWare.IsOK(err))
                {
                    // Only the first six Modify entries are checked, and only the value 1 counts,
                    // so other non-zero values are not treated as modified.
                    for (int i = 0; i < 6; i++)
                    {
                        if (1 == dataInfo.Modify[i])
                        {
                            ret = 1;
                            break;
                        }
                    }
                }
                else
                {
                    return null;
                }

                return ret;
            }
        }

        /// <summary>
        /// True on the first modified id. False if any id is known unmodified and none is modified.
        /// Null only when every id is unknown, including an empty list.
        /// </summary>
        private bool? IsAnyPropertiesModified(params uint[] propIDList)
        {
            var isUnknown = true;

            foreach (var propId in propIDList)
            {
                var isModified = IsPropertyModified(propId);
                if (isModified != null && isModified.Value)
                {
                    return true;
                }

                // isUnknown stays true only while every id checked so far has returned null.
                isUnknown = isUnknown && isModified == null;
            }

            // For example, (null, false, null) gives false and (null, null) gives null.
            if (!isUnknown)
            {
                return false;
            }

            return null;
        }

        /// <summary>
        /// True on the first id whose state is on. Null if no state is on and any query failed;
        /// false only when all succeed, including an empty list.
        /// </summary>
        private bool? IsAnyPropertiesStateTrue(params uint[] propIDList)
        {
            var isUnknown = false;

            foreach (var propId in propIDList)
            {
                var outState = false;
                var err = GetPropertyStateWithID(propId, out outState);
                if (DPPMWare.IsOK(err) && outState)
                {
                    return true;
                }

                // Starts false, unlike IsAnyPropertiesModified, and becomes true at the first
                // failed query, then stays true.
                isUnknown = isUnknown || !DPPMWare.IsOK(err);
            }

            // For example, (off, failed) gives null and (off, off) gives false.
            if (!isUnknown)
            {
                return false;
            }

            return null;
        }

        public uint SetVppRgbData(IntPtr rgbData)
        {
            // rgbData goes to the engine unchanged. No size or null check happens here.
            return DPPMWare.DppMWSetVppRgbData(ProcessHandle, thumbnailID, rgbData);
        }
    }
}
