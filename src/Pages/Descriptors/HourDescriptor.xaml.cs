/*
 * Builds a grid row that shows a time label, an incidence colour circle and an incidence name from
 * any of four schedule or plan types. Each constructor calls InitializeComponent first, because
 * the named elements it fills only exist after that call.
 */
using System.Runtime.CompilerServices;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using System.Net.NetworkInformation;

namespace ZalteDor.Pages.Descriptors;
public partial class HourDescriptor : Grid
{
    public HourDescriptor(ScheduleItem hour)
    {
        InitializeComponent();
        
        HourDescriptorLabel.Text = hour.DisplayHourRange();
        IncidenceColorCircle.Color = hour.ToIncidenceColor();
        IncidenceNameLabel.Text = hour.ToIncidenceName();
    }
    public HourDescriptor(Planification plan) 
    {
        InitializeComponent();
        
        HourDescriptorLabel.Text = plan.hora;
        IncidenceColorCircle.Color = plan.ToInputColor();
        IncidenceNameLabel.Text = plan.ToInputName();
    }
    public HourDescriptor(PlanificationContent plan)
    {
        InitializeComponent();
        
        HourDescriptorLabel.Text = plan.hora;
        // The incidence value is turned into a string so the string extensions can map it to a
        // colour and a name.
        IncidenceColorCircle.Color = plan.incidencia.ToString().ToInputColor();
        IncidenceNameLabel.Text = plan.incidencia.ToString().ToInputName();
    }
    public HourDescriptor(HourRequest hour)
    {
        InitializeComponent();

        // The range text is joined from start and end; for example, inicio "08:00" and fin "09:00"
        // give "08:00 - 09:00".
        HourDescriptorLabel.Text = hour.inicio + " - " + hour.fin;
        IncidenceColorCircle.Color = hour.incidencia.ToInputColor();
        IncidenceNameLabel.Text = hour.incidencia.ToInputName();
    }
}
