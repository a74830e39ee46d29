// Stand-in for the company's server (see Program.cs): the seed data model, loaded from seed.json, and the state kept in memory.
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalteDor.Server;

public class Store
{
    public List<Company> companies = new();
    public Dictionary<string, Session> Sessions = new();
    int next = 1000;
    public string NewId() => (++next).ToString();

    public static Store Load(string path)
    {
        var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(path));
        foreach (var co in store.companies)
        {
            foreach (var u in co.users)
            {
                u.alta = Rel(u.alta);
                foreach (var m in u.marks) m.at = Day(Rel(m.dia)).Add(TimeSpan.Parse(m.hora, CultureInfo.InvariantCulture));
            }
            foreach (var r in co.requests)
            {
                r.dia = Rel(r.dia);
                r.made = Rel(r.made);
                r.dias?.ForEach(s => { s.inicio = Rel(s.inicio); s.fin = Rel(s.fin); });
            }
            foreach (var d in co.documentos.Where(d => d.text != null))
                d.bytes = d.name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? Pdf(d.text) : Encoding.UTF8.GetBytes(d.text);
        }
        return store;
    }

    /// <summary>"+N"/"-N" in the seed means today plus N days; anything else is kept (yyyyMMdd).</summary>
    static string Rel(string s) => s != null && (s[0] == '+' || s[0] == '-') ? DateTime.Today.AddDays(int.Parse(s)).ToString("yyyyMMdd") : s;

    public static DateTime Day(string s) =>
        DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

    /// <summary>A one-page PDF showing the text (lines split on \n), built by hand with its xref table.</summary>
    public static byte[] Pdf(string text)
    {
        var lines = text.Split('\n').Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*");
        var stream = $"BT /F1 12 Tf 16 TL 60 780 Td {string.Join(" ", lines)} ET";
        string[] objs =
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {Encoding.Latin1.GetByteCount(stream)} >>\nstream\n{stream}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
        };
        var sb = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (int i = 0; i < objs.Length; i++)
        {
            offsets.Add(Encoding.Latin1.GetByteCount(sb.ToString()));
            sb.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n");
        }
        int xref = Encoding.Latin1.GetByteCount(sb.ToString());
        sb.Append($"xref\n0 {objs.Length + 1}\n0000000000 65535 f \n");
        offsets.ForEach(o => sb.Append($"{o:D10} 00000 n \n"));
        sb.Append($"trailer\n<< /Size {objs.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(sb.ToString());
    }
}

public record Session(string Token, Company Co, User U, bool Manager);

public class Company
{
    public string host;
    public bool licencia = true;
    public string festivo = "F";
    public List<string> festivos = new();
    public List<ShiftDef> jornadas = new();
    public List<InputGroup> inputs = new();
    public List<Counter> counters = new();
    public List<User> users = new();
    public List<Doc> documentos = new();
    public List<Req> requests = new();

    public User UserById(int id) => users.Find(u => u.id == id);
    public Input Input(string id) => inputs.SelectMany(g => g.lista).FirstOrDefault(i => i.id == id);
    public string CounterOf(string inputId) => inputs.FirstOrDefault(g => g.lista.Any(i => i.id == inputId))?.counter;
}

public class ShiftDef { public string id, texto, inicio, fin; public int color, festiva; }
public class InputGroup { public string tipo_input, counter; public List<Input> lista = new(); }
public class Input { public string id, texto; public int color; public bool noTerminal, isAllowed; }
public class Counter { public string id, texto, color; public int tipo; }
public class Geofence { public double Lat, Lon; public float KmRadius; }

public class User
{
    public int id;
    public string user, pass, name, card, alta;
    public bool manager, mustChange;
    public List<string> rights = new();
    public List<Geofence> geofences = new();
    public string[] semana;
    public List<int> team = new();
    public List<Mark> marks = new();

    public bool Has(string right) => rights.Contains(right);

    public bool InsideGeofences(string geo)
    {
        var p = geo?.Split(',');
        if (geofences.Count == 0 || p == null || p.Length < 2
            || !double.TryParse(p[0], CultureInfo.InvariantCulture, out var lat) || !double.TryParse(p[1], CultureInfo.InvariantCulture, out var lon))
            return geofences.Count == 0;
        double Rad(double d) => d * Math.PI / 180;
        return geofences.Any(g =>
        {
            double a = Math.Pow(Math.Sin(Rad(g.Lat - lat) / 2), 2) + Math.Cos(Rad(lat)) * Math.Cos(Rad(g.Lat)) * Math.Pow(Math.Sin(Rad(g.Lon - lon) / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(a)) <= g.KmRadius;
        });
    }
}

public class Mark { public string dia, hora, sentido, incidencia, geo, tipo; public DateTime at; }

public class Span { public string inicio, fin, incidencia; }

public class Req
{
    public string id, tipo, estado, dia, hora, incidencia, comentario, jornada;
    public int idEmp;
    /// <summary>The day the request was made (yyyyMMdd): a manager's listing selects by it, a worker's by the days asked for.</summary>
    public string made = DateTime.Today.ToString("yyyyMMdd");
    public List<Span> dias, horas;

    /// <summary>Every date the request covers (dia, or each dias range).</summary>
    public IEnumerable<DateTime> Dates() => dias?.Count > 0
        ? dias.SelectMany(s => Enumerable.Range(0, Math.Max(0, (Store.Day(s.fin) - Store.Day(s.inicio)).Days + 1)).Select(i => Store.Day(s.inicio).AddDays(i)))
        : new[] { Store.Day(dia) };

    public object ToJson(Company co) => new
    {
        name = co.UserById(idEmp)?.name, incidencia = int.TryParse(incidencia ?? horas?.FirstOrDefault()?.incidencia, out var i) ? i : 0,
        id, idEmp, tipo, estado, dia, hora, comentario, jornada, dias, horas
    };
}

public class Doc
{
    public string id, name, parent = "-1", mime, text, requestId, signature;
    public int owner;
    public bool folder, signed;
    public DateTime created = DateTime.Today;
    public byte[] bytes;

    public object ToJson(Company co) => new
    {
        IdDocument = id, IsGrid = false,
        Metadata = new
        {
            Owner = co.UserById(owner)?.name ?? co.host, Created = created, Name = name, Private = owner != 0,
            IdContainer = int.TryParse(parent, out var p) ? Math.Max(p, 0) : 0,
            IdElement = owner == 0 ? 0 : int.Parse(requestId ?? id), IdEmployee = owner, Thumbnail = (byte[])null,
            MimeType = folder ? null : mime ?? Mime(name), IsClocking = co.requests.Any(r => r.id == requestId && r.tipo == "M"),
            IsFolder = folder, Parent = parent, Expiration = 0, IsSigned = signed
        }
    };

    static string Mime(string name) => Path.GetExtension(name).ToLowerInvariant() switch
    {
        ".pdf" => "application/pdf", ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".txt" => "text/plain",
        _ => "application/octet-stream"
    };
}
