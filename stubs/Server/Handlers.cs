// Stand-in for the company's server (see Program.cs): clockings, days, team, requests and documents.
using System.Globalization;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace ZalteDor.Server;

public static partial class Api
{
    static IResult MarkClock(Call c)
    {
        var u = c.U;
        if (u.Has("noMark")) return Code(403);
        if (!DateTime.TryParseExact((string)c.B["hora"], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var at))
            return Refuse(400, "Hora de fichaje no válida.");
        string inc = (string)Obj(c.B["inputs"])["incidencia"] ?? "0", geo = (string)c.B["geo"] ?? "", sentido = (string)c.B["sentido"] ?? "Auto";
        var input = c.Co.Input(inc);
        if (input == null) return Refuse(400, "Incidencia desconocida.");
        if (sentido is not ("In" or "Out" or "Auto")) return Refuse(400, "Sentido de fichaje no válido.");
        bool offline = (bool?)c.B["offline"] ?? false;
        if (offline && !u.Has("offline")) return Refuse(403, "No tienes permiso para fichar sin conexión.");
        if (u.Has("geoAlways") && geo == "") return Refuse(400, "Debes fichar con la ubicación activada.");
        if (geo != "" && !u.InsideGeofences(geo)) return Refuse(403, "Estás fuera de las zonas de fichaje permitidas.");
        if (!u.marks.Any(m => m.at == at))
            u.marks.Add(new Mark { at = at, sentido = sentido, incidencia = inc, geo = geo, tipo = offline ? "offline" : "app" });
        var day = new DayCalc(c.Co, u, at, DateTime.Now);
        bool isIn = day.Marks.Last(x => x.Mark.at == at).In;
        return Results.Text($"{(isIn ? "Entrada" : "Salida")} registrada a las {at:HH:mm} ({input.texto}). " +
                            $"Tiempo trabajado ese día: {DayCalc.Hhmm(day.Min[DayCalc.Worked])}.");
    }

    static IResult Values(Call c)
    {
        var u = Target(c, c.B["id_user"]);
        if (u == null) return Code(403);
        string fecha = (string)c.B["fecha"];
        var date = Store.Day(fecha);
        if (date == DateTime.MinValue) return Refuse(400, "Fecha no válida.");
        var day = new DayCalc(c.Co, u, date, DateTime.Now);
        var clockings = day.Clockings(u);
        return Json(new
        {
            origen = 0, fecha, ef = day.Shift.id, estado = day.IsIn ? 1 : 0, movimientos = clockings, valores = day.Values(c.Co),
            um = (bool?)c.B["um"] == true ? clockings.LastOrDefault() : null, anomalias = day.Anomalies
        });
    }

    static IResult Calendar(Call c)
    {
        var u = Target(c, c.B["id_user"]);
        if (u == null) return Code(403);
        DateTime from = Store.Day((string)c.B["inicio"]), to = Store.Day((string)c.B["fin"]), now = DateTime.Now;
        if (from == DateTime.MinValue || to == DateTime.MinValue) return Refuse(400, "Fechas no válidas.");
        bool withMarks = (bool?)c.B["inputs"] ?? false;
        var days = Enumerable.Range(0, Math.Max(0, (to - from).Days + 1)).Select(i => new DayCalc(c.Co, u, from.AddDays(i), now));
        return Json(new
        {
            session = c.S.Token, op = 0, origen = 0,
            jornadas = days.Select(d => new { fecha = d.Date.ToString("yyyyMMdd"), ef = d.Shift.id, anomalias = d.Anomalies, movimientos = withMarks ? d.Clockings(u) : null })
        });
    }

    static List<(User User, HashSet<string> States)> TeamToday(Call c)
    {
        var now = DateTime.Now;
        return Team(c.Co, c.U).Select(w => (w, new DayCalc(c.Co, w, now, now).States(now).ToHashSet())).ToList();
    }

    static IResult Employees(Call c)
    {
        if (!c.S.Manager) return Code(403);
        var wanted = Obj(c.B["filter"]).Properties().Where(p => (bool?)p.Value == true).Select(p => p.Name).ToList();
        var now = DateTime.Now;
        var workers = TeamToday(c).Where(t => wanted.Count == 0 || wanted.Any(t.States.Contains)).Select(t => Worker(c.Co, t.User, now));
        return Json(new { session = c.S.Token, op = 0, resultado = workers });
    }

    static IResult Dashboard(Call c)
    {
        if (!c.S.Manager) return Code(403);
        var team = TeamToday(c);
        int Count(string state) => team.Count(t => t.States.Contains(state));
        return Json(new
        {
            sesion = c.S.Token, op = 0,
            resultado = new
            {
                Working = Count("working"), Presential = Count("presential"), RemoteWorking = Count("remoteWorking"),
                JustifiedAbsence = Count("justifiedAbsence"), NoJustifiedAbsence = Count("noJustifiedAbsence"), FutureAbsences = Count("futureAbsences")
            }
        });
    }

