namespace ZalteDor.Resources.Texts.Pages {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class VirtualCardText {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal VirtualCardText() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalteDor.Resources.Texts.Pages.VirtualCardText", typeof(VirtualCardText).Assembly);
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
        
        internal static string BLE_Disabled {
            get {
                return ResourceManager.GetString("BLE_Disabled", resourceCulture);
            }
        }
        
        internal static string BLE_LoadingText {
            get {
                return ResourceManager.GetString("BLE_LoadingText", resourceCulture);
            }
        }
        
        internal static string IncidenceTitle {
            get {
                return ResourceManager.GetString("IncidenceTitle", resourceCulture);
            }
        }
        
        internal static string NotSendBLEData1 {
            get {
                return ResourceManager.GetString("NotSendBLEData1", resourceCulture);
            }
        }
        
        internal static string QrCode_Description {
            get {
                return ResourceManager.GetString("QrCode_Description", resourceCulture);
            }
        }
        
        internal static string QrCode_Title {
            get {
                return ResourceManager.GetString("QrCode_Title", resourceCulture);
            }
        }
        
        internal static string SendBLEData1 {
            get {
                return ResourceManager.GetString("SendBLEData1", resourceCulture);
            }
        }
        
        internal static string SendBLEData2 {
            get {
                return ResourceManager.GetString("SendBLEData2", resourceCulture);
            }
        }
        
        internal static string SkiaContentView_Message {
            get {
                return ResourceManager.GetString("SkiaContentView_Message", resourceCulture);
            }
        }
        
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
    }
}
