namespace Lantevan.Lss.Logic.Implementation {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultCertificateThumbprint {
            get {
                return ((string)(this["DefaultCertificateThumbprint"]));
            }
            set {
                this["DefaultCertificateThumbprint"] = value;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("exe, bat, cmd, vbs, com, bin, drv, sys, vsd, vxd, scr, dll, ocx, ovl, pif, 386, ca" +
            "b, msi")]
        public string ForbiddenExtensions {
            get {
                return ((string)(this["ForbiddenExtensions"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Lantevan Cryptographic Service Provider")]
        public string DefaultCryptoProviderName {
            get {
                return ((string)(this["DefaultCryptoProviderName"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.2.643.2.2.9")]
        public string HashAlgorithmOid {
            get {
                return ((string)(this["HashAlgorithmOid"]));
            }
        }
    }
}