    static IResult Requests(Call c)
    {
        var f = Obj(c.B["filter"]);
        bool asManager = (bool?)f["isManager"] ?? false;
        if (asManager && !c.S.Manager) return Code(403);
        var u = asManager ? c.U : Target(c, c.B["id_user"]);
        if (u == null) return Code(403);
        var ids = asManager ? u.team : new List<int> { u.id };
        var states = new[] { ("accepted", "A"), ("rejected", "R"), ("requested", "S") }.Where(s => (bool?)f[s.Item1] == true).Select(s => s.Item2).ToList();
        DateTime from = Store.Day((string)c.B["inicio"]), to = Store.Day((string)c.B["fin"]);
        if (to == DateTime.MinValue) to = DateTime.MaxValue;
        var list = c.Co.requests.Where(r => ids.Contains(r.idEmp) && states.Contains(r.estado) && (asManager ? new[] { Store.Day(r.made) } : r.Dates()).Any(d => d >= from && d <= to));
        return Json(new { sesion = c.S.Token, op = 0, request = list.Select(r => r.ToJson(c.Co)), origen = 0 });
    }

    static IResult Answer(bool ok, string id = null, string message = null) => Json(new { result = ok, id, message, msg = message });

    static IResult RequestChange(Call c)
    {
        var content = Obj(c.B["content"]);
        string accion = (string)c.B["accion"], id = (string)content["id"];
        if (Int(c.B["session_user"]) is var su && su != 0 && su != c.U.id) return Code(403);
        if (accion == "C")
        {
            var u = Target(c, c.B["id_user"]);
            if (u == null) return Code(403);
            var r = new Req { idEmp = u.id, estado = "S" };
            string error = Fill(c.Co, u, r, content);
            if (error != null) return Answer(false, null, error);
            r.id = c.St.NewId();
            c.Co.requests.Add(r);
            return Answer(true, r.id);
        }
        var req = c.Co.requests.Find(r => r.id == id);
        if (accion is "A" or "D")
        {
            if (!c.S.Manager) return Code(403);
            if (req == null || !c.U.team.Contains(req.idEmp)) return Answer(false, id, "Solicitud no encontrada.");
            if (req.estado != "S") return Answer(false, id, "La solicitud ya fue resuelta.");
            req.estado = accion == "A" ? "A" : "R";
            if (req.estado == "A" && req.tipo == "M")
                c.Co.UserById(req.idEmp).marks.Add(new Mark
                {
                    at = Store.Day(req.dia) + TimeSpan.ParseExact(req.hora, @"hh\:mm", CultureInfo.InvariantCulture),
                    sentido = "Auto", incidencia = req.incidencia, geo = "", tipo = "request"
                });
            return Answer(true, id);
        }
        if (accion is not ("M" or "E")) return Answer(false, id, "Acción desconocida.");
        if (req == null || req.idEmp != c.U.id) return Answer(false, id, "Solicitud no encontrada.");
        if (req.estado != "S") return Answer(false, id, "Solo se pueden cambiar solicitudes pendientes.");
        if (accion == "E") { c.Co.requests.Remove(req); return Answer(true, id); }
        var edited = new Req { id = req.id, idEmp = req.idEmp, estado = "S", made = req.made };
        string err = Fill(c.Co, c.U, edited, content, req);
        if (err != null) return Answer(false, id, err);
        c.Co.requests[c.Co.requests.IndexOf(req)] = edited;
        return Answer(true, id);
    }

