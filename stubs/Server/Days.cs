// Stand-in for the company's server (see Program.cs): one worker's day computed from the shift, the marks and the accepted requests.
using System.Globalization;

namespace ZalteDor.Server;

public class DayCalc
{
    public const string Theo = "S.Min.Jornada_teorica", Worked = "S.Min.Productivas", Centre = "S.Min.Productivas_en_el_centro",
        Outside = "S.Min.Productivas_fuera_del_centro", Justified = "S.Min.Ausencias_justificadas",
        Unjustified = "S.Min.Ausencias_no_justificadas", Balance = "A.Available.Saldo_Diario";

    public DateTime Date;
    public ShiftDef Shift;
    public DateTime Start, End;
    public List<(Mark Mark, bool In)> Marks = new();
    public Dictionary<string, int> Min = new();
    public List<string> Anomalies = new();
    public bool IsIn, JustifiedNow, HasFutureAbsence;
    public string CurrentCounter, AwayCounter;

    public DayCalc(Company co, User u, DateTime date, DateTime now)
    {
        Date = date.Date;
        string ymd = Date.ToString("yyyyMMdd");
        var accepted = co.requests.Where(r => r.idEmp == u.id && r.estado == "A").ToList();
        string shiftId = accepted.LastOrDefault(r => r.tipo == "J" && r.dia == ymd)?.jornada
            ?? (co.festivos.Contains(Date.ToString("MMdd")) ? co.festivo : u.semana?[((int)Date.DayOfWeek + 6) % 7] ?? co.festivo);
        Shift = co.jornadas.Find(s => s.id == shiftId) ?? co.jornadas.First();
        Start = Date + Time(Shift.inicio);
        End = Date + Time(Shift.fin);
        if (End < Start) End = End.AddDays(1);
        // Before the worker's start (alta) a day has no duty.
        bool active = Date >= Store.Day(u.alta ?? "00010101");
        int theo = Shift.festiva == 0 && active ? (int)(End - Start).TotalMinutes : 0;
        bool today = Date == now.Date, closed = Date < now.Date || (today && now > End);

        // Marks in time order: In/Out as sent, Auto (or anything else) toggles; time inside counts by the entry's incidence,
        // time away after an exit with an incidence other than "0" counts by that incidence until the next entry.
        DateTime since = default, gapFrom = default;
        string counter = null, gapCounter = null;
        foreach (var m in u.marks.Where(m => m.at.Date == Date).OrderBy(m => m.at))
        {
            bool isIn = m.sentido switch { "In" or "e" => true, "Out" or "s" => false, _ => !IsIn };
            if (isIn && !IsIn)
            {
                if (gapCounter != null) Add(gapCounter, m.at - gapFrom);
                gapCounter = null;
                since = m.at;
                counter = co.CounterOf(m.incidencia);
                if (counter == Centre && !u.InsideGeofences(m.geo)) counter = Outside;
                if (Marks.Count(x => x.In) == 0 && theo > 0 && m.at > Start.AddMinutes(10))
                    Anomalies.Add($"Entrada tardía a las {m.at:HH:mm} (turno desde las {Shift.inicio})");
            }
            else if (!isIn && IsIn)
            {
                Add(counter, m.at - since);
                if (m.incidencia != "0") { gapCounter = co.CounterOf(m.incidencia); gapFrom = m.at; }
            }
            else Anomalies.Add(isIn ? $"Entrada repetida a las {m.at:HH:mm}" : $"Salida sin entrada a las {m.at:HH:mm}");
            IsIn = isIn;
            Marks.Add((m, isIn));
        }
        if (IsIn && today) { Add(counter, now - since); CurrentCounter = counter; }
        else if (IsIn) Anomalies.Add("Falta el fichaje de salida");
        else if (gapCounter != null)
        {
            var until = today && now < End ? now : End;
            if (until > gapFrom) Add(gapCounter, until - gapFrom);
            if (today && now < End) AwayCounter = gapCounter;
            JustifiedNow = AwayCounter == Justified;
        }
        IsIn &= today;

        // Accepted absences: a day request covers the whole theoretical day, an hour request its slots.
        foreach (var r in accepted.Where(r => (r.tipo == "D" || r.tipo == "H") && r.Dates().Contains(Date)))
            if (r.tipo == "D") { Add(co.CounterOf(r.incidencia), TimeSpan.FromMinutes(theo)); JustifiedNow |= today; }
            else foreach (var h in r.horas ?? new())
            {
                Add(co.CounterOf(h.incidencia), Time(h.fin) - Time(h.inicio));
                JustifiedNow |= today && now >= Date + Time(h.inicio) && now < Date + Time(h.fin);
            }
        HasFutureAbsence = accepted.Any(r => (r.tipo == "D" || r.tipo == "H") && r.Dates().Any(d => d > Date));

        int worked = Get(Centre) + Get(Outside), covered = worked + Get(Justified);
        Min[Theo] = theo;
        Min[Worked] = worked;
        Min[Unjustified] = active && closed ? Math.Max(0, theo - covered) : 0;
        Min[Balance] = active && Date <= now.Date ? covered - theo : 0;
        if (active && closed && theo > 0 && Marks.Count == 0 && Get(Justified) == 0) Anomalies.Add("Sin fichajes en un día laborable");
    }

    static TimeSpan Time(string hhmm) => TimeSpan.TryParseExact(hhmm ?? "", @"hh\:mm", CultureInfo.InvariantCulture, out var t) ? t : TimeSpan.Zero;
    int Get(string id) => Min.GetValueOrDefault(id);
    void Add(string id, TimeSpan t) { if (id != null) Min[id] = Get(id) + (int)t.TotalMinutes; }

    public static string Hhmm(int min) => $"{(min < 0 ? "-" : "")}{Math.Abs(min) / 60:00}:{Math.Abs(min) % 60:00}";

    public List<object> Values(Company co) => co.counters.Select(c => (object)new { id = c.id, valor = Hhmm(Get(c.id)) }).ToList();

    public List<object> Clockings(User u) => Marks.Select(x => (object)new
    {
        tipo = x.Mark.tipo, hora = x.Mark.at.ToString("yyyyMMddHHmmss"), sentido = x.In ? "e" : "s", geo = x.Mark.geo ?? "",
        inputs = new { incidencia = x.Mark.incidencia, status = u.InsideGeofences(x.Mark.geo) ? "ok" : "fuera" }
    }).ToList();

    /// <summary>The states the manager's dashboard counts and the employees filter selects, named as WorkerFilterRequest's flags.</summary>
    public IEnumerable<string> States(DateTime now)
    {
        if (IsIn) { yield return "working"; yield return CurrentCounter == Outside ? "remoteWorking" : "presential"; }
        else if (JustifiedNow) yield return "justifiedAbsence";
        else if (AwayCounter == null && Min[Theo] > 0 && now >= Start && now < End) yield return "noJustifiedAbsence";
        if (HasFutureAbsence) yield return "futureAbsences";
    }
}
