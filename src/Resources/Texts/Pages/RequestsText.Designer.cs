namespace ZalteDor.Resources.Texts.Pages {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class RequestsText {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal RequestsText() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalteDor.Resources.Texts.Pages.RequestsText", typeof(RequestsText).Assembly);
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
        
        internal static string ActionExpanderTitle {
            get {
                return ResourceManager.GetString("ActionExpanderTitle", resourceCulture);
            }
        }
        
        internal static string AddClocking {
            get {
                return ResourceManager.GetString("AddClocking", resourceCulture);
            }
        }
        
        internal static string ChangeOfDay {
            get {
                return ResourceManager.GetString("ChangeOfDay", resourceCulture);
            }
        }
        
        internal static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        internal static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        internal static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        internal static string Delete_LoadingText {
            get {
                return ResourceManager.GetString("Delete_LoadingText", resourceCulture);
            }
        }
        
        internal static string Delete_PopupDialog {
            get {
                return ResourceManager.GetString("Delete_PopupDialog", resourceCulture);
            }
        }
        
        internal static string Delete_PopupTitle {
            get {
                return ResourceManager.GetString("Delete_PopupTitle", resourceCulture);
            }
        }
        
        internal static string Delete_SuccessDelete {
            get {
                return ResourceManager.GetString("Delete_SuccessDelete", resourceCulture);
            }
        }
        
        internal static string Expander_Actions {
            get {
                return ResourceManager.GetString("Expander_Actions", resourceCulture);
            }
        }
        
        internal static string Expander_Button_Delete {
            get {
                return ResourceManager.GetString("Expander_Button_Delete", resourceCulture);
            }
        }
        
        internal static string Expander_Button_Edit {
            get {
                return ResourceManager.GetString("Expander_Button_Edit", resourceCulture);
            }
        }
        
        internal static string Expander_Button_See {
            get {
                return ResourceManager.GetString("Expander_Button_See", resourceCulture);
            }
        }
        
        internal static string Expander_Button_Share {
            get {
                return ResourceManager.GetString("Expander_Button_Share", resourceCulture);
            }
        }
        
        internal static string Expander_Documents {
            get {
                return ResourceManager.GetString("Expander_Documents", resourceCulture);
            }
        }
        
        internal static string Expander_LoadingText {
            get {
                return ResourceManager.GetString("Expander_LoadingText", resourceCulture);
            }
        }
        
        internal static string Expander_TypeOfDay {
            get {
                return ResourceManager.GetString("Expander_TypeOfDay", resourceCulture);
            }
        }
        
        internal static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        internal static string Hour {
            get {
                return ResourceManager.GetString("Hour", resourceCulture);
            }
        }
        
        internal static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        internal static string Incidence {
            get {
                return ResourceManager.GetString("Incidence", resourceCulture);
            }
        }
        
        internal static string Last180Days {
            get {
                return ResourceManager.GetString("Last180Days", resourceCulture);
            }
        }
        
        internal static string Last30Days {
            get {
                return ResourceManager.GetString("Last30Days", resourceCulture);
            }
        }
        
        internal static string Last365Days {
            get {
                return ResourceManager.GetString("Last365Days", resourceCulture);
            }
        }
        
        internal static string Last60Days {
            get {
                return ResourceManager.GetString("Last60Days", resourceCulture);
            }
        }
        
        internal static string Last7Days {
            get {
                return ResourceManager.GetString("Last7Days", resourceCulture);
            }
        }
        
        internal static string List_Empty {
            get {
                return ResourceManager.GetString("List_Empty", resourceCulture);
            }
        }
        
        internal static string Manager_Accept {
            get {
                return ResourceManager.GetString("Manager_Accept", resourceCulture);
            }
        }
        
        internal static string Manager_Reject {
            get {
                return ResourceManager.GetString("Manager_Reject", resourceCulture);
            }
        }
        
        internal static string NewPlanification {
            get {
                return ResourceManager.GetString("NewPlanification", resourceCulture);
            }
        }
        
        internal static string PermissionDenied_EditClocks {
            get {
                return ResourceManager.GetString("PermissionDenied_EditClocks", resourceCulture);
            }
        }
        
        internal static string Picker_Title {
            get {
                return ResourceManager.GetString("Picker_Title", resourceCulture);
            }
        }
        
        internal static string Planification_Description {
            get {
                return ResourceManager.GetString("Planification_Description", resourceCulture);
            }
        }
        
        internal static string Planification_Status {
            get {
                return ResourceManager.GetString("Planification_Status", resourceCulture);
            }
        }
        
        internal static string Planification_Type {
            get {
                return ResourceManager.GetString("Planification_Type", resourceCulture);
            }
        }
        
        internal static string PlanificationsLabel {
            get {
                return ResourceManager.GetString("PlanificationsLabel", resourceCulture);
            }
        }
        
        internal static string Requests_Loading {
            get {
                return ResourceManager.GetString("Requests_Loading", resourceCulture);
            }
        }
        
        internal static string RequestsLabel {
            get {
                return ResourceManager.GetString("RequestsLabel", resourceCulture);
            }
        }
        
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        internal static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        internal static string Type_ChangeDay {
            get {
                return ResourceManager.GetString("Type_ChangeDay", resourceCulture);
            }
        }
        
        internal static string Type_Clock {
            get {
                return ResourceManager.GetString("Type_Clock", resourceCulture);
            }
        }
        
        internal static string Type_Day {
            get {
                return ResourceManager.GetString("Type_Day", resourceCulture);
            }
        }
        
        internal static string Type_Hour {
            get {
                return ResourceManager.GetString("Type_Hour", resourceCulture);
            }
        }
        
        internal static string WorkerName {
            get {
                return ResourceManager.GetString("WorkerName", resourceCulture);
            }
        }
    }
}
