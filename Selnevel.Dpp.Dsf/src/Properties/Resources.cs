/*
 * Gives typed access to this assembly's embedded resources. A ResourceManager is created on first
 * use and cached, and each property looks up one bitmap by name through it. Lookups use the
 * Culture override when it is set. The twelve bitmap properties fall into three groups of four
 * name variants.
 */
namespace Selnevel.Dpp.Dsf.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        /// <summary>
        /// Null until the first read of ResourceManager, then reused for every later lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// While this is null, ResourceManager.GetObject uses the thread's current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    // The base name must match the embedded resources name in this assembly; if it
                    // does not, every lookup below fails.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selnevel.Dpp.Dsf.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Setting this changes the culture for every later bitmap lookup in this class, not just
        /// the next one.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap W_heif_L_N {
            get {
                // GetObject returns null when no resource has this name, and the cast then passes
                // the null through. A resource of another type makes the cast throw
                // InvalidCastException.
                object obj = ResourceManager.GetObject("W_heif_L_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Same lookup and cast as W_heif_L_N, using the name of this property.
        /// </summary>
        internal static global::System.Drawing.Bitmap W_heif_M_N {
            get {
                object obj = ResourceManager.GetObject("W_heif_M_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap W_heif_S_N {
            get {
                object obj = ResourceManager.GetObject("W_heif_S_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap W_heif_SS_N {
            get {
                object obj = ResourceManager.GetObject("W_heif_SS_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The movie group repeats the heif pattern with four name variants, each looked up by its
        /// own name.
        /// </summary>
        internal static global::System.Drawing.Bitmap W_movie_L_N {
            get {
                object obj = ResourceManager.GetObject("W_movie_L_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap W_movie_M_N {
            get {
                object obj = ResourceManager.GetObject("W_movie_M_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap W_movie_S_N {
            get {
                object obj = ResourceManager.GetObject("W_movie_S_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap W_movie_SS_N {
            get {
                object obj = ResourceManager.GetObject("W_movie_SS_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// The question group follows the same pattern; each property does a fresh GetObject call
        /// on every read.
        /// </summary>
        internal static global::System.Drawing.Bitmap W_question_L_N {
            get {
                object obj = ResourceManager.GetObject("W_question_L_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap W_question_M_N {
            get {
                object obj = ResourceManager.GetObject("W_question_M_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap W_question_S_N {
            get {
                object obj = ResourceManager.GetObject("W_question_S_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap W_question_SS_N {
            get {
                object obj = ResourceManager.GetObject("W_question_SS_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
