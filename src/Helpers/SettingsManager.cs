using ZalteDor.Models.Http.Response;
using System.Runtime.CompilerServices;

namespace ZalteDor.Helpers
{
    /// <summary>
    /// Manager session state kept in static members, so every page shares one copy and values last
    /// until changed or the process ends.
    /// </summary>
    public class SettingsManager
    {
        // Indicates if Gestor has switch permissions
        public static bool IsManagerSimpleAccess;
        // Para controlar si estoy en gestor simple para poder
        // Saber si darle a atrás y poder salir
        public static bool IsPendingRequestManager;
        // Controlar si refrescar la colección o no
        public static bool NeedRefreshRequests;
        // Cuando vuelvo a la página de trabajadores si hay cambios refresca la cclection. Necesitado porque cuando gestor hace login, puede no tener incidencias, sino hay que cargarlas
        public static bool NeedRefreshWorkers;
        // Necesitado pora actualizar las planificaciones
        public static bool NeedRefreshPendingPlanification;
        // Necesitado cuando volvemos de editar la planificacion de un trabajador.
        public static string CurrentWorkerFilter;


        // Necesito estoa guardados mientras el gestor hace operaciones con los trabajadores
        public static List<Counter> ManagerCounters = new List<Counter>();
        /// <summary>
        /// These lists start empty, not null, so Find returns null instead of throwing before any
        /// data is loaded.
        /// </summary>
        public static List<Shift> ManagerShifts = new List<Shift>();
        public static List<Input> ManagerInputs = new List<Input>();
        public static List<WorkerModel> Workers { get; set; } = new List<WorkerModel>();

        /// <summary>
        /// Both values are plain statics and only change when some page assigns them.
        /// </summary>
        public static int PendingPlanifications { get; set; }
        public static bool UserHasDoLogoutManager { get; set; }

        /// <summary>
        /// Storage key names; renaming one leaves values saved under the old key unreachable.
        /// </summary>
        public const string MANAGER_VINCULATED_USER = "manager_vinculated_user";
        public const string MANAGER_HOST = "manager_host";
        public const string MANAGER_USER = "manager_user";
        public const string MANAGER_PASS = "manager_pass";
        public const string HAVEUSER_MYTEAM_ENABLE = "user_myteam_enable";


    }
}
