namespace ZalteDor.Resources.Texts.Errors {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorText {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorText() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalteDor.Resources.Texts.Errors.ErrorText", typeof(ErrorText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string GenericError {
            get {
                return ResourceManager.GetString("GenericError", resourceCulture);
            }
        }
        
        internal static string AnomaliesBorder_Title {
            get {
                return ResourceManager.GetString("AnomaliesBorder_Title", resourceCulture);
            }
        }
        
        internal static string CalendarExpander_ValuesError {
            get {
                return ResourceManager.GetString("CalendarExpander_ValuesError", resourceCulture);
            }
        }
        
        internal static string Clock_OfflinePermissions {
            get {
                return ResourceManager.GetString("Clock_OfflinePermissions", resourceCulture);
            }
        }
        
        internal static string Geolocation_ConnectionRequested {
            get {
                return ResourceManager.GetString("Geolocation_ConnectionRequested", resourceCulture);
            }
        }
        
        internal static string LoginService__NotSameUser {
            get {
                return ResourceManager.GetString("LoginService__NotSameUser", resourceCulture);
            }
        }
        
        internal static string LoginService_NeverLoginOnline {
            get {
                return ResourceManager.GetString("LoginService_NeverLoginOnline", resourceCulture);
            }
        }
        
        internal static string LoginService_NoCredentials {
            get {
                return ResourceManager.GetString("LoginService_NoCredentials", resourceCulture);
            }
        }
        
        internal static string LoginService_OfflineDenied {
            get {
                return ResourceManager.GetString("LoginService_OfflineDenied", resourceCulture);
            }
        }
        
        internal static string Navigation_ClockIn_NoGps {
            get {
                return ResourceManager.GetString("Navigation_ClockIn_NoGps", resourceCulture);
            }
        }
        
        internal static string Navigation_GPSOff_Bluetooth {
            get {
                return ResourceManager.GetString("Navigation_GPSOff_Bluetooth", resourceCulture);
            }
        }
        
        internal static string Navigation_IdCardNotValid {
            get {
                return ResourceManager.GetString("Navigation_IdCardNotValid", resourceCulture);
            }
        }
        
        internal static string NotValidLocation {
            get {
                return ResourceManager.GetString("NotValidLocation", resourceCulture);
            }
        }
        
        internal static string Permissions_BleDenied {
            get {
                return ResourceManager.GetString("Permissions_BleDenied", resourceCulture);
            }
        }
        
        internal static string Permissions_BleDenied_GoSettingsText {
            get {
                return ResourceManager.GetString("Permissions_BleDenied_GoSettingsText", resourceCulture);
            }
        }
        
        internal static string Permissions_ChangePasswordDenied {
            get {
                return ResourceManager.GetString("Permissions_ChangePasswordDenied", resourceCulture);
            }
        }
        
        internal static string Permissions_Denied_GoSettingsButton {
            get {
                return ResourceManager.GetString("Permissions_Denied_GoSettingsButton", resourceCulture);
            }
        }
        
        internal static string Permissions_Denied_Title {
            get {
                return ResourceManager.GetString("Permissions_Denied_Title", resourceCulture);
            }
        }
        
        internal static string Permissions_LocationDenied {
            get {
                return ResourceManager.GetString("Permissions_LocationDenied", resourceCulture);
            }
        }
        
        internal static string Permissions_LocationDenied_BLE {
            get {
                return ResourceManager.GetString("Permissions_LocationDenied_BLE", resourceCulture);
            }
        }
        
        internal static string Permissions_LocationDenied_GoSettingsText {
            get {
                return ResourceManager.GetString("Permissions_LocationDenied_GoSettingsText", resourceCulture);
            }
        }
        
        internal static string Permissions_StorageDenied {
            get {
                return ResourceManager.GetString("Permissions_StorageDenied", resourceCulture);
            }
        }
        
        internal static string Permissions_StorageDenied_GoSettingsText {
            get {
                return ResourceManager.GetString("Permissions_StorageDenied_GoSettingsText", resourceCulture);
            }
        }
        
        internal static string Permissions_StorageDenied_GoSettingsTextFile {
            get {
                return ResourceManager.GetString("Permissions_StorageDenied_GoSettingsTextFile", resourceCulture);
            }
        }
        
        internal static string Permissions_StorageDeniedFile {
            get {
                return ResourceManager.GetString("Permissions_StorageDeniedFile", resourceCulture);
            }
        }
    }
}
