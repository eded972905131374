/*
 * Gives typed access to a set of localized strings named LOCALnnnn, all held in one embedded
 * resource set. Each static property passes its own name as the key to one shared ResourceManager,
 * together with the culture held in Culture, and returns the string the manager finds. No string
 * is stored in this class, so every read is a fresh lookup. The manager is built on the first read
 * of any property and reused after that. Both fields are static, so setting Culture changes the
 * language of every later read in the process.
 */
namespace DAPStrings.Properties {
    /// <summary>
    /// The LOCALnnnn strings, read from DAPStrings.Properties.Resources.resources. The texts are
    /// not in this repository; until they are, the value of each id is the id itself.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        /// <summary>
        /// Shared by every property. It stays null until the ResourceManager getter first runs, and
        /// after that it holds the one manager that all lookups go through.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call. It is null by default, and then ResourceManager
        /// resolves each lookup against the calling thread's CurrentUICulture, so a thread whose UI
        /// culture is de-DE gets German texts if a matching satellite assembly exists.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// This explicit internal constructor replaces the public default one, so code outside the
        /// assembly cannot create an instance. Every member is static and nothing in the class
        /// calls the constructor, which is why the analysis warning for uncalled code is
        /// suppressed.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        /// The Advanced state hides this member from default IntelliSense lists. Code in the
        /// assembly can still call GetString on it directly with a name it builds itself.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is built on first use, so loading the type does no resource work.
                // The check is not locked: two threads arriving together may each build a manager.
                // Both managers read the same resources, and the later assignment is the one that
                // is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name and this type's assembly tell the manager to read the embedded
                    // DAPStrings.Properties.Resources.resources for the neutral culture, and
                    // satellite assemblies for other cultures. If the class or namespace is
                    // renamed but the embedded resource is not, every lookup fails with a
                    // missing-resource exception.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DAPStrings.Properties.Resources", typeof(Resources).Assembly);
                    // The field is set only after the constructor returns. If the constructor
                    // throws, resourceMan stays null and the next read tries again.
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // This returns the stored field, not the culture actually used. With nothing set
                // it returns null, even though lookups then run in CurrentUICulture.
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Each property below looks up the resource with the same name as the property. The key is
        /// a string literal, so renaming a property does not change its key, but editing the
        /// literal to a name the resource set lacks breaks that property alone. Names are matched
        /// case-sensitively, because the manager's IgnoreCase keeps its default of false.
        /// </summary>
        internal static string LOCAL0148 {
            get {
                // Worked lookup: with Culture null and a UI culture of de-DE, the manager tries
                // the de-DE resources first, then de, then the neutral set in this assembly. It
                // returns the first LOCAL0148 entry it finds.
                return ResourceManager.GetString("LOCAL0148", resourceCulture);
            }
        }
        
        internal static string LOCAL0149 {
            // Every read calls GetString again. The manager keeps the resource sets it has loaded,
            // so the file is not parsed twice, but the string itself is not kept here, so a change
            // to Culture shows on the very next read.
            get {
                return ResourceManager.GetString("LOCAL0149", resourceCulture);
            }
        }
        
        internal static string LOCAL0150 {
            get {
                return ResourceManager.GetString("LOCAL0150", resourceCulture);
            }
        }
        
        internal static string LOCAL0151 {
            get {
                return ResourceManager.GetString("LOCAL0151", resourceCulture);
            }
        }
        
