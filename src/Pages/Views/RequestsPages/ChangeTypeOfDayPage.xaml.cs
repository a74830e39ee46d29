/*
 * A calendar page for picking a day and a shift, then sending a planification request that either
 * creates an entry or, when the page is built with a Planification, modifies that entry. Month
 * navigation moves currentDate and reloads the days from ICalendarService. Selecting a day of the
 * shown month hands it to the expander, whose send command routes to SendPlanification. IsLoading
 * keeps loading and sending from overlapping. A successful send sets
 * Settings.PlanificationsNeedRefresh and shows a confirmation dialog.
 */
using System;
using System.Threading.Tasks;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Helpers.Extensions.ClassExtensions;
using ZalteDor.Models.Http.Request;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Services.Interfaces;

namespace ZalteDor.Pages.Views.RequestsPages;

public partial class ChangeTypeOfDayPage : BasePageNoVm
{
	/// <summary>
	/// Only the year and month are used to load the calendar; the value starts at now, or at the
	/// edited day in edit mode.
	/// </summary>
	DateTime currentDate = DateTime.Now;
	/// <summary>
	/// Set only by the second constructor, so editPlanification is null whenever this is false.
	/// </summary>
	bool isEditMode;
	Planification editPlanification;
	readonly ICalendarService calendarService;

	public ChangeTypeOfDayPage()
	{
		InitializeComponent();
		((Interfaces.ITabBarView)Shell.Current).SetTabBarVisibility(false);

		PageTitle = AddClockIn.ChangeDay_TitleNew;
		LabelDate.Text = $"{currentDate.ToMonthName()} {currentDate.Year}";

		Expander.SendCommand = new Command<PlanificationRequestContainer>(async request =>
		{
			await SendPlanification(request);
		});

		calendarService = ServicesHelpers.GetService<ICalendarService>();
	}

	/// <summary>
	/// Unlike the parameterless constructor, this one does not change the tab bar's visibility.
	/// </summary>
	public ChangeTypeOfDayPage(Planification currentPlanification)
	{
		InitializeComponent();

		PageTitle = AddClockIn.ChangeDay_TitleEdit;

		isEditMode = true;
		editPlanification = currentPlanification;

		// This day sets the month shown first, and it is also the only date CanSendRequest accepts
		// later.
		currentDate = editPlanification.ToDayDate();
		LabelDate.Text = $"{currentDate.ToMonthName()} {currentDate.Year}";

		Expander.SendCommand = new Command<PlanificationRequestContainer>(async request =>
		{
			await SendPlanification(request);
		});

		calendarService = ServicesHelpers.GetService<ICalendarService>();
	}

	async void GoPreviusMonth(object sender, TappedEventArgs e)
	{
		await CloseExpander();
		// A tap while a load or a send runs is dropped, so currentDate keeps to the month shown.
		if (IsLoading)
			return;
		currentDate = currentDate.AddMonths(-1);
		FillCalendar();
	}

	async void GoNextMonth(object sender, TappedEventArgs e)
	{
		await CloseExpander();
		if (IsLoading)
			return;
		currentDate = currentDate.AddMonths(1);
		FillCalendar();
	}

	void DaySelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// Days flagged as outside this month are ignored, so the expander keeps whatever day it
		// had before.
		var newDay = (sender as CollectionView).SelectedItem as DayModel;

		if (!newDay.IsDayOfThisMonth)
			return;

