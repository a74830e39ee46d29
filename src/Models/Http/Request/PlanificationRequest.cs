/*
 * Request shapes for planification calls. PlanificationRequestContainer collects typed UI
 * selections: hour, Input, Shift, day, comment and attached documents. AddPlanificationRequest
 * wraps a PlanificationContent whose fields are strings and lists of DayRequest, HourRequest and
 * DocRequest. PlanificationRequest describes a date-range query: it reads the current user's id
 * from Settings.User and formats both dates as strings.
 */
using Settings = ZalteDor.Helpers.Settings;
using ZalteDor.Models.Http.Response;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalteDor.Models.Http.Request
{
    public class PlanificationRequestContainer
    {
        /// <summary>
        /// Starts as an empty collection, so views can bind to it and documents can be added before
        /// any is attached.
        /// </summary>
        public ObservableCollection<DocumentModel> Documents { get; set; } = new ObservableCollection<DocumentModel>(); 

        public PlanificationRequestContainer()
        {
        }

        public TimeSpan HourSelected { get; set; }

        public Input Input { get; set; }

        public Shift Shift { get; set; }

        public DateTime CurrentDay { get; set; }

        public string Comment { get; set; }
    }

    public class PlanificationContent
    {
        public string id { get; set; }

        public string tipo { get; set; }

        public string dia { get; set; }

        public string hora { get; set; }

        public string incidencia { get; set; }

        public string comentario { get; set; }

        public string jornada { get; set; }

        public List<DayRequest> dias { get; set; }

        public List<HourRequest> horas { get; set; }

        public List<DocRequest> docs { get; set; }

        public PlanificationContent() { }
    }

    public class AddPlanificationRequest
    {
        public int id_user { get; set; }

        public int session_user { get; set; }

        public string accion { get; set; }

        public PlanificationContent content { get; set; }

        public AddPlanificationRequest() { }
    }

    public class DayRequest
    {
        public string inicio { get; set; }

        public string fin { get; set; }

        public DayRequest() { }
    }

    public class HourRequest
    {
        public string inicio { get; set; }

        public string fin { get; set; }

        public string incidencia { get; set; }

        public HourRequest() { }
    }

    public class DocRequest
    {
        public string doc { get; set; }

        public string fichero { get; set; }

        public string thumbnail { get; set; }

        public DocRequest() { }
    }

    public class PlanificationRequest
    {
        public string id_user { get; set; }
        public string inicio { get; set; }
        public string fin { get; set; }
        public PlanificationFilter filter { get; set; }

        public PlanificationRequest(DateTime start, DateTime end, PlanificationFilter filter)
        {
            // Reads Settings.User when the object is constructed, so a user must already be set; a
            // null Settings.User throws here.
            this.id_user = Settings.User.Id_User;
            // The yyyyMMdd format gives a four-digit year, two-digit month and two-digit day with
            // no separators, and drops the time of day; fin below uses the same format.
            this.inicio = $"{start:yyyyMMdd}";
            this.fin = $"{end:yyyyMMdd}";
            this.filter = filter;
        }
    }
}
