/*
 * Builds PDF reports with MigraDoc and opens them with the platform launcher: a monthly timesheet
 * for one user, and a yearly calendar of shift colors with a legend. Both public entry points
 * follow the same order: set docDateTime, create the document, register styles, add a header
 * section, add content, add the footer, then render, save and open the file. The monthly path
 * fetches the month and its planifications from services resolved through ServicesHelpers, checks
 * them, and fills the three total fields before the table is built. The static fields hold state
 * for one report at a time and are overwritten by the next call.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Models.UIModels;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Services.Interfaces;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Resources.Texts.Services;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Color = MigraDocCore.DocumentObjectModel.Color;
using Colors = MigraDocCore.DocumentObjectModel.Colors;
using Style = MigraDocCore.DocumentObjectModel.Style;

namespace ZalteDor.Services;

public static class PdfService
{
    /// <summary>
    /// Date the report describes; it feeds the document title and the saved file name, so it must
    /// be set before CreateDocument and SaveShowPdf run.
    /// </summary>
    private static DateTime docDateTime;
    /// <summary>
    /// Formatted monthly totals written by CalculateTotMonthValues and read by AddTable_Month for
    /// the closing totals row.
    /// </summary>
    private static string totWorked;
    private static string totTheorical;
    private static string dayBalance;

    public static void Init()
    {

    }

    /// <summary>
    /// An empty planification list passes; only a null list fails. A month fails when it is null or
    /// has no days, since the report takes its date from the first day.
    /// </summary>
    static bool ValidateData(MonthModel month, List<Planification> planifications)
    {
        if (month == null)
            return false;

        if (month.Days == null)
            return false;

        if (month.Days.Count <= 0)
            return false;

        if (planifications == null)
            return false;

        return true;
    }

    /// <summary>
    /// Failures from the services, rendering or saving are caught and shown to the user as a
    /// message, so the method never throws to its caller.
    /// </summary>
    public static async Task CreateMonthReport(int yearNumber, int monthNumber, int userId = 0)
    {
        try
        {
            var calendarService = ServicesHelpers.Current.GetService<ICalendarService>();
            var planificationService = ServicesHelpers.Current.GetService<IPlanificationService>();

            // The boolean flags and userId are passed through unchanged to the calendar service;
            // userId defaults to 0.
            var month = await calendarService.GetMonth(yearNumber, monthNumber, false, false, true, userId);
            var sDate = new DateTime(yearNumber, monthNumber, 1);
            var planificationFilterRequest = PlanFilterRequest.Accepted;
            // The plan types are combined flags, so a single request asks for day, hour and clock
            // planifications together.
            PlanType planType = PlanType.Days | PlanType.Hours | PlanType.Clocks;
            PlanUserType planUserType = PlanUserType.Employee;

            var response = await planificationService.GetPlanifications(sDate, planificationFilterRequest, planType, planUserType,
                                                                        2, userId);

            if (!ValidateData(month, response))
            {
                BaseContentPage.ShowMessage(PdfText.ResponseError);
                return;
            }

            // The report date comes from the first listed day, so the title and the file name
            // follow the month the service returned.
            docDateTime = month.Days.First().DateTime.Date;
            var document = CreateDocument();

            SetDocumentStyle(ref document);
            AddHeader_Month(ref document);
            AddGenericInfos(ref document);
            // This must run before AddTable_Month: it writes each day's hour strings and the total
            // fields that the table prints.
            CalculateTotMonthValues(month.Days);
            AddTable_Month(month.Days, response, ref document, planificationService);
            AddFooter(ref document);

            await SaveShowPdf(document);
        }
        catch (Exception ex)
        {
            BaseContentPage.ShowMessage(ex.Message);
        }
    }

    /// <summary>
    /// Unlike the monthly report, this path has no try/catch, so rendering or saving errors reach
    /// the caller.
    /// </summary>
    public static async Task CreateYearReport(List<MonthModel> monthsList, int year, List<SelectorModel> selectors)
    {
        if (monthsList == null || monthsList.Count == 0 || selectors == null || selectors.Count == 0)
        {
            BaseContentPage.ShowMessage(PdfText.ResponseError);
            return;
        }

        // The year report takes its date from the current clock, so its file name uses the current
        // month and year, not the reported year.
        docDateTime = DateTime.Now;
        var document = CreateDocument();

        SetDocumentStyle(ref document);
        AddHeader_Year(year, ref document);

        // Empty paragraph used only as vertical spacing between the header and the grid of months.
        var p = document.LastSection.AddParagraph();
        p.Format.SpaceBefore = Unit.FromCentimeter(0.7);
        p.Format.SpaceAfter = Unit.FromCentimeter(0.7);

        AddTableYear(monthsList, ref document);
        AddLegend_Year(selectors, ref document);
        AddFooter(ref document);

        await SaveShowPdf(document);
    }

    /// <summary>
    /// Reads docDateTime for the title, so callers set that field first. UseCmykColor is off, so
    /// colors are output as RGB.
    /// </summary>
    private static Document CreateDocument() => new()
    {
        Info =
        {
            Title = $"{PdfText.Title} {docDateTime:MMMM} {docDateTime.Year}",
            Subject = PdfText.Subject,
            Author = "Northwind",
            Keywords = PdfText.KeyWord
        },
        UseCmykColor = false
    };

    /// <summary>
    /// Registers the named styles that later steps refer to by string; a renamed style here must
    /// also be renamed where "CustomTemplate", "SpecFooter" and "MyTableStyle" are assigned.
    /// </summary>
    static void SetDocumentStyle(ref Document _document)
    {
        Style style = _document.Styles["Normal"];
        style.Font.Name = "OpenSans";
        style.Font.Color = Colors.Black;
        style.ParagraphFormat.Alignment = ParagraphAlignment.Justify;
        style.ParagraphFormat.PageBreakBefore = false;

        Style stylePage = _document.AddStyle("CustomTemplate", "Normal");
        stylePage.Font.Name = "OpenSans";
        stylePage.Font.Size = 18;
        stylePage.Font.Color = Colors.Black;
        stylePage.Font.Bold = true;
        stylePage.Font.Underline = Underline.None;
        stylePage.ParagraphFormat.Alignment = ParagraphAlignment.Center;

        Style styleFooter = _document.AddStyle("SpecFooter", "Normal");
        styleFooter.Font.Name = "OpenSans";
        styleFooter.Font.Size = 12;
        styleFooter.Font.Color = Colors.Gray;
        styleFooter.Font.Bold = false;
        styleFooter.Font.Underline = Underline.None;
        styleFooter.ParagraphFormat.Alignment = ParagraphAlignment.Left;

        // Right-aligned tab stop at 8cm in the built-in Footer style, which the tab characters in
        // the footer text move to.
        _document.Styles["Footer"].ParagraphFormat.AddTabStop("8cm", TabAlignment.Right);

        Style tableStyle = _document.Styles.AddStyle("MyTableStyle", "Normal");
        tableStyle.Font.Size = 9;
        tableStyle.Font.Color = Colors.DimGray;
    }

    static void AddGenericInfos(ref Document document)
    {
        // First line is the user's name; second is the current date and time in the installed UI
        // culture, title-cased, so every word of the day and month names starts with a capital.
        var infos = $"{Settings.User.Name}\t\n" + $"{CultureInfo.InstalledUICulture.TextInfo.ToTitleCase(DateTime.Now.ToString("dddd, dd MMMM, yyyy HH:mm", CultureInfo.InstalledUICulture))}";
        var p = document.LastSection.AddParagraph(infos);
        p.Format.SpaceBefore = 10;
        p.Format.SpaceAfter = 30;
        p.Format.Alignment = ParagraphAlignment.Center;
        p.AddLineBreak();
    }

    /// <summary>
    /// Pages are numbered through fields that the renderer fills, so the counts are correct however
    /// many pages the table takes.
    /// </summary>
    static void AddFooter(ref Document document)
    {
        var paragraph = new Paragraph();
        paragraph.AddText(" Page ");
        paragraph.AddPageField();
        paragraph.AddText(" of ");
        paragraph.AddNumPagesField();
        paragraph.AddText("\t\tReport powered by ObtaZo");
        paragraph.Style = "SpecFooter";

        Section section = document.LastSection;
        // With separate odd and even footers, the Primary footer is used on odd pages and EvenPage
        // on even pages; the even version also carries a date field.
        section.PageSetup.OddAndEvenPagesHeaderFooter = true;
        section.Footers.Primary.Add(paragraph);

        // Cloned before the tab and date are added, so the odd-page paragraph already placed in
        // Primary stays unchanged.
        var paraFooter = paragraph.Clone();
        paraFooter.AddTab();
        paraFooter.AddText("\tDate: ");
        paraFooter.AddDateField("dddd, MMMM dd, yyyy HH:mm:ss tt");

        section.Footers.EvenPage.Add(paraFooter);
    }

    private static async Task SaveShowPdf(Document document)
    {
        // The name is built only from month and year, so two reports for the same month and year
        // get the same path in the app data directory.
        var fileName = $"{docDateTime:MMMM-yyyy}-Report.pdf";
        var path = Path.Combine(FileSystem.AppDataDirectory, fileName);
        var pdfRenderer = new PdfDocumentRenderer() { Document = document };

        // Rendering must finish before PdfDocument is saved; the file is then handed to the
        // launcher to open as application/pdf.
        pdfRenderer.RenderDocument();
        pdfRenderer.PdfDocument.Save(path);

        await Launcher.OpenAsync(new OpenFileRequest()
        {
            File = new ReadOnlyFile(path, "application/pdf"),
            Title = "TEST TEST"
        });
    }

    /// <summary>
    /// Every layout step after this adds to document.LastSection, so this section must be created
    /// first.
    /// </summary>
    static void AddHeader_Month(ref Document document)
    {
        var section = document.AddSection();
        section.PageSetup.Orientation = Orientation.Portrait;
        section.PageSetup.TopMargin = "1cm";
        section.PageSetup.LeftMargin = 15;
        section.PageSetup.BottomMargin = "3cm";
        section.PageSetup.RightMargin = 15;
        section.PageSetup.PageFormat = PageFormat.A4;
        // Page numbering restarts at 1 for this section, which the footer's page field shows.
        section.PageSetup.StartingNumber = 1;

        var paragraph = section.AddParagraph($"\t{PdfText.Header} {CultureInfo.InstalledUICulture.TextInfo.ToTitleCase(docDateTime.ToString("MMMM-yyyy", CultureInfo.InstalledUICulture))}\t");

        // On Android only, the title gets 10 points of extra space above it.
        if (DeviceInfo.Platform == DevicePlatform.Android)
            paragraph.Format.SpaceBefore = 10;

        paragraph.Style = "CustomTemplate";
    }

    /// <summary>
    /// One row per day plus a totals row and a borderless spacer row. Relies on
    /// CalculateTotMonthValues having filled each day's hour strings and the total fields.
    /// </summary>
    static void AddTable_Month(List<DayModel> daysList, List<Planification> planificationsList, ref Document document, IPlanificationService planificationService)
    {
        Table table = document.LastSection.AddTable();
        table.Style = "MyTableStyle";
        table.Borders.Color = Colors.LightGray;
        table.Borders.Visible = true;
        table.Borders.Width = 0.75;
        table.Rows.LeftIndent = 5;

        // Width is the default page width minus two thirds of the default left margin; the six
        // columns below split it as 1/6 + 1/6 + 1/3 + 1/9 + 1/9 + 1/9, which adds up to exactly
        // the whole width.
        double docSecWidth = (double)document.DefaultPageSetup.PageWidth - (double)document.DefaultPageSetup.LeftMargin / 1.5;

        Column column = table.AddColumn(docSecWidth / 6);
        column.Format.Font.Bold = true;
        column.Format.Alignment = ParagraphAlignment.Center;
        table.AddColumn(docSecWidth / 6).Format.Alignment = ParagraphAlignment.Center;
        table.AddColumn(docSecWidth / 3).Format.Alignment = ParagraphAlignment.Right;
        table.AddColumn(docSecWidth / 9).Format.Alignment = ParagraphAlignment.Center;
        table.AddColumn(docSecWidth / 9).Format.Alignment = ParagraphAlignment.Center;
        table.AddColumn(docSecWidth / 9).Format.Alignment = ParagraphAlignment.Center;

        // A height of at least 1cm lets rows with several clockings grow taller instead of being
        // clipped.
        table.Rows.HeightRule = RowHeightRule.AtLeast;
        table.Rows.Height = "1cm";

        var rowHeader = table.AddRow();
        // HeadingFormat marks this row as a table heading, which MigraDoc repeats at the top of
        // each page the table continues onto.
        rowHeader.HeadingFormat = true;
        rowHeader.Format.Alignment = ParagraphAlignment.Center;
        rowHeader.Format.Font.Bold = true;

        // The order of these six labels must match the cell indexes 0 to 5 used for every day row
        // below.
        var headers = new string[] { PdfText.Date, PdfText.Day, PdfText.Clockings, PdfText.TheoricalHours, PdfText.WorkedHours, PdfText.DailyBalance };

        // Set headers
        for (var i = 0; i < headers.Length; i++)
        {
            rowHeader.Cells[i].AddParagraph(headers[i]);
            rowHeader.Cells[1].Format.Alignment = ParagraphAlignment.Center;
            rowHeader.Cells[i].VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            rowHeader.Shading.Color = Colors.Transparent;
            rowHeader.Borders.Width = 1;
        }


        // Set rows
        foreach (DayModel day in daysList)
        {
            // The planification text for the day is built by the service and printed under the
            // clock lines in the same cell.
            var planText = planificationService.CreatePlanificationTextDayForPdf(day, planificationsList);

            var row = table.AddRow();
            // Row-level settings; the column settings above still give each cell its default
            // alignment.
            row.TopPadding = 1.5;
            row.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
            row.Borders.Left.Width = 0.25;

            // - DATE
            row.Cells[0].AddParagraph(day.DateTime.ToString("dd/MM/yyyy"));

            // - DAY
            var cellDay = row.Cells[1];
            cellDay.Format.Alignment = ParagraphAlignment.Center;
            cellDay.AddParagraph(day.Shift.texto);

            // - CLOCKINGS
            var sb = new StringBuilder();

            foreach (Clocking clock in day.Clockings)
            {
                // Looks up the clocking's incidence by id. An id of "0" is shown as a plain entry
                // or exit based on the direction "e"; any other id shows the incidence text, or
                // none when the id is not in the cached inputs.
                var input = Settings.InputsList.Find(x => x.id == clock.inputs.incidencia);
                var time = clock.hora.ToDateTime();
                var clockHour = time.ToString("HH:mm");

                if (clock.inputs.incidencia == "0")
                {
                    // Only the exact string "e" counts as an entry; any other direction value is
                    // printed as an exit.
                    var direction = clock.sentido.Equals("e") ? PdfText.Entry : PdfText.Exit;
                    // Each clocking goes on its own line: the time as HH:mm, a tab, then the
                    // label.
                    sb.AppendLine($"  {clockHour}\t{direction}");
                }
                else
                {
                    sb.AppendLine($"  {clockHour}\t{input?.texto}");
                }
            }

            // Appended with no line break added, so the planning text starts on the line after the
            // last clocking.
            sb.Append(planText);

            var description = sb.ToString();

            var cellClockings = row.Cells[2];
            cellClockings.Format.Alignment = ParagraphAlignment.Left;
            cellClockings.AddParagraph(description);

            // - THEORETICAL HOURS
            var cellTheorHours = row.Cells[3];
            cellTheorHours.Format.Alignment = ParagraphAlignment.Center;
            cellTheorHours.AddParagraph(day.TheoreticalHours);

            // - WORKED HOURS
            var cellWrkHours = row.Cells[4];
            cellWrkHours.Format.Alignment = ParagraphAlignment.Center;
            cellWrkHours.AddParagraph(day.WorkedHours);

            // - DAY BALANCE
            var cellDayBalance = row.Cells[5];
            cellDayBalance.Format.Alignment = ParagraphAlignment.Center;
            cellDayBalance.AddParagraph(day.DayBalance);
        }

        // Totals row: cells 0 to 2 stay empty and cells 3 to 5 line up under the theoretical,
        // worked and balance columns.
        var lastRow = table.AddRow();
        lastRow.TopPadding = 1.5;
        lastRow.VerticalAlignment = MigraDocCore.DocumentObjectModel.Tables.VerticalAlignment.Center;
        lastRow.Borders.Left.Width = 0.25;

        var totTheoriCell = lastRow.Cells[3];
        totTheoriCell.Format.Alignment = ParagraphAlignment.Center;
        totTheoriCell.Format.Font.Bold = true;
        totTheoriCell.AddParagraph(totTheorical);

        var totWorkedCell = lastRow.Cells[4];
        totWorkedCell.Format.Alignment = ParagraphAlignment.Center;
        totWorkedCell.Format.Font.Bold = true;
        totWorkedCell.AddParagraph(totWorked);

        var totBalanceCell = lastRow.Cells[5];
        totBalanceCell.Format.Font.Bold = true;
        totBalanceCell.Format.Alignment = ParagraphAlignment.Center;
        totBalanceCell.AddParagraph(dayBalance);

        // Borderless empty row that adds space after the totals.
        var spacerRow = table.AddRow();
        spacerRow.Borders.Visible = false;
    }

    /// <summary>
    /// Scans each day's named values, keeps the matching strings on the day for the table, and sums
    /// them in minutes. Values with any other name are ignored. A day with no matching value gets
    /// "00:00" and adds nothing to the totals.
    /// </summary>
    private static void CalculateTotMonthValues(List<DayModel> days)
    {
        int totWorkedMin = 0; // Horas trabajadas
        int totTheoricalMin = 0; // Horas teoricas
        int totDayBalanceMin = 0; // Saldo diario

        // Example: two days with balance values "01:30" and "-00:45" give 90 + (-45) = 45 minutes;
        // a total of -30 would be formatted from 30 and given a leading "-".
        foreach (var day in days)
        {
            foreach (var value in day.Values)
            {
                switch (value.Name)
                {
                    case "S.Min.Productivas":
                        day.WorkedHours = value.Value;
                        totWorkedMin += value.Value.ToMinutes();
                        break;
                    case "S.Min.Jornada_teorica":
                        day.TheoreticalHours = value.Value;
                        totTheoricalMin += value.Value.ToMinutes();
                        break;
                    case "A.Available.Saldo_Diario":
                        day.DayBalance = value.Value;
                        // Only the balance can be negative, so only it goes through Minutes;
                        // worked and theoretical values are converted with ToMinutes directly.
                        totDayBalanceMin += Minutes(value.Value);
                        break;
                }
            }

            if (string.IsNullOrWhiteSpace(day.WorkedHours))
                day.WorkedHours = "00:00";

            if (string.IsNullOrWhiteSpace(day.TheoreticalHours))
                day.TheoreticalHours = "00:00";

            if (string.IsNullOrWhiteSpace(day.DayBalance))
                day.DayBalance = "00:00";
        }

        totTheorical = totTheoricalMin.ToMinutesToHHMM();
        totWorked = totWorkedMin.ToMinutesToHHMM();
        // The sign is taken off before formatting and put back in front, so the formatter only
        // ever gets a non-negative minute count.
        dayBalance = (totDayBalanceMin < 0 ? "-" : "") + Math.Abs(totDayBalanceMin).ToMinutesToHHMM();

        // When the formatter gives "0" for a total, it is replaced with "00:00" to match the
        // per-day default.
        if (totTheorical == "0")
            totTheorical = "00:00";

        if (totWorked == "0")
            totWorked = "00:00";

        if (dayBalance == "0")
            dayBalance = "00:00";
    }

    // A balance may be negative ("-00:30"); the sign applies to the hours and the minutes alike.
    static int Minutes(string hhmm) => hhmm.StartsWith('-') ? -hhmm[1..].ToMinutes() : hhmm.ToMinutes();

    /// <summary>
    /// Same page setup as the monthly header except for a 1cm bottom margin; the title text is
    /// fixed here and not taken from the resource texts.
    /// </summary>
    static void AddHeader_Year(int year, ref Document document)
    {
        var section = document.AddSection();
        section.PageSetup.Orientation = Orientation.Portrait;
        section.PageSetup.TopMargin = "1cm";
        section.PageSetup.LeftMargin = 15;
        section.PageSetup.BottomMargin = "1cm";
        section.PageSetup.RightMargin = 15;
        section.PageSetup.PageFormat = PageFormat.A4;
        section.PageSetup.StartingNumber = 1;

        var paragraph = section.AddParagraph($"\tCalendario laboral Año {year}");

        if (DeviceInfo.Platform == DevicePlatform.Android)
            paragraph.Format.SpaceBefore = 10;

        paragraph.Style = "CustomTemplate";
    }

    /// <summary>
    /// Builds one small seven-column calendar table per month, then places these tables three
    /// across in an outer table, each inside a text frame.
    /// </summary>
    static void AddTableYear(List<MonthModel> months, ref Document _document)
    {
        var section = _document.LastSection;
        var docSecWidth = (double)_document.DefaultPageSetup.PageWidth - (double)_document.DefaultPageSetup.LeftMargin / 1.5;
        // Each month gets a third of the usable width; its seven day columns take rowWidth / 7.5
        // each, so together they fill 7/7.5 of that third.
        var rowWidth = docSecWidth / 3;
        List<Table> tables = [];

        foreach (var month in months)
        {
            var table = new Table()
            {
                Style = "MyTableStyle",
                Borders = { Visible = false, Width = 0.75 },
                Rows =
                {
                    LeftIndent = 5
                }
            };

            table.AddColumn(rowWidth / 7.5);
            table.AddColumn(rowWidth / 7.5);
            table.AddColumn(rowWidth / 7.5);
            table.AddColumn(rowWidth / 7.5);
            table.AddColumn(rowWidth / 7.5);
            table.AddColumn(rowWidth / 7.5);
            table.AddColumn(rowWidth / 7.5);

            var monthNameRow = table.AddRow();
            // Cell 3 is the middle of the seven columns, which centres the month name over the
            // week.
            monthNameRow.Cells[3].AddParagraph(month.Name);
            monthNameRow.Format.Alignment = ParagraphAlignment.Center;
            monthNameRow.Format.Font.Bold = true;

            var dayNamesRow = table.AddRow();
            dayNamesRow.Cells[0].AddParagraph(CalendarText.Day1);
            dayNamesRow.Cells[1].AddParagraph(CalendarText.Day2);
            dayNamesRow.Cells[2].AddParagraph(CalendarText.Day3);
            dayNamesRow.Cells[3].AddParagraph(CalendarText.Day4);
            dayNamesRow.Cells[4].AddParagraph(CalendarText.Day5);
            dayNamesRow.Cells[5].AddParagraph(CalendarText.Day6);
            // Day0 goes in the last column, after Day1 to Day6.
            dayNamesRow.Cells[6].AddParagraph(CalendarText.Day0);

            foreach (var week in month.Weeks)
            {
                var row = table.AddRow();

                // A day's position in the week is its cell index, so a week must hold at most
                // seven days.
                for (var i = 0; i < week.Days.Count; i++)
                {
                    var day = week.Days[i];
                    var cell = row.Cells[i];

                    // Days of this month get a tinted background from their shift color; days from
                    // neighbouring months that fill out the first and last weeks are shown in
                    // light gray with no background.
                    if (day.IsDayOfThisMonth)
                    {
                        cell.AddParagraph(day.DateTime.Day.ToString());
                        // The shift color is turned into hex digits without the "#", and the fixed
                        // prefix is put in front so Color.Parse receives a single hexadecimal
                        // literal.
                        var colorHex = day.Shift.color.ToIntColor().ToHex().Replace("#", "");
                        Color customColor = Color.Parse("0x50" + colorHex);
                        cell.Shading.Color = customColor;
                        cell.Format.Alignment = ParagraphAlignment.Center;
                    }
                    else
                    {
                        cell.AddParagraph(day.DateTime.Day.ToString());
                        cell.Format.Alignment = ParagraphAlignment.Center;
                        cell.Format.Font.Color = Colors.LightGray;
                    }
                }
            }

            tables.Add(table);
        }

        var tableMonths = section.AddTable();
        tableMonths.Style = "MyTableStyle";
        tableMonths.Borders.Visible = false;

        var tableWidth = docSecWidth / 3;
        tableMonths.AddColumn(tableWidth).Format.Alignment = ParagraphAlignment.Center;
        tableMonths.AddColumn(tableWidth).Format.Alignment = ParagraphAlignment.Center;
        tableMonths.AddColumn(tableWidth).Format.Alignment = ParagraphAlignment.Center;

        // Assigned when con is 0; cases 1 and 2 reuse the row created by the latest case 0.
        Row rowMonths = null;

        // Months are placed three to a row, in column con 0..2; each new row starts at column 0.
        var con = 0;

        foreach (var table in tables)
        {
            switch (con)
            {
                // Example: with 12 months, con goes 0,1,2 four times, which gives four rows of
                // three; with 5 months the second row holds only two filled cells.
                case 0:
                    rowMonths = tableMonths.AddRow();
                    var firstFrame = rowMonths.Cells[con].AddTextFrame();
                    firstFrame.Width = docSecWidth / 3;
                    firstFrame.Height = 140;
                    // Each month table is cloned into the frame, so the tables in the list are not
                    // themselves attached to the document.
                    firstFrame.Add(table.Clone());
                    break;
                case 1:
                    var secondFrame = rowMonths.Cells[con].AddTextFrame();
                    secondFrame.Width = docSecWidth / 3;
                    secondFrame.Height = 140;
                    secondFrame.Add(table.Clone());
                    break;
                case 2:
                    var thirdFrame = rowMonths.Cells[con].AddTextFrame();
                    thirdFrame.Width = docSecWidth / 3;
                    thirdFrame.Height = 140;
                    thirdFrame.Add(table.Clone());
                    // Set to -1 so the con++ after the switch brings it back to 0 and the next
                    // month starts a new row.
                    con = -1;
                    break;
                default:
                    break;
            }

            con++;
        }
        
    }

    /// <summary>
    /// Any exception while building the legend is caught and discarded. The table is added to the
    /// section only as the last step, so on failure the report is saved without a legend.
    /// </summary>
    static void AddLegend_Year(List<SelectorModel> selectors, ref Document _document)
    {
        try
        {
            var section = _document.LastSection;
            var docSecWidth = (double)_document.DefaultPageSetup.PageWidth - (double)_document.DefaultPageSetup.LeftMargin / 1.5;
            var rowWidth = docSecWidth / 3;

            var table = new Table()
            {
                Format = { Alignment = ParagraphAlignment.Center },
                Borders = { Visible = true, Color = Colors.LightGray },
                Rows =
                {
                    LeftIndent = 5
                }
            };

            table.AddColumn(rowWidth);
            table.AddColumn(rowWidth);
            table.AddColumn(rowWidth);

            var row = table.AddRow();
            row.TopPadding = 5;
            row.BottomPadding = 5;
            // Title row with the text in the middle of the three columns.
            row.Cells[1].AddParagraph("Legenda");
            var con = 0;
            row = table.AddRow();
            // Selectors fill the row from left to right, three to a row, each cell tinted with the
            // selector's color the same way as the calendar days. After the third cell a new row
            // is added, so a count that is a multiple of three leaves an empty last row.
            foreach (var sel in selectors)
            {
                var colorHex = sel.Color.ToIntColor().ToHex().Replace("#", "");
                var cell = row.Cells[con];
                cell.Shading.Color = Color.Parse("0x50" + colorHex);
                cell.Format.Font.Color = Colors.DimGray;
                cell.Format.Font.Bold = true;
                cell.AddParagraph(sel.Name);

                if (con == 2)
                {
                    con = 0;
                    row = table.AddRow();
                }
                else
                {
                    con++;
                }
            }

            // Added to the section after the month grid, so the legend is printed below it.
            section.Add(table);
        }
        catch { }
    }
}
