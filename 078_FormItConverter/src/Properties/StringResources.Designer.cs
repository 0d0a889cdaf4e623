namespace FormItConverter.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FormItConverter.Properties.StringResources", typeof(StringResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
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
        
        /// <summary>
        ///   Looks up a localized string similar to AddIn.FormIt.ButtonGroup.
        /// </summary>
        internal static string ButtonGroupName {
            get {
                return ResourceManager.GetString("ButtonGroupName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Link FormIt.
        /// </summary>
        internal static string ButtonGroupText {
            get {
                return ResourceManager.GetString("ButtonGroupText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Convert RFA.
        /// </summary>
        internal static string ConvertRFAButtonName {
            get {
                return ResourceManager.GetString("ConvertRFAButtonName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Converts current RFA family into AXM format
        ///.
        /// </summary>
        internal static string ConvertRFAButtonText1 {
            get {
                return ResourceManager.GetString("ConvertRFAButtonText1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to line shown in split button.
        /// </summary>
        internal static string ConvertRFAButtonText2 {
            get {
                return ResourceManager.GetString("ConvertRFAButtonText2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Converts current RFA family into AXM (FormIt Interchange Format) format. Converted AXM model can imported into FormIt&apos;s Conceptual mass modeling tool..
        /// </summary>
        internal static string ConvertRFAButtonTooltip {
            get {
                return ResourceManager.GetString("ConvertRFAButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FormIt Conversion.
        /// </summary>
        internal static string FormitConversionTitle {
            get {
                return ResourceManager.GetString("FormitConversionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FormIt Converters.
        /// </summary>
        internal static string FormitConverterPanelTitle {
            get {
                return ResourceManager.GetString("FormitConverterPanelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import FormIt.
        /// </summary>
        internal static string ImportAXMButtonName {
            get {
                return ResourceManager.GetString("ImportAXMButtonName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 
        ///
        ///Imports an AXM file as a Conceptal Mass into Revit. 
        ///.
        /// </summary>
        internal static string ImportAXMButtonText1 {
            get {
                return ResourceManager.GetString("ImportAXMButtonText1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to line shown in split button.
        /// </summary>
        internal static string ImportAXMButtonText2 {
            get {
                return ResourceManager.GetString("ImportAXMButtonText2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allows the user to select an AXM file and import it into Revit. Once imported, the AXM file will be placed as a Conceptual mass..
        /// </summary>
        internal static string ImportAXMButtonTooltip {
            get {
                return ResourceManager.GetString("ImportAXMButtonTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reload.
        /// </summary>
        internal static string ReloadFamiliesButtonName {
            get {
                return ResourceManager.GetString("ReloadFamiliesButtonName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to line1
        ///line2
        ///.
        /// </summary>
        internal static string ReloadFamiliesButtonText {
            get {
                return ResourceManager.GetString("ReloadFamiliesButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reload FormIt Families.
        /// </summary>
        internal static string ReloadFamiliesButtonTooltip {
            get {
                return ResourceManager.GetString("ReloadFamiliesButtonTooltip", resourceCulture);
            }
        }
    }
}