    /// <summary>Fills a request from the app's PlanificationContent; returns the reason it is refused, or null.</summary>
    static string Fill(Company co, User u, Req r, JObject content, Req replacing = null)
    {
        r.tipo = (string)content["tipo"];
        r.dia = (string)content["dia"];
        r.hora = (string)content["hora"];
        r.incidencia = (string)content["incidencia"];
        r.comentario = (string)content["comentario"];
        r.jornada = (string)content["jornada"];
        r.dias = content["dias"]?.ToObject<List<Span>>();
        r.horas = content["horas"]?.ToObject<List<Span>>();
        if (replacing != null && replacing.tipo != r.tipo) return "No se puede cambiar el tipo de la solicitud.";
        if (u.Has("noPlannings")) return "No tienes permiso para hacer solicitudes.";
        bool ValidDay(string d) => Store.Day(d) != DateTime.MinValue;
        bool ValidHour(string h) => TimeSpan.TryParseExact(h ?? "", @"hh\:mm", CultureInfo.InvariantCulture, out _);
        bool ValidDays() => r.dias?.Count > 0 && r.dias.All(s => ValidDay(s.inicio) && ValidDay(s.fin) && string.CompareOrdinal(s.inicio, s.fin) <= 0);
        switch (r.tipo)
        {
            case "D":
                if (!ValidDays() || co.Input(r.incidencia) == null) return "Indica los días y la incidencia.";
                var taken = co.requests.Where(x => x != replacing && x.idEmp == u.id && x.tipo == "D" && x.estado is "S" or "A").SelectMany(x => x.Dates()).ToHashSet();
                if (r.Dates().Any(taken.Contains)) return "Ya tienes una solicitud para alguno de esos días.";
                r.dia = r.hora = r.jornada = null; r.horas = null;
                r.dias.ForEach(s => s.incidencia = r.incidencia);
                return null;
            case "H":
                if (!ValidDays() || !(r.horas?.Count > 0)
                    || !r.horas.All(h => ValidHour(h.inicio) && ValidHour(h.fin) && string.CompareOrdinal(h.inicio, h.fin) < 0 && co.Input(h.incidencia) != null))
                    return "Indica los días, las horas y su incidencia.";
                r.dia = r.hora = r.jornada = r.incidencia = null;
                return null;
            case "M":
                if (u.Has("noEditClockings")) return "No tienes permiso para solicitar fichajes.";
                if (!ValidDay(r.dia) || !ValidHour(r.hora) || co.Input(r.incidencia) == null) return "Indica el día, la hora y la incidencia.";
                r.jornada = null; r.dias = r.horas = null;
                return null;
            case "J":
                if (!ValidDay(r.dia) || co.jornadas.All(s => s.id != r.jornada)) return "Indica el día y el tipo de día.";
                r.hora = r.incidencia = null; r.dias = r.horas = null;
                return null;
            default:
                return "Tipo de solicitud desconocido.";
        }
    }

    static IResult Attach(Call c)
    {
        string id = (string)c.B["id"], name = (string)c.B["fichero"];
        var req = c.Co.requests.Find(r => r.id == id && r.tipo == (string)c.B["tipo"] && (r.idEmp == c.U.id || c.S.Manager && c.U.team.Contains(r.idEmp)));
        byte[] bytes = null;
        try { bytes = Convert.FromBase64String((string)c.B["adjunto"] ?? ""); } catch (FormatException) { }
        if (req == null || bytes == null || bytes.Length == 0 || string.IsNullOrWhiteSpace(name))
            return Json(new { result = false, doc = (string)null, resultado = 1, message = req == null ? "Solicitud no encontrada." : "Adjunto no válido." });
        var doc = new Doc { id = c.St.NewId(), name = name, owner = req.idEmp, requestId = req.id, bytes = bytes, created = DateTime.Now };
        c.Co.documentos.Add(doc);
        return Json(new { result = true, doc = doc.id, resultado = 0, message = (string)null });
    }

    /// <summary>With doc: that document's content in bin. Without: the worker's documents (tipo "E") or a request's attachments.</summary>
    static IResult RequestDoc(Call c)
    {
        var u = Target(c, c.B["id_user"]);
        if (u == null) return Code(403);
        string id = (string)c.B["id"], tipo = (string)c.B["tipo"], docId = (string)c.B["doc"];
        var visible = c.Co.documentos.Where(d => d.owner == 0 || d.owner == u.id);
        if (!string.IsNullOrEmpty(docId))
        {
            var doc = visible.FirstOrDefault(d => d.id == docId && !d.folder);
            return Json(new { list = (object)null, bin = doc?.bytes == null ? null : Convert.ToBase64String(doc.bytes) });
        }
        var list = tipo == "E" || string.IsNullOrEmpty(id)
            ? visible.Where(d => d.requestId == null)
            : visible.Where(d => d.requestId == id && c.Co.requests.Any(r => r.id == id && r.tipo == tipo));
        return Json(new { list = list.Select(d => d.ToJson(c.Co)), bin = (string)null });
    }

    static IResult SignDoc(Call c)
    {
        var sign = Obj(c.B["sign"]);
        string docId = (string)sign["doc"], signature = (string)sign["signature"];
        var doc = c.Co.documentos.Find(d => d.id == docId && d.owner == c.U.id && d.requestId == null && !d.folder);
        bool ok = doc != null && !doc.signed && (doc.mime ?? doc.name).EndsWith("pdf", StringComparison.OrdinalIgnoreCase)
                  && !string.IsNullOrEmpty(signature) && IsBase64(signature);
        if (ok)
        {
            doc.signed = true;
            doc.signature = signature;
            if (doc.text != null) doc.bytes = Store.Pdf($"{doc.text}\n\nFirmado por {c.U.name} el {DateTime.Now:dd/MM/yyyy HH:mm}");
        }
        return Json(new { sesion = c.S.Token, op = 0, resultado = ok });
    }

    static bool IsBase64(string s) => Convert.TryFromBase64String(s, new byte[s.Length], out _);
}
