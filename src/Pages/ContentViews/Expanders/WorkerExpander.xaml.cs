/*
 * Shows one worker's current day in a panel that slides up over the workers page: the shift,
 * time-sorted clockings, anomalies and counter values, plus buttons that open that worker's
 * calendar or clockings page. SetWorker closes any open panel, loads the new worker's data and
 * then slides the panel in. Before loading, the Settings input, shift and counter lists are copied
 * into SettingsManager. ResetExpander writes them back when the panel closes and asks the owning
 * page to reset its worker.
 */
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Extensions;
using Microsoft.Extensions.DependencyInjection;
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Models.Http.Response;
using ZalteDor.Models.TimeModels;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.Views.MyTeam;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;

namespace ZalteDor.Pages.ContentViews.Expanders;

public partial class WorkerExpander : ContentView
{
	/// <summary>
	/// Set while a tap pushes a page, so repeated taps during the click effect or navigation push
	/// only one page.
	/// </summary>
	bool isBusy = false;
	WorkerModel worker;
	WorkersPage pageInstance;
	public bool IsSpeechService = false;
	readonly ICalendarService calendarService;
	public WorkerExpander()
	{
		InitializeComponent();
		// Resolved once from the app's service provider and used for both the day model and its
		// counter values.
		calendarService = ServicesHelpers.Current.GetService<ICalendarService>();
	}

	async void CloseButton_Tapped(object sender, TappedEventArgs e)
	{
		await Close();
	}

	async void CalendarButtonTapped(object sender, TappedEventArgs e)
	{
		if (isBusy)
			return;

		isBusy = true;
		await sender.ClickEffect();
		await Navigation.PushAsync(new CalendarPage(worker.Id), false);
		isBusy = false;
	}

	async void ListClockButtonTapped(object sender, TappedEventArgs e)
	{
		if (isBusy)
			return;

		isBusy = true;

		await sender.ClickEffect();
		await Navigation.PushAsync(new ClocksPage(worker.Id), false);

		isBusy = false;
	}

	public void SetInstance(WorkersPage instance) 
	{
		this.pageInstance = instance;
	}

	/// <summary>
	/// The await on Close means the previous worker's lists are restored before the new worker's
	/// lists are backed up and synced.
	/// </summary>
	public async void SetWorker(WorkerModel worker) 
	{
		await Close(false);
		this.worker = worker;
		await LoadWorkerValues();
		Open();
	}

	public async void Open() 
	{
		IsVisible = true;
		// Slides the panel from its hidden offset to Y=0 over 400 ms, and only then dims the
		// backdrop to translucent black over 200 ms.
		await this.TranslateTo(0, 0, 400, null);
		await Task.Delay(25);
		await this.BackgroundColorTo(Color.FromArgb("#70000000"), 16, 200);
	}
	public async Task Close(bool fastClose = false)
	{
		// A Y offset of 1200 is the hidden position, so closing a panel that is already hidden
		// returns early and ResetExpander does not run again.
		if (TranslationY == 1200)
			return;

		if (fastClose)
		{
			BackgroundColor = Colors.Transparent;
			TranslationY = 1200;
			ResetExpander();
			return;
		}

		// Clears the backdrop first, then slides the panel down 1200 units over 200 ms before
		// hiding it.
		await this.BackgroundColorTo(Colors.Transparent, 16, 100);
		await Task.Delay(25);
		await this.TranslateTo(0, 1200, 200, Easing.SinInOut);
		IsVisible = false;
		ResetExpander();
	}

	public async Task LoadWorkerValues()
	{
		try
		{
			// These copies let ResetExpander put the lists back into Settings when the panel
			// closes.
			SettingsManager.ManagerInputs = Settings.InputsList.ToList();
			SettingsManager.ManagerShifts = Settings.ShiftsList.ToList();
			SettingsManager.ManagerCounters = Settings.CountersList.ToList();
			await SyncService.SyncWorkerInputsAndShifts(worker.Id.ToString());
			WorkerNameLabel.Text = worker.Name;

			DayModel workerDay = await calendarService.GetDayModel(DateTime.Now.ToString("yyyyMMdd"), true, id_user: worker.Id);

			// With no day model, only the name is shown: the shift, clock, anomaly and value
			// sections are hidden so none of the previous worker's stays.
			if (workerDay == null)
			{
				StackDayType.IsVisible = ClocksStack.IsVisible = AnomaliesStack.IsVisible = ValuesStack.IsVisible = false;
				return;
			}

			if (workerDay.Shift != null)
			{
				WorkerDayColor.TextColor = workerDay.Shift.color.ToIntColor();
				WorkerDayName.Text = workerDay.Shift.texto;
				StackDayType.IsVisible = true;
			}
			else
			{
				StackDayType.IsVisible = false;
			}

			if (workerDay.Clockings != null && workerDay.Clockings.Count > 0)
			{
				// Clockings are ordered by the time parsed from each hora value.
				var clockings = workerDay.Clockings.OrderBy(x => x.hora.ToDateTime()).ToList();
				BindableLayout.SetItemsSource(CLockingsList, clockings);
				ClocksStack.IsVisible = true;
			}
			else
			{
				ClocksStack.IsVisible = false;
			}
			if (workerDay.Anomalies != null && workerDay.Anomalies.Count > 0)
			{
				BindableLayout.SetItemsSource(AnomaliesList, workerDay.Anomalies);
				AnomaliesStack.IsVisible = true;
			}
			else
			{
				AnomaliesStack.IsVisible = false;
			}


			// Counter values are filled in after the anomalies are shown, so Values is checked
			// only after this call.
			await calendarService.SetDayModelValuesWhitCounters(workerDay, worker.Id);

			if (workerDay.Values != null && workerDay.Values.Count > 0)
			{
				ValuesList.ItemsSource = workerDay.Values;
				ValuesStack.IsVisible = true;
			}
			else
			{
				ValuesStack.IsVisible = false;
			}
		}
		catch (Exception ex)
		{
			// On any failure the message is shown, and the sections keep whatever they showed
			// before.
			BaseContentPage.ShowMessage(ex.Message);
		}
	}

	void ResetExpander() 
	{
		Settings.CountersList = SettingsManager.ManagerCounters.ToList();
		Settings.ShiftsList = SettingsManager.ManagerShifts.ToList();
		Settings.InputsList = SettingsManager.ManagerInputs.ToList();
		pageInstance?.ResetWorker();
	}

	public void SetMargin() 
	{
		// Without simple manager access the bottom margin grows from 30 to 90.
		BorderMain.Margin = SettingsManager.IsManagerSimpleAccess ? new Thickness(10, 30, 10, 30) : new Thickness(10, 30, 10, 90);
	}

}
