/*
 * Wraps a DPPMWare recipe handle and exposes its processing settings as read-only properties. Most
 * properties read one property id through GetPropertyDataWithID or GetPropertyStateWithID and turn
 * an error code into null, or into 0 for the non-nullable ones. A few combine several ids through
 * IsAnyPropertiesModified or IsAnyPropertiesStateTrue. A recipe comes from a static Create
 * overload, which makes a new recipe, adopts an existing handle, or makes one and fills it from
 * serialized bytes. After that, its content moves in and out through memory streams or file
 * streams, and each stream is released in a finally block.
 */
using System;

namespace Selnevel.Dpp.Dsf.Image {
    public class DSFRecipe : DSFHandleObject {
        /// <summary>
        /// Gives ProcessHandle under another name; GetClickWhiteBalance passes it straight to
        /// DPPMWare.
        /// </summary>
        internal IntPtr RecipeHandle { get { return this.ProcessHandle; } }

        #region Public Methods

        /// <summary>
        /// Every nullable getter below follows this pattern. The value is returned only when
        /// DPPMWare.IsError reports no error and is null otherwise, so null means the read failed,
        /// not that the setting is zero.
        /// </summary>
        public double? DigitalExposure {
            get {
                double val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.ExpoppraiseDigital, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        public uint? WhiteBalance {
            get {
                uint val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicWB, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// Not nullable, so a failed read gives 0, and the caller cannot tell it apart from a
        /// stored 0. ToningEffect, FilterEffect, SharpnessMode and Sharpness behave the same way.
        /// </summary>
        public double ColorTemperature {
            get {
                double val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicWBTemperature, out val);
                if (DPPMWare.IsError(err)) {
                    return 0;
                }

                return val;
            }
        }
        
        public double? WhiteBalanceShiftGM {
            get {
                double val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicWBShiftGM, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }

                return val;
            }
        }

        public double? WhiteBalanceShiftAB {
            get {
                double val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicWBShiftAB, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }

                return val;
            }
        }

        public uint? Linear {
            get {
                uint val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicLinear, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        public uint? AtCaptureUserGamma {
            get {
                uint val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicAtCaptureUserGamma, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        public uint? PictureStyle
        {
            get
            {
                // No starting value is needed because val is an out argument that the call fills.
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicPictureStyle, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// Uses the string form of the getter; null again marks a failed read.
        /// </summary>
        public string AdditionalFilePictureStyleString
        {
            get
            {
                string val;
                uint err = this.GetPropertyStringDataWithID(DPPMWare.PropID.BasicAdditionalFilePictureStyleString, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public double? Contrast
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicContrast, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public double? ColorTone
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicColorTone, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public double? ColorSaturation
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicColorSaturation, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// As with ColorTemperature, an error reads as 0 rather than null.
        /// </summary>
        public uint ToningEffect
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicToningEffect, out val);
                if (DPPMWare.IsError(err))
                {
                    return 0;
                }
                return val;
            }
        }

        /// <summary>
        /// Returns 0 on error, like ToningEffect.
        /// </summary>
        public uint FilterEffect
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicFilterEffect, out val);
                if (DPPMWare.IsError(err))
                {
                    return 0;
                }
                return val;
            }
        }

        public double? HilightCorrect {
            get {
                double val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicHilightCorrect, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        public double? ShadowCorrect {
            get {
                double val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicShadowCorrect, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// State and data are separate reads of the same BasicSharpnessMode id: this one gives the
        /// bool state, and SharpnessMode gives the uint value.
        /// </summary>
        public bool? SharpnessState {
            get {
                bool state;
                
                uint err = GetPropertyStateWithID(DPPMWare.PropID.BasicSharpnessMode, out state);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return state;
            }
        }

        /// <summary>
        /// Same id as SharpnessState, read as a uint; an error gives 0.
        /// </summary>
        public uint SharpnessMode
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicSharpnessMode, out val);
                if (DPPMWare.IsError(err))
                {
                    return 0;
                }
                return val;
            }
        }

        public double? SharpnessLevel {
            get {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicSharpnessLevel, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        public double? SharpnessFrequency {
            get {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicSharpnessStrength, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        public double? SharpnessThreshold {
            get {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicSharpnessThreshold, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// Reads BasicSharpness, which is a different id from the one SharpnessLevel uses, and
        /// returns 0 on error instead of null.
        /// </summary>
        public double Sharpness
        {
            get
            {
                double val = 0;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicSharpness, out val);
                if (DPPMWare.IsError(err))
                {
                    return 0;
                }

                return val;
            }
        }

        /// <summary>
        /// Only says whether the tone curve property changed and does not read the curve.
        /// IsAnyPropertiesModified below treats a null from IsPropertyModified as a failed check.
        /// </summary>
        public bool? ToneCurveIsModified()
        {
            return this.IsPropertyModified(DPPMWare.PropID.BasicToneCurveProperty);
        }

        /// <summary>
        /// The data half of the auto lighting optimizer id; AutoLightingOptimizerState reads its
        /// state.
        /// </summary>
        public uint? AutoLightingOptimizer
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicAutoLightingOptimizerMode, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// A state read of the same id as AutoLightingOptimizer, in the same pairing as sharpness.
        /// </summary>
        public bool? AutoLightingOptimizerState
        {
            get
            {
                bool state;
                uint err = GetPropertyStateWithID(DPPMWare.PropID.BasicAutoLightingOptimizerMode, out state);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return state;
            }
        }

        /// <summary>
        /// The flag is read directly as a bool, while ColorBlur and Diffraction read a uint and
        /// treat any nonzero value as true.
        /// </summary>
        public bool? FaceReLighting {
            get {
                bool val = false;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicFaceRelightingEnable, out val);
                if (DPPMWare.IsError(err)) {
                    return null;
                }
                return val;
            }
        }

        public double? YNoiseReduction
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicLuminanceNR, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public double? CNoiseReduction
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicColorNR, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// A one-id call to IsAnyPropertiesStateTrue: true if the state is on, false if it is off,
        /// and null if the read fails.
        /// </summary>
        public bool? ColorMoireReductionState
        {
            get
            {
                return this.IsAnyPropertiesStateTrue(DPPMWare.PropID.BasicColorMoireReductionStrength);
            }
        }

        public uint? ColorMoireReductionStrength
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicColorMoireReductionStrength, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// True if any lens-correction setting in this list was modified, including the shooting
        /// distance. The null and false cases follow IsAnyPropertiesModified.
        /// </summary>
        public bool? LensAdjustment
        {
            get
            {
                return this.IsAnyPropertiesModified(
                    DPPMWare.PropID.BasicDigitalLensOptimizer,
                    DPPMWare.PropID.BasicDiffraction,
                    DPPMWare.PropID.BasicPeripheralIllumination,
                    DPPMWare.PropID.BasicChromaticAberration,
                    DPPMWare.PropID.BasicColorBlur,
                    DPPMWare.PropID.BasicDistortion,
                    DPPMWare.PropID.BasicDistortionEffect,
                    DPPMWare.PropID.BasicDistortionEffectAdjustment,
                    DPPMWare.PropID_ShootingDistance,
                    DPPMWare.PropID.BasicChromaticAberrationAdjustR,
                    DPPMWare.PropID.BasicChromaticAberrationAdjustB
                );
            }
        }

        public double? PeripheralIllumination
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicPeripheralIllumination, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// A state read of the same id that PeripheralIllumination reads as a double.
        /// </summary>
        public bool? PeripheralIlluminationState
        {
            get
            {
                bool state;
                uint err = GetPropertyStateWithID(DPPMWare.PropID.BasicPeripheralIllumination, out state);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return state;
            }
        }

        public double? ChromaticAberration
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicChromaticAberration, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public bool? ChromaticAberrationState
        {
            get
            {
                bool state;
                uint err = GetPropertyStateWithID(DPPMWare.PropID.BasicChromaticAberration, out state);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return state;
            }
        }

        /// <summary>
        /// This adjustment and the B one below are also among the ids that LensAdjustment checks
        /// for modification.
        /// </summary>
        public double? ChromaticAberrationAdjustR
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicChromaticAberrationAdjustR, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public double? ChromaticAberrationAdjustB
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicChromaticAberrationAdjustB, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// Any nonzero uint counts as on, so 2 gives true and 0 gives false.
        /// </summary>
        public bool? ColorBlur
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicColorBlur, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val != 0;
            }
        }

        public double? Distortion
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicDistortion, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// The bool state of the distortion id, kept apart from the Distortion value above.
        /// </summary>
        public bool? DistortionState
        {
            get
            {
                bool state;
                uint err = GetPropertyStateWithID(DPPMWare.PropID.BasicDistortion, out state);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return state;
            }
        }

        /// <summary>
        /// Read as a uint, not a double like Distortion, even though both belong to the same
        /// LensAdjustment group.
        /// </summary>
        public uint? DistortionEffect
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicDistortionEffect, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public double? DistortionEffectAdjustment
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicDistortionEffectAdjustment, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public double? DigitalLensOptimizer
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicDigitalLensOptimizer, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public bool? DigitalLensOptimizerState
        {
            get
            {
                bool state;
                uint err = GetPropertyStateWithID(DPPMWare.PropID.BasicDigitalLensOptimizer, out state);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return state;
            }
        }

        /// <summary>
        /// Turned into a bool the same way as ColorBlur: nonzero is true.
        /// </summary>
        public bool? Diffraction
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicDiffraction, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val != 0;
            }
        }

        /// <summary>
        /// Reports whether any of these property ids has its state on. Any failed read with
        /// none on gives null, as in IsAnyPropertiesStateTrue.
        /// </summary>
        public bool? DPRawOptimizer
        {
            get
            {
                return this.IsAnyPropertiesStateTrue(DPPMWare.PropID_DPFo_Shift
                    , DPPMWare.PropID_DPFo_Strength
                    , DPPMWare.PropID_DPBo_ViewPoint
                    , DPPMWare.PropID_DPBo_ProcessRect
                    , DPPMWare.PropID_DPGo_ProcessRect);
            }
        }

        /// <summary>
        /// Reports only whether the trimming property changed, through the same IsPropertyModified
        /// check as the tone curve.
        /// </summary>
        public bool? TrimmingIsModified()
        {
            return this.IsPropertyModified(DPPMWare.PropID.basicTrimmingProperty);
        }

        public uint? Orientation
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.basicOrientationProperty, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public double? ArbitraryAngle
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.basicArbitraryAngProperty, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public uint? CopyStampData
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicCopyStampData, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public uint? DustDeleteData
        {
            get
            {
                uint val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicDustDeleteData, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        /// <summary>
        /// Passes any id the caller supplies to IsPropertyModified unchanged; nothing here checks
        /// which property it names.
        /// </summary>
        public bool? IsModifiedSpecificColor(UInt32 propID)
        {
            return this.IsPropertyModified(propID);
        }

        /// <summary>
        /// True if the total tone, the total saturation or any of the eight per-color adjustments
        /// changed; null only when all ten checks fail.
        /// </summary>
        public bool? ColorAdjustment
        {
            get
            {
                return this.IsAnyPropertiesModified(DPPMWare.PropID.BasicTotalColorTone
                    , DPPMWare.PropID.BasicTotalColorSaturation
                    , DPPMWare.PropID.ColorAdjustRed
                    , DPPMWare.PropID.ColorAdjustOrange
                    , DPPMWare.PropID.ColorAdjustYellow
                    , DPPMWare.PropID.ColorAdjustGreen
                    , DPPMWare.PropID.ColorAdjustCyan
                    , DPPMWare.PropID.ColorAdjustBlue
                    , DPPMWare.PropID.ColorAdjustMagenta
                    , DPPMWare.PropID.ColorAdjustPurple);
            }
        }

        public double? TotalColorTone
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicTotalColorTone, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public double? TotalColorSaturation
        {
            get
            {
                double val;
                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.BasicTotalColorSaturation, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }
                return val;
            }
        }

        public uint? ColorSpace
        {
            get
            {
                // An error returns null, so the starting UInt32.MaxValue never reaches the caller
                // as a failure marker.
                uint val = UInt32.MaxValue;

                uint err = this.GetPropertyDataWithID(DPPMWare.PropID.OutputColorspace, out val);
                if (DPPMWare.IsError(err))
                {
                    return null;
                }

                else
                {
                    return val;
                }
            }
        }


        /// <summary>
        /// recipe is assigned before Create runs, so the caller gets an object even when the
        /// returned code is an error; check the code before using it.
        /// </summary>
        public static uint Create(out DSFRecipe recipe)
        {
            recipe = new DSFRecipe();
            return recipe.Create();
        }
        /// <summary>
        /// Adopts handle with no DPPMWare call and no check, so even IntPtr.Zero returns OK.
        /// </summary>
        public static uint Create(IntPtr handle, out DSFRecipe recipe)
        {
            recipe = new DSFRecipe();
            return recipe.Create(handle);
        }
        /// <summary>
        /// If the load fails, recipe still holds the newly created handle and the load's error code
        /// is returned.
        /// </summary>
        public static uint Create(Byte[] buf, out DSFRecipe recipe)
        {
            recipe = new DSFRecipe();
            return recipe.Create(buf);
        }

        #endregion

        #region NonPublc Methods
        /// <summary>
        /// On error procHandle is left untouched and the DPPMWare code is passed back; the new
        /// handle is stored only on success.
        /// </summary>
        private uint Create()
        {
            IntPtr recipeHandle = IntPtr.Zero;
            var err = DPPMWare.DppMWCreateRecipe(out recipeHandle);
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            this.procHandle = recipeHandle;
            return (uint)DPPMWare.RetCode.OK;
        }

        private uint Create(IntPtr handle)
        {
            this.procHandle = handle;
            return (uint)DPPMWare.RetCode.OK ;
        }
        /// <summary>
        /// The order matters: the handle must exist before SetDeserializedData can deserialize into
        /// it.
        /// </summary>
        private uint Create(Byte[] buf)
        {
            uint err = this.Create();
            if (DPPMWare.IsError(err))
            {
                return err;
            }
            return this.SetDeserializedData(buf);
        }

        /// <summary>
        /// Loads serialized bytes into this recipe's existing handle. buf must not be null, because
        /// buf.Length is read after pinning.
        /// </summary>
        public uint SetDeserializedData(Byte[] buf)
        {
            // Pinning stops the GC from moving buf while DPPMWare reads it through its raw
            // address. The Alloc sits outside try, so the finally block frees only a pin that
            // exists.
            var pinnedBuf = System.Runtime.InteropServices.GCHandle.Alloc(buf, System.Runtime.InteropServices.GCHandleType.Pinned);
            IntPtr stream = IntPtr.Zero;

            try
            {
                // The NG starting value is overwritten by the first call, and each step returns
                // its error as soon as it appears.
                uint err = (uint)DPPMWare.RetCode.NG;
                // The memory stream wraps the pinned bytes in place. It must be released before
                // pinnedBuf.Free, as the finally block does, so the engine never sees memory that has
                // been unpinned.
                err = DPPMWare.DppMWCreateMemoryStreamFromPointer(pinnedBuf.AddrOfPinnedObject(), (uint)buf.Length, out stream);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                // Deserializes into ProcessHandle, so this method depends on the handle that
                // Create has already stored.
                err = DPPMWare.DppMWDeserialize(stream, this.ProcessHandle);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
            }
            finally
            {
                // The stream is released only if it was created; a failed create leaves stream at
                // IntPtr.Zero, so nothing is released twice.
                if (stream != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(stream);
                    stream = IntPtr.Zero;
                }
                pinnedBuf.Free();
            }
            return (uint)DPPMWare.RetCode.OK;
        }

        /// <summary>
        /// On any failure buf stays null and the DPPMWare error is returned; buf is filled only
        /// when every step succeeds.
        /// </summary>
        public uint GetSerializedData(out Byte[] buf)
        {
            buf = null;

            IntPtr stream = IntPtr.Zero;
            try
            {
                uint err = (uint)DPPMWare.RetCode.NG;
                err = DPPMWare.DppMWCreateMemoryStream(1024, out stream);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                // If serialization fails, the early return still passes through finally, which
                // releases the stream.
                err = DPPMWare.DppMWSerialize(this.ProcessHandle, stream);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                IntPtr dataPointer = IntPtr.Zero;
                // The pointer and length are both read after serializing, so they describe exactly
                // what DppMWSerialize wrote.
                err = DPPMWare.DppMWGetPointer(stream, out dataPointer);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }

                uint length = 0;
                err = DPPMWare.DppMWGetLength(stream, out length);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }


                // The copy has to happen before the finally releases the stream, because dataPointer
                // points into memory that stream owns.
                buf = new Byte[length];
                System.Runtime.InteropServices.Marshal.Copy(dataPointer, buf, 0, (int)length);
            }
            finally
            {
                if (stream != IntPtr.Zero)
                {
                    DPPMWare.DppMWRelease(stream);
                    stream = IntPtr.Zero;
                }
            }
            return (uint)DPPMWare.RetCode.OK;
        }

        /// <summary>
        /// A zero ProcessHandle returns ErrBadParam before any stream is opened. Otherwise the file
        /// at fileName is opened for reading and its contents are deserialized into this recipe.
        /// </summary>
        public uint ReadFileData(string fileName)
        {
            if (this.ProcessHandle == IntPtr.Zero)
            {
                return (uint)DPPMWare.RetCode.ErrBadParam;
            }

            IntPtr stream = IntPtr.Zero;
            try
            {
                uint err = (uint)DPPMWare.RetCode.NG;
                // The stream is opened with OpenExisting and Read, and any error from opening it
                // is returned before deserializing.
                err = DPPMWare.DppMWCreateFileStream(fileName, DPPMWare.DppFileCreateDisposition.OpenExisting, DPPMWare.DppAccess.Read, out stream);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                err = DPPMWare.DppMWDeserialize(stream, this.ProcessHandle);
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
            }
            return (uint)DPPMWare.RetCode.OK;
        }

        /// <summary>
        /// Has the same zero-handle guard as ReadFileData. The file stream is released in finally
        /// whether or not serialization succeeds.
        /// </summary>
        public uint WriteFileData(string fileName)
        {
            if (this.ProcessHandle == IntPtr.Zero)
            {
                return (uint)DPPMWare.RetCode.ErrBadParam;
            }

            IntPtr stream = IntPtr.Zero;
            try
            {
                uint err = (uint)DPPMWare.RetCode.NG;
                err = DPPMWare.DppMWCreateFileStream(fileName, DPPMWare.DppFileCreateDisposition.CreateAlways, DPPMWare.DppAccess.Write, out stream);
                if (DPPMWare.IsError(err))
                {
                    return err;
                }
                err = DPPMWare.DppMWSerialize(this.ProcessHandle, stream);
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
                }
            }
            return (uint)DPPMWare.RetCode.OK;
        }
        /// <summary>
        /// Asks DPPMWare for a recipe covering the given property groups and wraps the returned
        /// handle in a new DSFRecipe through Create(IntPtr, out). recipe stays null when the
        /// DPPMWare call fails.
        /// </summary>
        public uint GetGroupRecipe(uint[] propertyGroupIDs, out DSFRecipe recipe)
        {
            recipe = null;
            uint err = (uint)DPPMWare.RetCode.NG;

            IntPtr recipeHandle = IntPtr.Zero;
            err = DPPMWare.DppMWGetGroupRecipe(this.ProcessHandle, 0, propertyGroupIDs, out recipeHandle);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            err = Create(recipeHandle, out recipe);
            if (DPPMWare.IsError(err))
            {
                return err;
            }

            return (uint)DPPMWare.RetCode.OK;
        }

        /// <summary>
        /// Returns true at the first id found modified and skips the rest. allerr stays true only
        /// while every result so far is null. For results (null, false, null) it turns false at the
        /// second id and the method returns false. All null, or an empty list, gives null.
        /// </summary>
        private Nullable<bool> IsAnyPropertiesModified(params uint[] propIDList)
        {
            bool allerr = true;
            foreach (var propID in propIDList)
            {
                var modified = this.IsPropertyModified(propID);

                if ((modified.HasValue) && (modified.Value == true))
                {
                    // 真が1つでもあれば真
                    return true;
                }
                allerr = allerr && !modified.HasValue;
            }

            if (allerr) {
                // 全部エラーなら
                return null;
            }

            // 真が1つもなくてエラーでないものがあれば偽
            return false;
        }

        /// <summary>
        /// Success here means an exact RetCode.OK, not just that IsError is false. For reads (OK
        /// and off, error), allerr turns true at the second id and null is returned; one OK read
        /// with the state on returns true at once. An empty list gives false.
        /// </summary>
        private Nullable<bool> IsAnyPropertiesStateTrue(params uint[] propIDList)
        {
            bool allerr = false;
            foreach (var propID in propIDList)
            {
                bool state = false;
                uint err = this.GetPropertyStateWithID(propID, out state);

                if ((err == (uint)DPPMWare.RetCode.OK) && (state == true))
                {
                    // 真が1つでもあれば真
                    return true;
                }
                allerr = allerr || (err != (uint)DPPMWare.RetCode.OK);
            }

            if (!allerr)
            {
                // エラーがひとつもなければ
                return false;
            }

            return null;
        }

        /// <summary>
        /// Reads the white-balance coefficients as a DppWBCoefs struct straight through DPPMWare,
        /// bypassing GetPropertyDataWithID, and hands back the raw return code.
        /// </summary>
        public uint GetClickWhiteBalance(out DPPMWare.DppWBCoefs val)
        {
            return DPPMWare.DppMWGetPropertyDataWithID(this.RecipeHandle, 0, DPPMWare.PropID.BasicWbCoefs, 0, out val);
        }
        #endregion
    }
}
