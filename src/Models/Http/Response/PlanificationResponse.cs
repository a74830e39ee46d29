/*
 * Planification list reply, with the list held under request. Each Planification has the string
 * fields sent by the server and ScheduleItem lists for days and hours. It also has display
 * members: a modified comment, incidence name and description, a MAUI Color, a
 * current-planification flag and three Enums values.
 */
using Microsoft.Maui.Graphics;
using Enums = ZalteDor.Helpers.Enums;
using System.Collections.Generic;

namespace ZalteDor.Models.Http.Response
{
    public class ScheduleItem
    {
        public string inicio { get; set; }

        public string fin { get; set; }

        public string incidencia { get; set; }

        public ScheduleItem()
        {
        }
    }

    public class Planification
    {
        public string name { get; set; }
        
        /// <summary>
        /// Typed int here, while incidencia is a string in ScheduleItem and in the planification
        /// request classes.
        /// </summary>
        public int incidencia { get; set; }
        
        public string id { get; set; }

        public int idEmp { get; set; }

        public string tipo { get; set; }

        public string estado { get; set; }

        public string dia { get; set; }

        public string hora { get; set; }

        public string comentario { get; set; }

        public string jornada { get; set; }

        /// <summary>
        /// dias and horas share the ScheduleItem shape, so every entry in either list has inicio,
        /// fin and incidencia strings.
        /// </summary>
        public List<ScheduleItem> dias { get; set; }

        public List<ScheduleItem> horas { get; set; }

        public string ComentarioModified{ get; set; }

        public string IncidenceName{ get; set; }

        public string IncidenceDescription { get; set; }

        /// <summary>
        /// Microsoft.Maui.Graphics.Color, so a view can bind to it directly without an
        /// integer-to-color conversion.
        /// </summary>
        public Color IncidenceColor { get; set; }

        public bool IsCurrentPlanification { get; set; }

        public Enums.PlanDayDuration NumberDays { get; set; }

        public Enums.PlanDayType DayType { get; set; }

        public Enums.PlanHourType HourType { get; set; }

        public Planification()
        {
        }

    }

    public class PlanificationResponse
    {
        public string sesion { get; set; }

        public int op { get; set; }

        public List<Planification> request { get; set; }

        public int origen { get; set; }

        public PlanificationResponse()
        {
        }
    }
}
