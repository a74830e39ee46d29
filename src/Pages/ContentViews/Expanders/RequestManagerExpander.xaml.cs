/*
 * Shows a slide-up panel with the details of one planification and lets a manager open or share
 * its attached documents. SetPlanification is the entry point: it closes any panel already shown,
 * fills the labels, decides whether the action buttons show, starts the document load without
 * waiting for it, then slides the panel in. Open and Close animate the vertical offset and a
 * dimmed background. Close also clears the hour rows and hides the documents, so each fill starts
 * empty. The See and Share handlers read the stored planification, so SetPlanification must run
 * before them.
 */
using CommunityToolkit.Maui.Extensions;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Enums;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Pages.Descriptors;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.Views.MyTeam;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;
using System.Globalization;
using System.Text;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class RequestManagerExpander : ContentView
{
	private readonly INetworkService networkService;

	/// <summary>
	/// The binding is OneTime, and the change callback gives both the accept and reject buttons
	/// this same command.
	/// </summary>
	public static readonly BindableProperty ActionCommandProperty =
		BindableProperty.Create("ActionCommand", typeof(Command), typeof(RequestManagerExpander), default(Command), BindingMode.OneTime, null, OnActionCommandChanged);

	public Command ActionCommand
	{
		get
		{
			return (Command)GetValue(ActionCommandProperty);
		}

		set
		{
			SetValue(ActionCommandProperty, value);
		}
	}

	private static void OnActionCommandChanged(BindableObject bindable, object oldValue, object newValue)
	{
		if (bindable is RequestManagerExpander expander)
		{
			expander.AcceptButton.Command = (Command)newValue;
			expander.RejectButton.Command = (Command)newValue;
		}
	}

	private bool isBusy;
	private WorkersRequestsPage pageInstance;
	/// <summary>
	/// Null until SetPlanification runs. See and Share read its tipo and idEmp inside their try, so
	/// a tap before that ends as a shown error message.
	/// </summary>
	private Planification planification;
	public RequestManagerExpander()
	{
		InitializeComponent();

		//services
		networkService = ServicesHelpers.Current.GetService<INetworkService>();
	}

	private async void CloseButtonTapped(object sender, TappedEventArgs e)
	{
		await Close();
	}

	private async void SeeButton_Clicked(object sender, EventArgs e)
	{
		// One flag guards both document buttons, so a second See or Share tap is ignored while
		// a file is opening or sharing. It is checked before the try, so an ignored tap does not
		// run the finally that clears the flag of the tap still running.
		if (isBusy) return;
		isBusy = true;

		try
		{
			await StartLoading();

			// The sender's BindingContext is the DocumentContent item of the row it sits in within
			// DocumentsCollection.
			DocumentContent content = (sender as View).BindingContext as DocumentContent;
			await Services.Statics.FileService.OpenFile(content, planification.tipo, planification.idEmp);
		}
		catch (Exception ex)
		{
			// Any failure to open only shows its message, and the finally still hides the loader
			// and frees the busy flag.
			BaseContentPage.ShowMessage(ex.Message);
		}
		finally
		{
			StopLoading();
			isBusy = false;
		}
	}
	private async void ShareButton_Clicked(object sender, EventArgs e)
	{
		if (isBusy) return;
		isBusy = true;

		try
		{
			await StartLoading();

			DocumentContent content = (sender as View).BindingContext as DocumentContent;
			await Services.Statics.FileService.ShareFile(content, planification.tipo, planification.idEmp);
		}
		catch (Exception ex)
		{
			BaseContentPage.ShowMessage(ex.Message);
		}
		finally
		{
			StopLoading();
			isBusy = false;
		}
	}

	public void SetPageInstance(WorkersRequestsPage requestPage)
	{
		pageInstance = requestPage;
	}

	public async void SetPlanification(Planification planification)
	{
		// This clears the previous request's hour rows before SetHoursIncidence adds new ones;
		// without it the rows would pile up.
		await Close();

		this.planification = planification;

		PlanificationTypeLabel.Text = planification.ToTypeName();
		PlanificationStatusLabel.Text = planification.ToStatusIcon();
		PlanificationStatusLabel.TextColor = planification.ToStatusColor();

		DayTitleLabel.Text = planification.NumberDays == PlanDayDuration.MoreDay ? RequestsText.Days : RequestsText.Day;
		DaysLabel.Text = SetDayString(planification);

		// Find returns null when no stored worker matches idEmp, which shows "N/A".
		WorkerModel worker = SettingsManager.Workers.Find(x => x.Id == planification.idEmp);
		EmployeeName.Text = worker == null ? "N/A" : worker.Name;

		SetDayIncidence(planification);
		SetHoursIncidence(planification);
		SetComments(planification);

		// Accept and reject show only for status "S" and when IsAllowed accepts the manager's
		// allowed inputs.
		ActionsStack.IsVisible = planification.estado == "S" && planification.IsAllowed(Settings.GetManagerAllowedInputs());

		// GetDocuments is async void and not awaited, so the panel opens at once and the documents
		// appear when the response arrives.
		GetDocuments(planification);

		await Task.Delay(25);

		await Open();
	}

	/// <summary>
	/// The panel slides to offset 0 over 400 ms, then the background fades to translucent black
	/// over 200 ms in 16 ms steps.
	/// </summary>
	public async Task Open()
	{
		IsVisible = true;

		await this.TranslateTo(0, 0, 400);
		await Task.Delay(25);
		await this.BackgroundColorTo(Color.FromArgb("#70000000"), 16, 200);
	}

	public async Task Close()
	{
		// 1200 is the offset that Close leaves behind. The comparison is exact, so a panel at any
		// other offset still runs the closing animation.
		if(TranslationY == 1200)
			return;

		await this.BackgroundColorTo(Colors.Transparent, 16, 100);
		await Task.Delay(25);
		await this.TranslateTo(0, 1200, 200, Easing.SinInOut);
		IsVisible = false;

		HourStackLayout.Children.Clear();
		DocumentsTitle.IsVisible = false;
		DocumentsCollection.IsVisible = false;
	}

	private async Task StartLoading()
	{
		LoadingIndicator.IsVisible = true;
		ActivityIndicator.IsRunning = true;
		// StopLoading sets opacity straight back to 0, so every StartLoading fades in from zero.
		await LoadingIndicator.FadeTo(1, 400);
	}
	private void StopLoading()
	{
		ActivityIndicator.IsRunning = false;
		LoadingIndicator.Opacity = 0;
		LoadingIndicator.IsVisible = false;
	}

	private static string SetDayString(Planification plan)
	{
		// A one-day request shows a single date. Otherwise each dia adds a line: a title-cased
		// weekday with its date when start equals end, or a "from … to …" range.
		if(plan.NumberDays == PlanDayDuration.OneDay)
		{
			return plan.ToDayDate().ToString("dd/MM/yyyy");
		}
		else
		{
			StringBuilder sb = new();
			foreach (ScheduleItem dia in plan.dias)
			{
				string text = dia.IsStartEqualsEnd() ?
								$"{CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dia.ToStartDate().ToString("dddd, dd/MM/yyyy"))}\n" :
								$"{RequestsText.From} {dia.ToStartDate():dd/MM/yyyy} - {RequestsText.To} {dia.ToEndDate():dd/MM/yyyy}\n";
				sb.Append(text);
			}
			// This drops the last newline. An empty dias list gives an empty string.
			return sb.ToString().TrimEnd('\n');
		}
	}
	private void SetDayIncidence(Planification plan)
	{
		bool isAllDay = plan.DayType == PlanDayType.AllDay;

		DayIncidenceLabel.IsVisible = isAllDay;
		DayIncidenceStack.IsVisible = isAllDay;

		if (!isAllDay)
			return;

		// Type "J" shows the shift's name and colour; every other type shows the input's.
		DayIncidenceLabel.Text = plan.tipo == "J" ?
								RequestsText.Expander_TypeOfDay :
								RequestsText.Incidence;
		DayIncidenceName.Text = plan.tipo == "J" ?
								plan.ToShiftName() :
								plan.ToInputName();
		DayIncidenceColor.TextColor = plan.tipo == "J" ?
								plan.ToShiftColor() :
								plan.ToInputColor();
	}
	private void SetHoursIncidence(Planification plan)
	{
		// True when the request is not all-day; hours show only for partial days, the opposite
		// of SetDayIncidence.
		bool isPartialDay = plan.DayType != PlanDayType.AllDay;

		HourTitleLabel.IsVisible = isPartialDay;
		HourStackLayout.IsVisible = isPartialDay;

		if (!isPartialDay)
			return;

		HourTitleLabel.Text = plan.HourType == PlanHourType.OneHour ?
								RequestsText.Hour :
								RequestsText.Hours;

		// Several hours add one HourDescriptor per horas entry. A single hour builds one
		// descriptor from the planification itself.
		if (plan.HourType != PlanHourType.OneHour)
		{
			foreach (ScheduleItem item in plan.horas)
			{
				HourStackLayout.Children.Add(new HourDescriptor(item));
			}
		}
		else
		{
			HourStackLayout.Children.Add(new HourDescriptor(plan));
		}
	}
	private void SetComments(Planification plan)
	{
		bool hasComment = !string.IsNullOrEmpty(plan.comentario);

		CommentStack.IsVisible = hasComment;

		if (!hasComment)
			return;

		CommentsTitleLabel.Text = RequestsText.Comment;
		// Semicolons split the comment into lines, so "a;b" shows as two lines.
		CommentsLabel.Text = plan.comentario?.Replace(";", "\n");
	}

	private async void GetDocuments(Planification plan)
	{
		try
		{
			// Type "J" requests never load documents, and the list and its title stay hidden after
			// Close.
			if (plan.tipo == "J")
				return;

			DocumentsRequest request = new()
			{
				id_user = plan.idEmp,
				id = plan.id,
				tipo = plan.tipo
			};

			DocumentResponse response = await networkService.Get<DocumentResponse, DocumentsRequest>(request, Helpers.Enums.Endpoints.requestDoc, false);

			List<DocumentContent> items = [];

			// A null list throws here, and the catch hides the documents section.
			foreach (var item in response.list)
			{
				items.Add(item);
			}

			// An empty response hides both the title and the collection.
			bool hasDocuments = items.Count != 0;
			DocumentsTitle.IsVisible = hasDocuments;
			DocumentsCollection.IsVisible = hasDocuments;
			DocumentsCollection.ItemsSource = items;
		}
		catch
		{
			DocumentsTitle.IsVisible = false;
			DocumentsCollection.IsVisible = false;
		}
	}
}
