namespace ZalteDor.Services.Speech.Dictionaries;

/// <summary>
/// Spanish words the analyser looks for, one word an entry (compared without case, accents or
/// punctuation). Months are in calendar order; Numbers holds 1..31 as digits, then as words.
/// </summary>
public static class Dictionary_ES
{
    static List<string> W(string words) => words.Split(' ').ToList();

    public static readonly List<string> Action_Navigate = W("ir ve vete vamos voy abrir abre abreme navegar navega llevame lleva entrar entra acceder accede");
    public static readonly List<string> Actions_Show = W("ver veo mostrar muestra muestrame enseñar enseña enseñame consultar consulta mirar mira revisar revisa visualizar");
    public static readonly List<string> Actions_Give = W("dame dime dar decir obtener obten proporciona proporcionar");
    public static readonly List<string> Actions_Create = W("hacer haz hazme crear crea registrar registra realizar realiza pedir pide solicitar solicita añadir añade generar");
    public static readonly List<string> Actions_Edit = W("editar edita cambiar cambia modificar modifica alternar");
    public static readonly List<string> Actions_Activate = W("activar activa activame encender enciende habilitar habilita");
    public static readonly List<string> Actions_Deactivate = W("desactivar desactiva apagar apaga deshabilitar deshabilita quitar quita");
    public static readonly List<string> Actions_Desconect = W("desconectar desconecta desconectame salir cerrar cierra logout");

    public static readonly List<string> Subject_ClockIn = W("fichaje fichajes fichar ficho marcaje marcajes marcar");
    public static readonly List<string> Subject_Clocks = W("registros historial horas jornadas jornada horario");
    public static readonly List<string> Subject_Calendar = W("calendario agenda");
    public static readonly List<string> Subject_VirtualCard = W("tarjeta virtual");
    public static readonly List<string> Subject_QrCode = W("qr codigo");
    public static readonly List<string> Subject_Planifications = W("solicitudes solicitud peticiones peticion vacaciones planificaciones planificacion permisos permiso ausencia ausencias");
    public static readonly List<string> Subject_Documents = W("documentos documento nominas nomina archivos");
    public static readonly List<string> Subject_Password = W("contraseña clave password");
    public static readonly List<string> Subject_DigitalSign = W("firma firmar firmas");
    public static readonly List<string> Subject_Anomalies = W("anomalias anomalia errores problemas");
    public static readonly List<string> Subject_Day = W("dia fecha hoy mañana ayer");
    public static readonly List<string> Subject_Biometrics = W("biometria biometrico biometrica huella");
    public static readonly List<string> Subject_MyTeam = W("equipo responsable manager gestor");
    public static readonly List<string> Subject_Workers = W("trabajadores trabajador trabajadora empleados empleado empleada compañeros compañero personal");
    public static readonly List<string> Subject_Week = W("semana semanas semanal");

    public static readonly List<string> Months = W("enero febrero marzo abril mayo junio julio agosto septiembre octubre noviembre diciembre");
    public static readonly List<string> Numbers = Enumerable.Range(1, 31).Select(n => n.ToString()).Concat(W(
        "uno dos tres cuatro cinco seis siete ocho nueve diez once doce trece catorce quince dieciseis diecisiete dieciocho diecinueve " +
        "veinte veintiuno veintidos veintitres veinticuatro veinticinco veintiseis veintisiete veintiocho veintinueve treinta")).ToList();
    public static readonly List<string> Fast = W("rapido rapida rapidamente express directo");
    public static readonly List<string> Subject_Next = W("siguiente proxima proximo viene posterior");
    public static readonly List<string> Subject_Past = W("pasada pasado anterior previa ultima");
    public static readonly List<string> Subject_Morning = W("mañana matutinos temprano");
    public static readonly List<string> Subject_Afternoon = W("tarde tardes mediodia");
    public static readonly List<string> Subject_Night = W("noche noches nocturnos");
    public static readonly List<string> Tomorrow = W("mañana");
    public static readonly List<string> Yesterday = W("ayer");
    public static readonly List<string> First = W("primero primer");
    public static readonly List<string> Last = W("ultimo");
    public static readonly List<string> Subject_Incidences = W("incidencia motivo tipo causa");
}
