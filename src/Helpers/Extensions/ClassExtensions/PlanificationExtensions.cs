/*
 * Turns a Planification, and the request-side PlanificationContent, into display values: type
 * label, status glyph and color, input and shift names and colors, day date and worker name. Name
 * and color lookups go through the string extensions over Settings.InputsList and ShiftsList, so
 * unknown ids give empty text or LimeGreen. IsAllowed checks a plan against the inputs a user may
 * request. The worker name comes from SettingsManager.Workers.
 */
using ZalteDor.Models.Http.Response;
using ZalteDor.Resources.Texts.Pages;

namespace ZalteDor.Helpers.Extensions.ClassExtensions
{
    public static class PlanificationExtensions
    {
        /// <summary>
        /// Types D and M need their single incidencia id in the list. Type H needs the incidencia
        /// of every hour, so an empty horas list passes. Any other type passes. Ids compare as
        /// strings, so incidencia is turned to text first.
        /// </summary>
        public static bool IsAllowed(this Planification plan, List<Input> inputsAllowed)
        {
            return plan.tipo switch
            {
                "D" or "M" => inputsAllowed.Exists(x => x.id == plan.incidencia.ToString()),
                "H" => plan.horas.All(hora => inputsAllowed.Select(x => x.id).Contains(hora.incidencia)),
                _ => true
            };
        }

        /// <summary>
        /// A null plan or an unknown type gives an empty label; the labels come from the localized
        /// RequestsText resources.
        /// </summary>
        public static string ToTypeName(this Planification plan)
        {
            if (plan is null) return string.Empty;
            return plan.tipo switch
            {
                "D" => RequestsText.Type_Day,
                "H" => RequestsText.Type_Hour,
                "M" => RequestsText.Type_Clock,
                "J" => RequestsText.Type_ChangeDay,
                _ => string.Empty,
            };
        }

        public static string ToStatusIcon(this Planification plan)
        {
            if (plan is null) return string.Empty;

            // A and S share a glyph and differ only in ToStatusColor; unknown states show no
            // glyph.
            return plan.estado switch
            {
                "A" => "\uF058",
                "S" => "\uF058",
                "R" => "\uF056",
                "B" => "\uF00D",
                _ => string.Empty
            };
        }

        public static Microsoft.Maui.Graphics.Color ToStatusColor(this Planification plan)
        {
            // A null plan and unknown states fall back to LimeGreen, matching the lookup failures
            // elsewhere.
            if (plan is null) return Colors.LimeGreen;

            return plan.estado switch
            {
                "A" => Color.FromArgb("#87EAC6"),
                "S" => Color.FromArgb("#F8D43D"),
                "R" => Color.FromArgb("#FFCDB2"),
                "B" => Color.FromArgb("#F84646"),
                _ => Colors.LimeGreen
            };
        }

        public static string ToInputName(this Planification plan)
        {
            return plan.incidencia.ToString().ToInputName();
        }
        public static string ToShiftName(this Planification plan)
        {
            return plan.jornada.ToShiftName();
        }
        public static Microsoft.Maui.Graphics.Color ToInputColor(this Planification plan)
        {
            return plan.incidencia.ToString().ToInputColor();
        }
        public static Microsoft.Maui.Graphics.Color ToShiftColor(this Planification plan)
        {
            return plan.jornada.ToShiftColor();
        }
        public static DateTime ToDayDate(this Planification plan)
        {
            return plan.dia.ToDate().Date;
        }
        public static string ToWorkerName(this Planification plan)
        {
            // Linear search by idEmp over the cached workers; a worker that is not there shows
            // "N/A".
            var worker = SettingsManager.Workers.Find(x => x.Id == plan.idEmp);
            if (worker is not null) return worker.Name;
            else return "N/A";
        }

        public static string ToInputName(this Models.Http.Request.PlanificationContent plan)
        {
            return plan.incidencia.ToString().ToInputName();
        }
        public static string ToShiftName(this Models.Http.Request.PlanificationContent plan)
        {
            return plan.jornada.ToShiftName();
        }
        public static Microsoft.Maui.Graphics.Color ToInputColor(this Models.Http.Request.PlanificationContent plan)
        {
            return plan.incidencia.ToString().ToInputColor();
        }
        public static Microsoft.Maui.Graphics.Color ToShiftColor(this Models.Http.Request.PlanificationContent plan)
        {
            return plan.jornada.ToShiftColor();
        }
    }
}
