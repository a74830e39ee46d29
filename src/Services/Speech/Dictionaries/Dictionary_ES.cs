/*
 * Spanish keyword lists that a spoken word is matched against. Each list is built once, when the
 * class is first used, by splitting a space-separated string, so every entry is a single word.
 * Matching goes through ComparatorUtility, which drops case, accents and anything that is not a
 * letter or digit from both sides, so "Muéstrame" matches the entry "muestrame". A word may sit in
 * several lists. For example, "mañana" is in Subject_Day, Subject_Morning and Tomorrow, so one
 * spoken word can hit all three.
 */
namespace ZalteDor.Services.Speech.Dictionaries;

/// <summary>
/// Spanish words the analyser looks for, one word an entry (compared without case, accents or
/// punctuation). Months are in calendar order; Numbers holds 1..31 as digits, then as words.
/// </summary>
public static class Dictionary_ES
{
    /// <summary>
    /// Splits on a single space. Each list string must keep exactly one space between words, or the
    /// split yields an empty entry.
    /// </summary>
    static List<string> Words(string words) => words.Split(' ').ToList();

    /// <summary>
    /// The verb forms listed here are simplified by the comparer, so "ábreme" and "abreme" count as
    /// one word.
    /// </summary>
    public static readonly List<string> Action_Navigate = Words("ir ve vete vamos voy abrir abre abreme navegar navega llevame lleva entrar entra acceder accede");
    /// <summary>
    /// Entries with ñ still match: the comparer splits ñ into n and a mark and drops the mark on
    /// both sides. "enseñame" and "ensename" therefore compare equal.
    /// </summary>
    public static readonly List<string> Actions_Show = Words("ver veo mostrar muestra muestrame enseñar enseña enseñame consultar consulta mirar mira revisar revisa visualizar");
    public static readonly List<string> Actions_Give = Words("dame dime dar decir obtener obten proporciona proporcionar");
    public static readonly List<string> Actions_Create = Words("hacer haz hazme crear crea registrar registra realizar realiza pedir pide solicitar solicita añadir añade generar");
    public static readonly List<string> Actions_Edit = Words("editar edita cambiar cambia modificar modifica alternar");
    public static readonly List<string> Actions_Activate = Words("activar activa activame encender enciende habilitar habilita");
    public static readonly List<string> Actions_Deactivate = Words("desactivar desactiva apagar apaga deshabilitar deshabilita quitar quita");
    public static readonly List<string> Actions_Desconect = Words("desconectar desconecta desconectame salir cerrar cierra logout");

    public static readonly List<string> Subject_ClockIn = Words("fichaje fichajes fichar ficho marcaje marcajes marcar");
    public static readonly List<string> Subject_Clocks = Words("registros historial horas jornadas jornada horario");
    public static readonly List<string> Subject_Calendar = Words("calendario agenda");
    /// <summary>
    /// "tarjeta" and "virtual" are separate entries, so either word alone matches this subject.
    /// </summary>
    public static readonly List<string> Subject_VirtualCard = Words("tarjeta virtual");
    public static readonly List<string> Subject_QrCode = Words("qr codigo");
    public static readonly List<string> Subject_Planifications = Words("solicitudes solicitud peticiones peticion vacaciones planificaciones planificacion permisos permiso ausencia ausencias");
    public static readonly List<string> Subject_Documents = Words("documentos documento nominas nomina archivos");
    public static readonly List<string> Subject_Password = Words("contraseña clave password");
    public static readonly List<string> Subject_DigitalSign = Words("firma firmar firmas");
    public static readonly List<string> Subject_Anomalies = Words("anomalias anomalia errores problemas");
    /// <summary>
    /// "mañana" is also in Subject_Morning and Tomorrow.
    /// </summary>
    public static readonly List<string> Subject_Day = Words("dia fecha hoy mañana ayer");
    public static readonly List<string> Subject_Biometrics = Words("biometria biometrico biometrica huella");
    public static readonly List<string> Subject_MyTeam = Words("equipo responsable manager gestor");
    public static readonly List<string> Subject_Workers = Words("trabajadores trabajador trabajadora empleados empleado empleada compañeros compañero personal");
    public static readonly List<string> Subject_Week = Words("semana semanas semanal");

    /// <summary>
    /// Calendar order matters. ToSpanishMonthNumber returns index + 1, so "diciembre" at index 11
    /// gives 12.
    /// </summary>
    public static readonly List<string> Months = Words("enero febrero marzo abril mayo junio julio agosto septiembre octubre noviembre diciembre");
    /// <summary>
    /// The digit strings "1".."31" take indexes 0..30, and the words start at index 31.
    /// ToSpanishNumber folds an index with % 31 + 1, so "veinte" at index 50 gives 50 % 31 + 1 =
    /// 20, and "treinta" at index 60 gives 30. Both parts must stay in ascending order for that
    /// fold to hold.
    /// </summary>
    public static readonly List<string> Numbers = Enumerable.Range(1, 31).Select(n => n.ToString()).Concat(Words(
        "uno dos tres cuatro cinco seis siete ocho nueve diez once doce trece catorce quince dieciseis diecisiete dieciocho diecinueve " +
        "veinte veintiuno veintidos veintitres veinticuatro veinticinco veintiseis veintisiete veintiocho veintinueve treinta")).ToList();
    public static readonly List<string> Fast = Words("rapido rapida rapidamente express directo");
    public static readonly List<string> Subject_Next = Words("siguiente proxima proximo viene posterior");
    public static readonly List<string> Subject_Past = Words("pasada pasado anterior previa ultima");
    public static readonly List<string> Subject_Morning = Words("mañana matutinos temprano");
    public static readonly List<string> Subject_Afternoon = Words("tarde tardes mediodia");
    public static readonly List<string> Subject_Night = Words("noche noches nocturnos");
    /// <summary>
    /// Repeats a word from Subject_Day and Subject_Morning, so the caller can tell "tomorrow" apart
    /// from the time-of-day sense.
    /// </summary>
    public static readonly List<string> Tomorrow = Words("mañana");
    public static readonly List<string> Yesterday = Words("ayer");
    public static readonly List<string> First = Words("primero primer");
    public static readonly List<string> Last = Words("ultimo");
    public static readonly List<string> Subject_Incidences = Words("incidencia motivo tipo causa");
}