		Expander.Day = newDay;
	}

	async void FillCalendar()
	{
		// This method is async void and is not awaited, so a call made while busy is dropped
		// rather than queued.
		if (IsLoading)
			return;

		IsLoading = true;

		try
		{
			StartLoading(AddClockIn.Loading_LoadingCalendar);
			await Task.Delay(200);

			var month = calendarService.GetMonthSimple(currentDate.Year, currentDate.Month, true);

			CalendarDays.ItemsSource = month.Days;
			// The label is refreshed only after the days load, so a failed load leaves the
			// previous month's label and days on screen.
			LabelDate.Text = $"{currentDate.ToMonthName()} {currentDate.Year}";
		}
		catch (Exception ex)
		{
			ShowMessage(ex.Message);
		}
		finally
		{
			StopLoading();
			IsLoading = false;
		}
	}

	async Task SendPlanification(PlanificationRequestContainer container)
	{
		if (IsLoading) return;
		IsLoading = true;

		try
		{
			await CloseExpander();
			StartLoading(AddClockIn.Loading_SendingPlanifications);

			// Returning here still runs the finally block, so the loading state is cleared; the
			// expander has already been closed by then.
			if (!CanSendRequest(container)) return;

			AddPlanificationRequest request;
			
			if (!isEditMode)
			{
				// "C" creates a new entry, while "M" also sends the edited entry's id; the day
				// goes out as year, month and day in eight digits.
				request = new AddPlanificationRequest 
				{ 
					accion = "C",
					content = new PlanificationContent
					{ 
						tipo = "J",
						dia = container.CurrentDay.ToString("yyyyMMdd"),
						jornada = container.Shift.id
					}
				};
			}
			else
			{
				request = new AddPlanificationRequest
				{
					accion = "M",
					content = new PlanificationContent
					{
						id = editPlanification.id,
						tipo = "J",
						dia = container.CurrentDay.ToString("yyyyMMdd"),
						jornada = container.Shift.id
					}
				};
			
			}

			var response = await ServicesHelpers.GetService<IPlanificationService>().CreatePlanification(request);

			// A false result ends the send without a message or a dialog.
			if (!response.result)
				return;

			await Task.Delay(100);
			// The refresh flag is set before the dialog is shown.
			Settings.PlanificationsNeedRefresh = true;
			await ShowDialogUser(request, isEditMode);

		}
		catch (Exception ex)
		{
			ShowMessage(ex.Message);
		}
		finally
		{
			IsLoading = false;
			StopLoading();
		}
	}

	bool CanSendRequest(PlanificationRequestContainer request)
	{
		if (request.Shift == null)
		{
			ShowMessage(AddClockIn.ChangeDay_Error_NoShiftSelected);
			return false;
		}

		if (isEditMode)
		{
			// Only the date parts are compared, so an edit may change the shift but not the day.
			if (request.CurrentDay.Date != editPlanification.ToDayDate())
			{
				ShowMessage(AddClockIn.Error_EditPlanificationNotSameDateTime);
				return false;
			}
		}

		return true;
	}

	public async Task CloseExpander()
	{
		await Expander.Close();
	}

	public async Task ShowDialogUser(AddPlanificationRequest request, bool isEditMode)
	{
		Dialog.Title = isEditMode ? AddClockIn.DialogUser_EditTitle : AddClockIn.DialogUser_Title;
		Dialog.ButtonText = AddClockIn.DialogUser_ButtonText;
		Dialog.Description = AddClockIn.DialogUser_Description;
		Dialog.PlanificationRequest = request;

		// The dialog is enabled and made visible before the fade so that the 400 ms fade to full
		// opacity can be seen.
		Dialog.IsEnabled = true;
		Dialog.IsVisible = true;

		await Dialog.FadeTo(1, 400);
	}

	protected override async void OnAppearing()
	{
		base.OnAppearing();

		FillCalendar();
		await Main.ShowMainView();

		if (isEditMode)
		{
			await Task.Delay(400);
			// The expander opens preselected on the edited day once the main view has been shown,
			// even when the user has changed month meanwhile.
			Expander.Day = new DayModel { DateTime = editPlanification.ToDayDate() };
		}
	}

	protected override void OnSizeAllocated(double width, double height)
	{
		base.OnSizeAllocated(width, height);

		// This runs on every size allocation and replaces the rows with a 1.2 to 1 star split only
		// when the screen height is under 700.
		if (App.ScreenHeight < 700)
		{
			Main.RowDefinitions = new RowDefinitionCollection
			{
				new RowDefinition{Height = new GridLength(1.2, GridUnitType.Star)},
				new RowDefinition{Height = new GridLength(1, GridUnitType.Star)}
			};
		}
	}
}