        internal static string LOCAL0152 {
            get {
                return ResourceManager.GetString("LOCAL0152", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ids jump from 0152 to 0547, and no id in between has a property. LOCAL0553 has none
        /// either, so a string with such an id can be read only through ResourceManager.GetString
        /// with its name.
        /// </summary>
        internal static string LOCAL0547 {
            get {
                return ResourceManager.GetString("LOCAL0547", resourceCulture);
            }
        }
        
        internal static string LOCAL0548 {
            get {
                return ResourceManager.GetString("LOCAL0548", resourceCulture);
            }
        }
        
        internal static string LOCAL0549 {
            get {
                return ResourceManager.GetString("LOCAL0549", resourceCulture);
            }
        }
        
        internal static string LOCAL0550 {
            get {
                return ResourceManager.GetString("LOCAL0550", resourceCulture);
            }
        }
        
        internal static string LOCAL0551 {
            get {
                return ResourceManager.GetString("LOCAL0551", resourceCulture);
            }
        }
        
        internal static string LOCAL0552 {
            get {
                return ResourceManager.GetString("LOCAL0552", resourceCulture);
            }
        }
        
        internal static string LOCAL0554 {
            get {
                return ResourceManager.GetString("LOCAL0554", resourceCulture);
            }
        }
        
        internal static string LOCAL0555 {
            get {
                return ResourceManager.GetString("LOCAL0555", resourceCulture);
            }
        }
        
        internal static string LOCAL0556 {
            get {
                return ResourceManager.GetString("LOCAL0556", resourceCulture);
            }
        }
        
        internal static string LOCAL0557 {
            get {
                return ResourceManager.GetString("LOCAL0557", resourceCulture);
            }
        }
        
        internal static string LOCAL0558 {
            get {
                return ResourceManager.GetString("LOCAL0558", resourceCulture);
            }
        }
        
        /// <summary>
        /// This run is 0778, 0779 and 0782, then 0789 to 0794. Ids 0780, 0781 and 0783 to 0788 have
        /// no property.
        /// </summary>
        internal static string LOCAL0778 {
            get {
                return ResourceManager.GetString("LOCAL0778", resourceCulture);
            }
        }
        
        internal static string LOCAL0779 {
            get {
                return ResourceManager.GetString("LOCAL0779", resourceCulture);
            }
        }
        
        internal static string LOCAL0782 {
            get {
                return ResourceManager.GetString("LOCAL0782", resourceCulture);
            }
        }
        
        internal static string LOCAL0789 {
            get {
                return ResourceManager.GetString("LOCAL0789", resourceCulture);
            }
        }
        
        internal static string LOCAL0790 {
            get {
                return ResourceManager.GetString("LOCAL0790", resourceCulture);
            }
        }
        
        internal static string LOCAL0791 {
            get {
                return ResourceManager.GetString("LOCAL0791", resourceCulture);
            }
        }
        
        internal static string LOCAL0792 {
            get {
                return ResourceManager.GetString("LOCAL0792", resourceCulture);
            }
        }
        
        internal static string LOCAL0793 {
            get {
                return ResourceManager.GetString("LOCAL0793", resourceCulture);
            }
        }
        
        internal static string LOCAL0794 {
            get {
                return ResourceManager.GetString("LOCAL0794", resourceCulture);
            }
        }
        
        /// <summary>
        /// Ids 0938 to 0949 run without a gap. They are followed by the pairs 0955 and 0956, and
        /// 0966 and 0967, and then by LOCAL1224 on its own.
        /// </summary>
        internal static string LOCAL0938 {
            get {
                return ResourceManager.GetString("LOCAL0938", resourceCulture);
            }
        }
        
        internal static string LOCAL0939 {
            get {
                return ResourceManager.GetString("LOCAL0939", resourceCulture);
            }
        }
        
        internal static string LOCAL0940 {
            get {
                return ResourceManager.GetString("LOCAL0940", resourceCulture);
            }
        }
        
        internal static string LOCAL0941 {
            get {
                return ResourceManager.GetString("LOCAL0941", resourceCulture);
            }
        }
        
        internal static string LOCAL0942 {
            get {
                return ResourceManager.GetString("LOCAL0942", resourceCulture);
            }
        }
        
        internal static string LOCAL0943 {
            get {
                return ResourceManager.GetString("LOCAL0943", resourceCulture);
            }
        }
        
        internal static string LOCAL0944 {
            get {
                return ResourceManager.GetString("LOCAL0944", resourceCulture);
            }
        }
        
        internal static string LOCAL0945 {
            get {
                return ResourceManager.GetString("LOCAL0945", resourceCulture);
            }
        }
        
        internal static string LOCAL0946 {
            get {
                return ResourceManager.GetString("LOCAL0946", resourceCulture);
            }
        }
        
        internal static string LOCAL0947 {
            get {
                return ResourceManager.GetString("LOCAL0947", resourceCulture);
            }
        }
        
        internal static string LOCAL0948 {
            get {
                return ResourceManager.GetString("LOCAL0948", resourceCulture);
            }
        }
        
        internal static string LOCAL0949 {
            get {
                return ResourceManager.GetString("LOCAL0949", resourceCulture);
            }
        }
        
        internal static string LOCAL0955 {
            get {
                return ResourceManager.GetString("LOCAL0955", resourceCulture);
            }
        }
        
        internal static string LOCAL0956 {
            get {
                return ResourceManager.GetString("LOCAL0956", resourceCulture);
            }
        }
        
        internal static string LOCAL0966 {
            get {
                return ResourceManager.GetString("LOCAL0966", resourceCulture);
            }
        }
        
        internal static string LOCAL0967 {
            get {
                return ResourceManager.GetString("LOCAL0967", resourceCulture);
            }
        }
        
        internal static string LOCAL1224 {
            get {
                return ResourceManager.GetString("LOCAL1224", resourceCulture);
            }
        }
        
        /// <summary>
        /// Ids 1325 to 1352 skip 1331, 1333 and 1335 to 1340, so properties exist for 1325 to 1330,
        /// 1332, 1334 and 1341 to 1352.
        /// </summary>
        internal static string LOCAL1325 {
            get {
                return ResourceManager.GetString("LOCAL1325", resourceCulture);
            }
        }
        
        internal static string LOCAL1326 {
            get {
                return ResourceManager.GetString("LOCAL1326", resourceCulture);
            }
        }
        
        internal static string LOCAL1327 {
            get {
                return ResourceManager.GetString("LOCAL1327", resourceCulture);
            }
        }
        
        internal static string LOCAL1328 {
            get {
                return ResourceManager.GetString("LOCAL1328", resourceCulture);
            }
        }
        
        internal static string LOCAL1329 {
            get {
                return ResourceManager.GetString("LOCAL1329", resourceCulture);
            }
        }
        
        internal static string LOCAL1330 {
            get {
                return ResourceManager.GetString("LOCAL1330", resourceCulture);
            }
        }
        
        internal static string LOCAL1332 {
            get {
                return ResourceManager.GetString("LOCAL1332", resourceCulture);
            }
        }
        
        internal static string LOCAL1334 {
            get {
                return ResourceManager.GetString("LOCAL1334", resourceCulture);
            }
        }
        
        internal static string LOCAL1341 {
            get {
                return ResourceManager.GetString("LOCAL1341", resourceCulture);
            }
        }
        
        internal static string LOCAL1342 {
            get {
                return ResourceManager.GetString("LOCAL1342", resourceCulture);
            }
        }
        
        internal static string LOCAL1343 {
            get {
                return ResourceManager.GetString("LOCAL1343", resourceCulture);
            }
        }
        
        internal static string LOCAL1344 {
            get {
                return ResourceManager.GetString("LOCAL1344", resourceCulture);
            }
        }
        
        internal static string LOCAL1345 {
            get {
                return ResourceManager.GetString("LOCAL1345", resourceCulture);
            }
        }
        
        internal static string LOCAL1346 {
            get {
                return ResourceManager.GetString("LOCAL1346", resourceCulture);
            }
        }
        
        internal static string LOCAL1347 {
            get {
                return ResourceManager.GetString("LOCAL1347", resourceCulture);
            }
        }
        
        internal static string LOCAL1348 {
            get {
                return ResourceManager.GetString("LOCAL1348", resourceCulture);
            }
        }
        
        internal static string LOCAL1349 {
            get {
                return ResourceManager.GetString("LOCAL1349", resourceCulture);
            }
        }
        
        internal static string LOCAL1350 {
            get {
                return ResourceManager.GetString("LOCAL1350", resourceCulture);
            }
        }
        
        internal static string LOCAL1351 {
            get {
                return ResourceManager.GetString("LOCAL1351", resourceCulture);
            }
        }
        
        internal static string LOCAL1352 {
            get {
                return ResourceManager.GetString("LOCAL1352", resourceCulture);
            }
        }
        
        /// <summary>
        /// The ids here are spread out: 1394, 1396 to 1399, 1403, 1405, 1429 and 1451.
        /// </summary>
        internal static string LOCAL1394 {
            get {
                return ResourceManager.GetString("LOCAL1394", resourceCulture);
            }
        }
        
        internal static string LOCAL1396 {
            get {
                return ResourceManager.GetString("LOCAL1396", resourceCulture);
            }
        }
        
        internal static string LOCAL1397 {
            get {
                return ResourceManager.GetString("LOCAL1397", resourceCulture);
            }
        }
        
        internal static string LOCAL1398 {
            get {
                return ResourceManager.GetString("LOCAL1398", resourceCulture);
            }
        }
        
        internal static string LOCAL1399 {
            get {
                return ResourceManager.GetString("LOCAL1399", resourceCulture);
            }
        }
        
        internal static string LOCAL1403 {
            get {
                return ResourceManager.GetString("LOCAL1403", resourceCulture);
            }
        }
        
        internal static string LOCAL1405 {
            get {
                return ResourceManager.GetString("LOCAL1405", resourceCulture);
            }
        }
        
        internal static string LOCAL1429 {
            get {
                return ResourceManager.GetString("LOCAL1429", resourceCulture);
            }
        }
        
        internal static string LOCAL1451 {
            get {
                return ResourceManager.GetString("LOCAL1451", resourceCulture);
            }
        }
        
        /// <summary>
        /// The last ids are 1523, 1525, 1529, 1639, 1655 and 1732, then 1738 to 1741 without a gap.
        /// </summary>
        internal static string LOCAL1523 {
            get {
                return ResourceManager.GetString("LOCAL1523", resourceCulture);
            }
        }
        
        internal static string LOCAL1525 {
            get {
                return ResourceManager.GetString("LOCAL1525", resourceCulture);
            }
        }
        
        internal static string LOCAL1529 {
            get {
                return ResourceManager.GetString("LOCAL1529", resourceCulture);
            }
        }
        
        internal static string LOCAL1639 {
            get {
                return ResourceManager.GetString("LOCAL1639", resourceCulture);
            }
        }
        
        internal static string LOCAL1655 {
            get {
                return ResourceManager.GetString("LOCAL1655", resourceCulture);
            }
        }
        
        internal static string LOCAL1732 {
            get {
                return ResourceManager.GetString("LOCAL1732", resourceCulture);
            }
        }
        
        internal static string LOCAL1738 {
            get {
                return ResourceManager.GetString("LOCAL1738", resourceCulture);
            }
        }
        
        internal static string LOCAL1739 {
            get {
                return ResourceManager.GetString("LOCAL1739", resourceCulture);
            }
        }
        
        internal static string LOCAL1740 {
            get {
                return ResourceManager.GetString("LOCAL1740", resourceCulture);
            }
        }
        
        /// <summary>
        /// LOCAL1741 is the highest id with a property. Like every property here it has no setter,
        /// so a text is changed by editing the resources, not this class.
        /// </summary>
        internal static string LOCAL1741 {
            get {
                return ResourceManager.GetString("LOCAL1741", resourceCulture);
            }
        }
    }
}
