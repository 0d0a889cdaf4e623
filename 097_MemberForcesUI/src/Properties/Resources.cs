/*
 * Exposes the project's localized strings as static properties. Each property looks up its key
 * through one lazily created ResourceManager, using the culture held in Culture. The dialog and
 * the paste command take their labels, column headers and messages from here.
 */
using System.ComponentModel;
using System.Resources;

namespace MemberForcesUI.Properties {
    /// <summary>
    /// Strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        /// <summary>
        /// Created on the first access to ResourceManager and reused after that.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resources name for this namespace and
                    // file, or every lookup fails with MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MemberForcesUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        /// <summary>
        /// Looks up its own key "StrindFy", which is separate from "StringFy" below. The dialog
        /// uses StringFy for the Fy row.
        /// </summary>
        public static string StrindFy {
            get {
                // GetString returns null when the key is absent from both the chosen culture and
                // the neutral resources.
                return ResourceManager.GetString("StrindFy", resourceCulture);                
            }
        }
        public static string StringBottom {
            get {
                return ResourceManager.GetString("StringBottom", resourceCulture);
            }
        }
        public static string StringCancel {
            get {
                return ResourceManager.GetString("StringCancel", resourceCulture);
            }
        }
        public static string StringEnd {
            get {
                return ResourceManager.GetString("StringEnd", resourceCulture);
            }
        }
        public static string StringFx {
            get {
                return ResourceManager.GetString("StringFx", resourceCulture);
            }
        }
        public static string StringFy {
            get {
                return ResourceManager.GetString("StringFy", resourceCulture);
            }
        }
        public static string StringFz {
            get {
                return ResourceManager.GetString("StringFz", resourceCulture);
            }
        }
        public static string StringHelp {
            get {
                return ResourceManager.GetString("StringHelp", resourceCulture);
            }
        }
        /// <summary>
        /// Message that DoubleValidationRule returns for input it rejects.
        /// </summary>
        public static string StringIncorectValue {
            get {
                return ResourceManager.GetString("StringIncorectValue", resourceCulture);
            }
        }
        public static string StringMemberForces {
            get {
                return ResourceManager.GetString("StringMemberForces", resourceCulture);
            }
        }
        public static string StringMx {
            get {
                return ResourceManager.GetString("StringMx", resourceCulture);
            }
        }
        public static string StringMy {
            get {
                return ResourceManager.GetString("StringMy", resourceCulture);
            }
        }
        public static string StringMz {
            get {
                return ResourceManager.GetString("StringMz", resourceCulture);
            }
        }
        public static string StringOk {
            get {
                return ResourceManager.GetString("StringOk", resourceCulture);
            }
        }
        /// <summary>
        /// Used as both the text and the name of the Ctrl+V paste command.
        /// </summary>
        public static string StringPaste {
            get {
                return ResourceManager.GetString("StringPaste", resourceCulture);
            }
        }
        public static string StringStart {
            get {
                return ResourceManager.GetString("StringStart", resourceCulture);
            }
        }
        public static string StringTop {
            get {
                return ResourceManager.GetString("StringTop", resourceCulture);
            }
        }
    }
}
