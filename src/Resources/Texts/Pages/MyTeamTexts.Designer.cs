namespace ZalteDor.Resources.Texts.Pages {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MyTeamTexts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MyTeamTexts() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZalteDor.Resources.Texts.Pages.MyTeamTexts", typeof(MyTeamTexts).Assembly);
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

        internal static string Dialog_Accepted {
            get {
                return ResourceManager.GetString("Dialog_Accepted", resourceCulture);
            }
        }
        
        internal static string Dialog_Button {
            get {
                return ResourceManager.GetString("Dialog_Button", resourceCulture);
            }
        }
        
        internal static string Dialog_Description {
            get {
                return ResourceManager.GetString("Dialog_Description", resourceCulture);
            }
        }
        
        internal static string Dialog_Planification {
            get {
                return ResourceManager.GetString("Dialog_Planification", resourceCulture);
            }
        }
        
        internal static string Dialog_Rejected {
            get {
                return ResourceManager.GetString("Dialog_Rejected", resourceCulture);
            }
        }
        
        internal static string Dialog_Solicitation {
            get {
                return ResourceManager.GetString("Dialog_Solicitation", resourceCulture);
            }
        }
        
        internal static string Expander_Workers_Actions {
            get {
                return ResourceManager.GetString("Expander_Workers_Actions", resourceCulture);
            }
        }
        
        internal static string Expander_Workers_Anomalies {
            get {
                return ResourceManager.GetString("Expander_Workers_Anomalies", resourceCulture);
            }
        }
        
        internal static string Expander_Workers_Calendar {
            get {
                return ResourceManager.GetString("Expander_Workers_Calendar", resourceCulture);
            }
        }
        
        internal static string Expander_Workers_ClockIns {
            get {
                return ResourceManager.GetString("Expander_Workers_ClockIns", resourceCulture);
            }
        }
        
        internal static string Expander_Workers_Clocks {
            get {
                return ResourceManager.GetString("Expander_Workers_Clocks", resourceCulture);
            }
        }
        
        internal static string Expander_Workers_CurrentState {
            get {
                return ResourceManager.GetString("Expander_Workers_CurrentState", resourceCulture);
            }
        }
        
        internal static string Expander_Workers_WorkerTypeDay {
            get {
                return ResourceManager.GetString("Expander_Workers_WorkerTypeDay", resourceCulture);
            }
        }
        
        internal static string Home_Actions_Label {
            get {
                return ResourceManager.GetString("Home_Actions_Label", resourceCulture);
            }
        }
        
        internal static string Home_JustifiedWorkers {
            get {
                return ResourceManager.GetString("Home_JustifiedWorkers", resourceCulture);
            }
        }
        
        internal static string Home_NewAusentias {
            get {
                return ResourceManager.GetString("Home_NewAusentias", resourceCulture);
            }
        }
        
        internal static string Home_NoJustifyWorkers {
            get {
                return ResourceManager.GetString("Home_NoJustifyWorkers", resourceCulture);
            }
        }
        
        internal static string Home_Notifications {
            get {
                return ResourceManager.GetString("Home_Notifications", resourceCulture);
            }
        }
        
        internal static string Home_PendingNotifications {
            get {
                return ResourceManager.GetString("Home_PendingNotifications", resourceCulture);
            }
        }
        
        internal static string Home_PlanificationsButton {
            get {
                return ResourceManager.GetString("Home_PlanificationsButton", resourceCulture);
            }
        }
        
        internal static string Home_RefreshLabel {
            get {
                return ResourceManager.GetString("Home_RefreshLabel", resourceCulture);
            }
        }
        
        internal static string Home_WorkersButton {
            get {
                return ResourceManager.GetString("Home_WorkersButton", resourceCulture);
            }
        }
        
        internal static string Home_WorkersCompany {
            get {
                return ResourceManager.GetString("Home_WorkersCompany", resourceCulture);
            }
        }
        
        internal static string Home_WorkersHome {
            get {
                return ResourceManager.GetString("Home_WorkersHome", resourceCulture);
            }
        }
        
        internal static string Home_WorkersWork {
            get {
                return ResourceManager.GetString("Home_WorkersWork", resourceCulture);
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
        
        internal static string Loading_Requests {
            get {
                return ResourceManager.GetString("Loading_Requests", resourceCulture);
            }
        }
        
        internal static string Loading_WhoIsIn {
            get {
                return ResourceManager.GetString("Loading_WhoIsIn", resourceCulture);
            }
        }
        
        internal static string Loading_Workers {
            get {
                return ResourceManager.GetString("Loading_Workers", resourceCulture);
            }
        }
        
        internal static string Loadings_SendingAction {
            get {
                return ResourceManager.GetString("Loadings_SendingAction", resourceCulture);
            }
        }
        
        internal static string NoValuesAller_Description {
            get {
                return ResourceManager.GetString("NoValuesAller_Description", resourceCulture);
            }
        }
        
        internal static string NoValuesAllert_Title {
            get {
                return ResourceManager.GetString("NoValuesAllert_Title", resourceCulture);
            }
        }
        
        internal static string PendingPlanification_Title {
            get {
                return ResourceManager.GetString("PendingPlanification_Title", resourceCulture);
            }
        }
        
        internal static string Planification_DatePickerTitle {
            get {
                return ResourceManager.GetString("Planification_DatePickerTitle", resourceCulture);
            }
        }
        
        internal static string Planification_RejectPlanification {
            get {
                return ResourceManager.GetString("Planification_RejectPlanification", resourceCulture);
            }
        }
        
        internal static string Planifications_AcceptPlanification {
            get {
                return ResourceManager.GetString("Planifications_AcceptPlanification", resourceCulture);
            }
        }
        
        internal static string Planifications_NamePlanification {
            get {
                return ResourceManager.GetString("Planifications_NamePlanification", resourceCulture);
            }
        }
        
        internal static string Planifications_PlanningsLabel {
            get {
                return ResourceManager.GetString("Planifications_PlanningsLabel", resourceCulture);
            }
        }
        
        internal static string Planifications_StatusPlanifications {
            get {
                return ResourceManager.GetString("Planifications_StatusPlanifications", resourceCulture);
            }
        }
        
        internal static string Planifications_TabbedPlanifications {
            get {
                return ResourceManager.GetString("Planifications_TabbedPlanifications", resourceCulture);
            }
        }
        
        internal static string Planifications_TabbedSolicitations {
            get {
                return ResourceManager.GetString("Planifications_TabbedSolicitations", resourceCulture);
            }
        }
        
        internal static string Planifications_Title {
            get {
                return ResourceManager.GetString("Planifications_Title", resourceCulture);
            }
        }
        
        internal static string Planifications_TypePlanification {
            get {
                return ResourceManager.GetString("Planifications_TypePlanification", resourceCulture);
            }
        }
        
        internal static string Planifications_WorkerLabel {
            get {
                return ResourceManager.GetString("Planifications_WorkerLabel", resourceCulture);
            }
        }
        
        internal static string Planifications_WorkerPlanifications {
            get {
                return ResourceManager.GetString("Planifications_WorkerPlanifications", resourceCulture);
            }
        }
        
        internal static string Profile_CountersLabel {
            get {
                return ResourceManager.GetString("Profile_CountersLabel", resourceCulture);
            }
        }
        
        internal static string Profile_InputsLabel {
            get {
                return ResourceManager.GetString("Profile_InputsLabel", resourceCulture);
            }
        }
        
        internal static string Profile_ManagerLabel {
            get {
                return ResourceManager.GetString("Profile_ManagerLabel", resourceCulture);
            }
        }
        
        internal static string Profile_ShiftLabel {
            get {
                return ResourceManager.GetString("Profile_ShiftLabel", resourceCulture);
            }
        }
        
        internal static string Profile_ValuesLabel {
            get {
                return ResourceManager.GetString("Profile_ValuesLabel", resourceCulture);
            }
        }
        
        internal static string Track {
            get {
                return ResourceManager.GetString("Track", resourceCulture);
            }
        }
        
        internal static string Views_WorkerNoScheduleTime {
            get {
                return ResourceManager.GetString("Views_WorkerNoScheduleTime", resourceCulture);
            }
        }
        
        internal static string Views_WorkerStartToEndTime {
            get {
                return ResourceManager.GetString("Views_WorkerStartToEndTime", resourceCulture);
            }
        }
        
        internal static string Workers_CalendarLabel {
            get {
                return ResourceManager.GetString("Workers_CalendarLabel", resourceCulture);
            }
        }
        
        internal static string Workers_ClocksLabel {
            get {
                return ResourceManager.GetString("Workers_ClocksLabel", resourceCulture);
            }
        }
        
        internal static string Workers_EmptyLabel {
            get {
                return ResourceManager.GetString("Workers_EmptyLabel", resourceCulture);
            }
        }
        
        internal static string Workers_NameWorker {
            get {
                return ResourceManager.GetString("Workers_NameWorker", resourceCulture);
            }
        }
        
        internal static string Workers_SearchLabel {
            get {
                return ResourceManager.GetString("Workers_SearchLabel", resourceCulture);
            }
        }
        
        internal static string Workers_Title {
            get {
                return ResourceManager.GetString("Workers_Title", resourceCulture);
            }
        }
        
        internal static string Workers_TypeOfDay {
            get {
                return ResourceManager.GetString("Workers_TypeOfDay", resourceCulture);
            }
        }
        
        internal static string Workers_WorkersLabel {
            get {
                return ResourceManager.GetString("Workers_WorkersLabel", resourceCulture);
            }
        }
    }
}
