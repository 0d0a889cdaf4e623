namespace Autodesk.LCASUIClient {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.12.0.0")]
    public sealed partial class Settings1 : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings1 defaultInstance = ((Settings1)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings1())));
        
        public static Settings1 Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(" https://developer.api.autodesk.com/analysis/v1")]
        public string baseUrl {
            get {
                return ((string)(this["baseUrl"]));
            }
            set {
                this["baseUrl"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public string PoolingPeriod {
            get {
                return ((string)(this["PoolingPeriod"]));
            }
            set {
                this["PoolingPeriod"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("D:\\Autodesk Load Combination Results")]
        public string LCASUILocalPath {
            get {
                return ((string)(this["LCASUILocalPath"]));
            }
            set {
                this["LCASUILocalPath"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00000000-0000-0000-0000-000000000000")]
        public string RoutineId {
            get {
                return ((string)(this["RoutineId"]));
            }
            set {
                this["RoutineId"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("true")]
        public string LCRibbonActive {
            get {
                return ((string)(this["LCRibbonActive"]));
            }
            set {
                this["LCRibbonActive"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string IgnoreDebugMode {
            get {
                return ((string)(this["IgnoreDebugMode"]));
            }
            set {
                this["IgnoreDebugMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ui_state.json")]
        public string LcasUiStateFileName {
            get {
                return ((string)(this["LcasUiStateFileName"]));
            }
            set {
                this["LcasUiStateFileName"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public string ClientUILocalHostActive {
            get {
                return ((string)(this["ClientUILocalHostActive"]));
            }
            set {
                this["ClientUILocalHostActive"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8080/")]
        public string ClientUILocalHost {
            get {
                return ((string)(this["ClientUILocalHost"]));
            }
            set {
                this["ClientUILocalHost"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("850")]
        public string LcasUiMinimalWidth {
            get {
                return ((string)(this["LcasUiMinimalWidth"]));
            }
            set {
                this["LcasUiMinimalWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("950")]
        public int LcasUiDefaultWidth {
            get {
                return ((int)(this["LcasUiDefaultWidth"]));
            }
            set {
                this["LcasUiDefaultWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("950")]
        public int LcasUiDefaultHeight {
            get {
                return ((int)(this["LcasUiDefaultHeight"]));
            }
            set {
                this["LcasUiDefaultHeight"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("684")]
        public string LcasUiMinimalHeight {
            get {
                return ((string)(this["LcasUiMinimalHeight"]));
            }
            set {
                this["LcasUiMinimalHeight"] = value;
            }
        }
    }
}
