/*
 * Turns spoken commands into app actions. ListenAndroidAsync and ListeniOSAsync ask for microphone
 * permission, listen with the shared cancellation token and collect the recognized text in
 * resultText. The text is then tokenized by TextAnalyzer into a Sentence, and ExecuteAction
 * switches on its type to navigate, open a speech view, log in as manager, toggle biometrics or
 * end a session. Set must be called first: it stores the page that receives the live text and the
 * mic animation, and IsHome selects between the two pages. On Android the listen method processes
 * the text itself, even after StopListenAndroid cancels it; on iOS the listen method only gathers
 * text and StopListeniOS processes it.
 */
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using static ZalteDor.Helpers.Settings;
using ZalteDor.Interfaces;
using ZalteDor.Models;
using ZalteDor.Pages.ContentViews.BorderViews;
using ZalteDor.Pages.ViewModels.Home;
using ZalteDor.Pages.Views;
using ZalteDor.Pages.Views.Base;
using ZalteDor.Pages.Views.HomePages;
using ZalteDor.Pages.Views.MyTeam;
using ZalteDor.Pages.Views.WorkerPages;
using ZalteDor.Resources.Texts.Pages;
using ZalteDor.Resources.Texts.Services;
using ZalteDor.Services;
using ZalteDor.Services.Interfaces;
using ZalteDor.Services.Statics;
using ZalteDor.Services.Speech.Enums;
using ZalteDor.Services.Speech.Models;
using System.Globalization;

namespace ZalteDor.Services.Speech
{
    public class SpeechService
    {
        #region Variables

        /// <summary>
        /// Page that receives recognized text and mic animation calls while IsHome is true; stays
        /// assigned after Set switches to the team page.
        /// </summary>
        private static HomePage? home;
        private static MyTeamHomePage? myTeamHome;
        /// <summary>
        /// Decides every IsHome branch in this class, both which page gets text and loading calls
        /// and which actions ExecuteAction allows; it reflects only the most recent Set call, not
        /// whether a page reference is null.
        /// </summary>
        public static bool IsHome;
        /// <summary>
        /// Text heard in the current listening session, shared between a listen method and the stop
        /// method or catch block that finishes it. On Android it holds the latest partial result;
        /// on iOS partial results are appended to it.
        /// </summary>
        static string resultText;
        static List<Enum> sentence;
        /// <summary>
        /// Every Listen call gets this token's Token, and the stop methods cancel it and then swap
        /// in a fresh source, so each cancellation ends exactly one listening session and the next
        /// session starts uncancelled.
        /// </summary>
        static CancellationTokenSource token;

        #endregion

        #region Actions

        static SpeechService()
        {
            // Created up front so the first Listen call has a live token before any stop method
            // has run.
            token = new CancellationTokenSource();

            sentence = new List<Enum>();
        }

        /// <summary>
        /// Set home instance
        /// </summary>
        /// <param name="homePage">Homa instance</param>
        public static void Set(HomePage homePage)
        {
            // Setting IsHome here routes later text, loading calls and action guards to this page,
            // even if a team page was registered earlier.
            home = homePage;

            IsHome = true;
        }   /// <summary>
        /// Set home instance
        /// </summary>
        /// <param name="homePage">Homa instance</param>
        public static void Set(MyTeamHomePage homePage)
        {
            // Mirrors the other overload: after this call every IsHome branch uses the team page
            // and home-only actions in ExecuteAction are skipped.
            myTeamHome = homePage;

            IsHome = false;
        }

        /// <summary>
        /// Método que se activa cuando se le da a escuchar en Android
        /// </summary>
        public static async Task ListenAndroidAsync()
        {
            // Without a registered speech-to-text service the method returns silently, with no
            // message and no mic animation.
            var listener = ServicesHelpers.Current.GetService<ISpeechToText>();

            if (listener == null)
                return;

            // A refused permission ends the call with a message before any loading animation
            // starts, so nothing needs to be stopped.
            var res = await listener.RequestPermissions();
            if (res == false)
            {
                BaseContentPage.ShowMessage(ServicesText.NoMicrophoneAccess);

                return;
            }

            try
            {
                await LoadingAsyncMic(ServicesText.Listening);
                // Cleared before listening so the empty checks below see only this session's text
                // and not text left from an earlier one.
                resultText = string.Empty;

                // The progress callback rewrites resultText and the visible text with each partial
                // result, so if the session is cancelled the catch below still has the latest text
                // to act on. The result returned by Listen replaces it when recognition completes
                // normally.
                resultText = await listener.Listen(CultureInfo.CurrentUICulture, new Progress<string>(partialText =>
                {
                    resultText = partialText;

                    if (IsHome)
                    {
                        home.SetTextMethod(partialText);
                    }
                    else
                    {
                        myTeamHome.SetTextMethod(partialText);
                    }
                }), token.Token);

                // An empty result stops the mic loading animation, shows a message and returns
                // early.
                if (string.IsNullOrEmpty(resultText))
                {
                    StopLoadingMic();
                    BaseContentPage.ShowMessage(ServicesText.UnableToRecognizeSpeech);

                    return;
                }

                if (IsHome)
                {
                    home.SetTextMethod(resultText);
                }
                else
                {
                    myTeamHome.SetTextMethod(resultText);
                }

                // Same processing as the cancelled path below: the text is split into words, the
                // words become a Sentence, and ExecuteAction runs it after the mic animation has
                // stopped.
                var words = TextAnalyzer.TokenizeString(resultText);
                var _sentence = TextAnalyzer.CreateSentence(words);

                // Stopped before ExecuteAction so the listening animation does not stay on screen
                // during the navigation or loading that the action starts.
                StopLoadingMic();

                await ExecuteAction(_sentence);
            }
            catch (TaskCanceledException tce)
            {
                // Reached when StopListenAndroid cancels the token. Cancellation is treated as the
                // end of listening, and whatever partial text the progress callback stored is
                // processed as the command.
                try
                {
                    // Cancelling before any partial text arrived leaves nothing to act on, so only
                    // the recognition message is shown.
                    if (string.IsNullOrEmpty(resultText))
                    {
                        BaseContentPage.ShowMessage(ServicesText.UnableToRecognizeSpeech);

                        return;
                    }

                    if (IsHome)
                    {
                        home.SetTextMethod(resultText);
                    }
                    else
                    {
                        myTeamHome.SetTextMethod(resultText);
                    }
                    var words = TextAnalyzer.TokenizeString(resultText);
                    var _sentence = TextAnalyzer.CreateSentence(words);

                    StopLoadingMic();

                    await ExecuteAction(_sentence);
                }
                catch (Exception ex)
                {
                    BaseContentPage.ShowMessage(ex.Message);
                }
            }
            catch (Exception ex)
            {
                // Nothing heard: a recognizer error (no speech, no match, engine failure) ends the
                // listening. Later failures, once a text was heard, end it with their own message.
                StopLoadingMic();
                BaseContentPage.ShowMessage(string.IsNullOrEmpty(resultText) ? ServicesText.UnableToRecognizeSpeech : ex.Message);
            }
        }

        /// <summary>
        /// Método que se activa cuando se le da a escuchar en ios
        /// </summary>
        public static async Task ListeniOSAsync()
        {
            var listener = ServicesHelpers.Current.GetService<ISpeechToText>();

            if (listener == null)
                return;

            var res = await listener.RequestPermissions();
            if (res == false)
            {
                BaseContentPage.ShowMessage(ServicesText.NoMicrophoneAccess);

                return;
            }

            // Unlike the Android path, the loading animation and the reset of resultText run
            // through BasePage and happen outside the try, so they complete before listening
            // begins.
            await BasePage.LoadingAsyncMic(ServicesText.Listening);
            resultText = string.Empty;

            try
            {
                // The culture is fixed to Spanish (Spain) here, while the Android path uses the
                // device's current UI culture. The returned value is ignored: the text is built
                // only from the progress callback and is processed later by StopListeniOS.
                await listener.Listen(CultureInfo.GetCultureInfo("es-ES"), new Progress<string>(partialText =>
                {
                    // Each partial result is appended with a trailing space, so resultText grows
                    // across the session. For example, partials "ver" and "semana" give "ver
                    // semana " for the tokenizer.
                    resultText += partialText + " ";
                }), token.Token);
            }
            catch (Exception ex)
            {
                // The source is replaced on every failure, cancelled or not, so the next session
                // never starts with an already cancelled token.
                token = new CancellationTokenSource();

                // A failure other than the stop request ends the listening here, so the next tap
                // listens again.
                if (ex is OperationCanceledException) return;

                // Resets the home view model's listening flag so the listen control is back in its
                // idle state.
                HomeViewModel.isListening = false;
                BasePage.StopLoadingMic();
                BaseContentPage.ShowMessage(ServicesText.UnableToRecognizeSpeech);
            }
        }

        /// <summary>
        /// Método que se activa cuando falla el reconocimiento de voz
        /// </summary>
        public static async void StopListenAndroid()
        {
            // The animation is stopped first. The listener keeps running for one more second and
            // can still deliver partial text before the cancel ends it.
            StopLoadingMic();
            await Task.Delay(1000);

            // Cancelling makes the pending Listen in ListenAndroidAsync throw
            // TaskCanceledException, and its catch block processes resultText. The method is async
            // void, so callers cannot await that processing.
            token?.Cancel();
            token = new CancellationTokenSource();
        }

        /// <summary>
        /// Método que se activa cuando se le da a parar de escuchar en ios
        /// </summary>
        public static async void StopListeniOS()
        {
            // The loading text changes to a processing message while the 2-second wait lets more
            // partial results be appended to resultText before the token is cancelled.
            BasePage.UpdateLoadingTextMic(ServicesText.Processing);
            await Task.Delay(2000);
            // Cancelling ends the Listen in ListeniOSAsync through its OperationCanceledException
            // branch, which returns without touching the animation or text.
            token?.Cancel();
            token = new CancellationTokenSource();

            if (IsHome)
            {
                home.SetTextMethod(resultText);
            }
            else
            {
                myTeamHome.SetTextMethod(resultText);
            }

            // The text is processed here even when it is empty, unlike the Android path; an empty
            // or unrecognized sentence is handled by whatever case ExecuteAction matches.
            var words = TextAnalyzer.TokenizeString(resultText);
            var _sentence = TextAnalyzer.CreateSentence(words);

            BasePage.StopLoadingMic();

            await ExecuteAction(_sentence);
        }

        /// <summary>
        /// Método que ejecuta la acción que se le pasa
        /// </summary>
        /// <param name="sentence">Acción a ejecutar</param>
        public static async Task ExecuteAction(Sentence sentence)
        {
            // Every case ends with break or return, and no code follows the switch, so both end
            // the method. An IsHome or !IsHome guard limits an action to the personal home or the
            // team home; cases without a guard run in both contexts.
            switch (sentence.SentenceType)
            {
                case SentenceType.Navigate_ClockIn:
                    #region Navigate Clock In
                    if (!IsHome) return;

                    await Shell.Current.Navigation.PushAsync(new ClockInPage(), false)
                        .RunSafelyWithLoading();
                    break;
                #endregion

                // Two sentence types share this navigation to the clocks tab.
                case SentenceType.Navigate_Clocks:
                case SentenceType.Show_Week:
                    #region Navigate Clocks
                    if (!IsHome) return;

                    await Shell.Current.GoToAsync("//ClocksPage", false).RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Show_NextWeek:
                    #region Next Week
                    if (!IsHome) return;

                    // Pushes a clocks page seeded with a date seven days ahead, so the page opens
                    // on the following week; the previous-week case below uses minus seven.
                    await Shell.Current.Navigation.PushAsync(new ClocksPage(DateTime.Now.AddDays(7))).RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Show_PreviousWeek:
                    #region Previous Week
                    if (!IsHome) return;

                    await Shell.Current.Navigation.PushAsync(new ClocksPage(DateTime.Now.AddDays(-7))).RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Show_SpecificMonth:
                    #region Specific Month
                    if (!IsHome) return;

                    try
                    {
                        // The month comes from the sentence subject through GetMonthNumber, which
                        // falls back to the current month when the subject is not a month.
                        var month = GetMonthNumber(sentence.Subject);
                        // The target month always stays in the current year. For example, with
                        // today in October (10) and March (3) requested, the difference is -7, and
                        // AddMonths(-7) moves to March of the same year, clamping the day if March
                        // were shorter.
                        var difference = month - DateTime.Now.Month;
                        var monthDate = DateTime.Now.AddMonths(difference);


                        await Shell.Current.Navigation.PushAsync(new CalendarPage(monthDate)).RunSafelyWithLoading();

                    }
                    catch
                    { }
                    break;
                #endregion

                case SentenceType.Navigate_Calendar:
                    #region Navigate Calendar
                    if (!IsHome) return;

                    await Shell.Current.GoToAsync("//CalendarPage", false).RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Navigate_VirtualCard:
                    #region Navigate VirtualCard
                    if (!IsHome) return;

                    await Shell.Current.GoToAsync("//VirtualCardPage", false).RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Navigate_QrCode:
                    #region Navigate QrCode
                    if (!IsHome) return;

                    await Shell.Current.GoToAsync("//QrCodeCardPage", false).RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Navigate_Planifications:
                    #region Navigate Planifications
                    // In the home context the requests page opens with loading handling; in the
                    // team context the workers' requests page opens through plain navigation.
                    if (IsHome)
                        await Shell.Current.GoToAsync("//RequestsPage", false).RunSafelyWithLoading();
                    else
                        await Shell.Current.GoToAsync($"//WorkersRequestsPage", false);
                    break;
                #endregion

                case SentenceType.Navigate_Documents:
                    #region Navigate Documents
                    if (!IsHome) return;

                    await Shell.Current.GoToAsync("//DocumentsPage", false).RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Navigate_MyTeam:
                    #region Navigate MyTeam
                    // Only the personal home can start the switch to the team area; the team home
                    // skips it.
                    if (!IsHome) return;

                    // The page that shows the loading, as the current page changes on the way.
                    var loadingPage = BasePage;
                    try
                    {
                        // A stored manager password is taken as the sign of a saved session.
                        // Without one, the manager login page is pushed and nothing else happens
                        // in this case.
                        var has_session = !string.IsNullOrEmpty(await SecureStorage.GetAsync("manager_pass"));

                        if (!has_session)
                        {
                            //Ir a la página para iniciar sesión como manager
                            await Shell.Current.Navigation.PushAsync(new MyTeamLoginPage());
                        }
                        else
                        {
                            // Started on the page captured above, so the finally block stops the
                            // same page's loading even after navigation has moved on.
                            loadingPage.StartLoading(LoginText.LoadingText_Login);

                            var loginService = ServicesHelpers.Current.GetService<ILoginService>();
                            // Rebuilds the manager credentials from saved preferences and secure
                            // storage, using empty strings when nothing is stored.
                            var login = new UserModel
                            {
                                Host = Preferences.Get("manager_host", string.Empty),
                                User = Preferences.Get("manager_user", string.Empty),
                                Pass = await SecureStorage.GetAsync("manager_pass") ?? string.Empty
                            };

                            // A failed login ends the case with no message of its own; only the
                            // finally block runs and stops the loading.
                            var result = await loginService.LoginManager(login);

                            if (result)
                            {
                                // When the password still has to be changed, the loop stops here
                                // before the manager flag is set, and no sync or navigation to the
                                // team home takes place.
                                if (Settings.User.Pass.Equals("****") || Settings.User.MustChangePassword)
                                {
                                    BaseContentPage.ShowMessage(LoginText.MyTeamAccess_UserNeedChangePass);

                                    break;
                                }

                                // Set only after the password check passes, so a manager who must
                                // change the password keeps the non-manager state.
                                Settings.IsManager = true;

                                loadingPage.UpdateLoadingText(LoginText.LoadingText_Sync);

                                // The workers sync is started on the thread pool and not awaited,
                                // so it runs alongside the awaited Sync(true) call and its outcome
                                // is not observed here.
                                Task.Run(() => SyncService.SyncWorkers());

                                await SyncService.Sync(true);

                                SettingsManager.IsManagerSimpleAccess = true;

                                // Navigates to the team home only after the main sync has
                                // completed.
                                await Shell.Current.GoToAsync("//MyTeamHomePage", false);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        BaseContentPage.ShowMessage(ex.Message);
                    }
                    finally { loadingPage.StopLoading(); }
                    break;
                #endregion

                case SentenceType.Navigate_Password:
                case SentenceType.Create_Password:
                    #region Navigate / Create Password
                    // Neither password case checks IsHome, so the change-password page opens from
                    // either home.
                    await Shell.Current.Navigation.PushAsync(new ChangePasswordPage(), false).RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Navigate_DigitalSign:
                case SentenceType.Create_DigitalSign:
                    #region Navigate / Create Digital Sign

                    // Signing is limited to the personal home.
                    if (!IsHome) return;

                    await Shell.Current.Navigation.PushAsync(new SignPage(), false).RunSafelyWithLoading();

                    break;
                #endregion

                case SentenceType.Navigate_Workers:
                    #region
                    // Inverse guard: the workers list is available only from the team home.
                    if (IsHome) return;

                    // The filter is reset to "All" before navigating, so the workers page opens
                    // with that filter whatever was chosen before.
                    SettingsManager.CurrentWorkerFilter = "All";
                    await Shell.Current.GoToAsync("//WorkersPage", false).RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Show_ClockIns:
                    #region Show ClockIns
                    if (IsHome)
                    {
                        try
                        {
                            // This block and the similar ones for morning, afternoon, night and
                            // anomalies run the same way. They start the loading, open the speech
                            // view for one SpeechAction, show any exception as a message, and
                            // finally stop the loading and hide the shell's fade grid.
                            BasePage.StartLoading(ServicesText.LoadingInformation);

                            await BasePage.OpenSpeechView(SpeechAction.Show_Clocks);
                        }
                        catch (Exception ex)
                        {
                            BaseContentPage.ShowMessage(ex.Message);
                        }
                        finally
                        {
                            BasePage.StopLoading();
                            (Shell.Current as ITabBarView).HideFadeGrid();
                        }
                    }
                    break;
                #endregion

                case SentenceType.Show_ClockIns_Morning:
                    #region Show ClockIns Morning
                    if (IsHome)
                    {
                        try
                        {
                            BasePage.StartLoading(ServicesText.LoadingInformation);

                            await BasePage.OpenSpeechView(SpeechAction.Show_Clocks_Morning);
                        }
                        catch (Exception ex)
                        {
                            BaseContentPage.ShowMessage(ex.Message);
                        }
                        finally
                        {
                            BasePage.StopLoading();
                            (Shell.Current as ITabBarView).HideFadeGrid();
                        }
                    }
                    break;
                #endregion

                case SentenceType.Show_ClockIns_Afternoon:
                    #region Show ClockIns Afternoon
                    if (IsHome)
                    {
                        try
                        {
                            BasePage.StartLoading(ServicesText.LoadingInformation);

                            await BasePage.OpenSpeechView(SpeechAction.Show_Clocks_Afternoon);
                        }
                        catch (Exception ex)
                        {
                            BaseContentPage.ShowMessage(ex.Message);
                        }
                        finally
                        {
                            BasePage.StopLoading();
                            (Shell.Current as ITabBarView).HideFadeGrid();
                        }
                    }
                    break;
                #endregion

                case SentenceType.Show_ClockIns_Night:
                    #region Show ClockIns Night
                    if (IsHome)
                    {
                        try
                        {
                            BasePage.StartLoading(ServicesText.LoadingInformation);

                            await BasePage.OpenSpeechView(SpeechAction.Show_Clocks_Night);
                        }
                        catch (Exception ex)
                        {
                            BaseContentPage.ShowMessage(ex.Message);
                        }
                        finally
                        {
                            BasePage.StopLoading();
                            (Shell.Current as ITabBarView).HideFadeGrid();
                        }
                    }
                    break;
                #endregion

                case SentenceType.Show_Anomalies:
                    #region Show Anomalies
                    if (IsHome)
                    {
                        try
                        {
                            BasePage.StartLoading(ServicesText.LoadingInformation);

                            await BasePage.OpenSpeechView(SpeechAction.Show_Anomalies);
                        }
                        catch (Exception ex)
                        {
                            BaseContentPage.ShowMessage(ex.Message);
                        }
                        finally
                        {
                            BasePage.StopLoading();
                            (Shell.Current as ITabBarView).HideFadeGrid();
                        }
                    }
                    break;
                #endregion

                case SentenceType.Show_SpecificDay:
                    #region Show Specific Day
                    if (IsHome)
                    {
                        try
                        {
                            BasePage.StartLoading(ServicesText.LoadingInformation);

                            DateTime date;

                            // Tomorrow, yesterday, first and last day of the month are computed
                            // from the current date; any other day type is resolved by the
                            // sub-sentence itself.
                            if (sentence.SubSentence.DaySubSentenceType == SeeDaySubSentenceType.Tomorrow)
                                date = DateTime.Now.AddDays(1);
                            else if (sentence.SubSentence.DaySubSentenceType == SeeDaySubSentenceType.Yesterday)
                                date = DateTime.Now.AddDays(-1);
                            else if (sentence.SubSentence.DaySubSentenceType == SeeDaySubSentenceType.FirstDayOfMonth)
                                date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                            else if (sentence.SubSentence.DaySubSentenceType == SeeDaySubSentenceType.LastDayOfMonth)
                            {
                                // DaysInMonth gives the last day number, for example 29 for
                                // February in a leap year, so the date is the real end of the
                                // current month.
                                var last = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
                                date = new DateTime(DateTime.Now.Year, DateTime.Now.Month, last);
                            }
                            else
                                date = sentence.SubSentence.GetDate();

                            // The day is requested with a yyyyMMdd key, for example month 3 and
                            // day 5 become "…0305" after the year, and is stored on
                            // SpeechBorderView before the view opens so the view can read it.
                            SpeechBorderView.CurrentDay = await ServicesHelpers.GetService<ICalendarService>().GetDayModel(date.ToString("yyyyMMdd"), true);

                            await BasePage.OpenSpeechView(SpeechAction.Show_SpecificDay);
                        }
                        catch (Exception ex)
                        {
                            BaseContentPage.ShowMessage(ex.Message);
                        }
                        finally
                        {
                            BasePage.StopLoading();
                            (Shell.Current as ITabBarView).HideFadeGrid();
                        }
                    }
                    break;
                #endregion

                case SentenceType.Show_Specific_Worker:
                    #region Show Specific Worker
                    // No IsHome guard here; the worker expander is opened on the team home page
                    // registered through Set.
                    try
                    {
                        BasePage.StartLoading(RequestsText.Expander_LoadingText);

                        myTeamHome.ShowWorkerExpander(sentence.SubSentence.WorkerModel);

                        // The half-second wait keeps the loading indicator visible before the
                        // finally block removes it.
                        await Task.Delay(500);
                    }
                    catch (Exception ex)
                    {
                        BaseContentPage.ShowMessage(ex.Message);
                    }
                    finally
                    {
                        BasePage.StopLoading();
                    }
                    break;
                #endregion

                case SentenceType.Show_List_Specifics_Workers:
                    #region Show List Specifics Workers

                    // The whole sentence is handed over through a static property on
                    // SpeechBorderView, which the workers list view reads once it opens.
                    SpeechBorderView.CurrentSentence = sentence;

                    await BasePage.OpenSpeechView(SpeechAction.Show_WorkersList).RunSafelyWithLoading();


                    break;
                #endregion

                case SentenceType.Create_ClockIn:
                    #region Create Clock In
                    if (!IsHome) return;

                    await Shell.Current.Navigation.PushAsync(new ClockInPage(), false)
                        .RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Create_SpecificClockIn:
                    #region Create Specific Clock In
                    if (!IsHome) return;

                    // Same handover as for the workers list: the view for a specific clock-in
                    // reads the sentence from SpeechBorderView.
                    SpeechBorderView.CurrentSentence = sentence;

                    await BasePage.OpenSpeechView(SpeechAction.Show_SpecificClockIn).RunSafelyWithLoading();

                    break;
                #endregion

                case SentenceType.Create_FastClockIn:
                    #region Create Fast ClockIn
                    if (!IsHome) return;

                    try
                    {
                        BasePage.StartLoading(HomeText.Loading_SendingClockIn);

                        // Sends the clock-in through FastClockInService with "0" as the argument.
                        await FastClockInService.FastClockIn("0");

                        // These are the clocks and calendar flags that DisconectUserSession also
                        // sets, raised here after a clock-in has been sent.
                        Settings.UserHasDoLogoutClocks = true;
                        Settings.UserHasDoLogoutCalendar = true;

                        // The refresh runs only when the current page is a HomePage bound to a
                        // HomeViewModel; otherwise the method returns and the finally block still
                        // stops the loading. The local home shadows the static field.
                        if (BasePage is not HomePage home) return;

                        if (home.BindingContext is not HomeViewModel viewModel) return;

                        await viewModel.Refresh();
                    }
                    catch (Exception ex)
                    {
                        BaseContentPage.ShowMessage(ex.Message);
                    }
                    finally
                    {
                        BasePage.StopLoading();
                    }
                    break;
                #endregion

                case SentenceType.Create_Planification:
                    #region Create Planification
                    if (!IsHome) return;

                    await BasePage.OpenSpeechView(SpeechAction.Show_Planification_Actions)
                        .RunSafelyWithLoading();
                    break;
                #endregion

                case SentenceType.Edit_Biometrics:
                    #region Edit Biometrics
                    try
                    {
                        // The current value is read before authenticating, and the preference is
                        // set to its opposite only if authentication succeeds. A failed or
                        // throwing authentication leaves it unchanged without a message.
                        var biometrics = Preferences.Get("BiometricsEnabled", false);

                        var res = await BiometricService.AuthenticateAsync();

                        if (!res) break;

                        Preferences.Set("BiometricsEnabled", !biometrics);
                    }
                    catch
                    { }
                    break;
                #endregion

                case SentenceType.Active_Biometric:
                    #region Active Biometrics
                    // Only a sentence whose subject is Biometric turns biometrics on; any other
                    // subject ends the case doing nothing.
                    if (sentence.Subject == Subject.Biometric)
                    {
                        try
                        {
                            var biometricsBool = Preferences.Get("BiometricsEnabled", false);

                            // When biometrics are already on, a message is shown and no
                            // authentication is requested.
                            if (biometricsBool)
                            {
                                BaseContentPage.ShowMessage(ServicesText.BiometricsActive);

                                break;
                            };

                            var res = await BiometricService.AuthenticateAsync();

                            if (!res) break;

                            Preferences.Set("BiometricsEnabled", true);
                        }
                        catch
                        { }
                    }
                    break;
                #endregion

                case SentenceType.Active_ClockIn:
                    #region Active ClockIn
                    if (!IsHome) return;

                    try
                    {
                        home.SetFastClock(true);
                    }
                    catch (Exception ex)
                    {
                        BaseContentPage.ShowMessage(ex.Message);
                    }
                    break;
                #endregion

                case SentenceType.Deactive_Biometric:
                    #region Deactive Biometrics
                    try
                    {
                        var biometrics = Preferences.Get("BiometricsEnabled", false);

                        // When biometrics are already off, a message is shown and no
                        // authentication is requested, mirroring the activation case.
                        if (!biometrics)
                        {
                            BaseContentPage.ShowMessage(ServicesText.BiometricsDeactivated);

                            break;
                        }

                        var res = await BiometricService.AuthenticateAsync();

                        if (!res) break;

                        Preferences.Set("BiometricsEnabled", false);
                    }
                    catch
                    { }
                    break;
                #endregion

                case SentenceType.Deactive_ClockIn:
                    #region Deactive ClockIn
                    // Like activation, the fast clock-in switch is changed only on the personal
                    // home page.
                    if (!IsHome) return;

                    try
                    {
                        home.SetFastClock(false);
                    }
                    catch (Exception ex)
                    {
                        BaseContentPage.ShowMessage(ex.Message);
                    }
                    break;
                #endregion

            case SentenceType.Disconect_Session:
                    #region Disconect Session
                    // A short loading message is shown and removed before the session data is
                    // cleared and the app returns to the login page.
                    await Task.Delay(50);
                    BasePage.StartLoading(HomeText.Settings_Disconectiong);
                    await Task.Delay(300);
                    BasePage.StopLoading();

                    // The personal home clears the user session and the team home clears the
                    // manager session. Either way the app then navigates to the login route.
                    if (IsHome)
                    {
                        DisconectUserSession();
                    }
                    else
                    {
                        DisconectManagerSession();
                    }

                    await Shell.Current.GoToAsync("//LoginPage");
                    break;
            #endregion

            case SentenceType.Undefinied:
                    #region Sentence not found
                    // A sentence the analyzer could not classify opens the questionnaire view
                    // instead of an action.
                    await BasePage.OpenSpeechView(SpeechAction.Show_QuestionaryUser);
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// Disconect the user session (normal)
        /// </summary>
        static void DisconectUserSession()
        {
            // Raises every logout flag of the user session and marks documents for refresh, then
            // empties the cached user lists.
            Settings.UserHasDoLogoutLogin = true;
            Settings.UserHasDoLogoutHome = true;
            Settings.UserHasDoLogoutProfile = true;
            Settings.UserHasDoLogoutClocks = true;
            Settings.UserHasDoLogoutCalendar = true;
            Settings.UserHasDoLogoutCalendarYear = true;
            Settings.UserHasDoLogoutPlanifications = true;
            Settings.DocumentsNeedRefresh = true;

            Settings.CountersList.Clear();
            Settings.InputsList.Clear();
            Settings.ShiftsList.Clear();
            Settings.GeofencesList.Clear();
        }

        /// <summary>
        /// Desconecta la sesión del manager
        /// </summary>
        static void DisconectManagerSession()
        {
            // Raises the manager logout flag, empties the manager's cached inputs, counters,
            // shifts and workers, and marks requests and workers for refresh.
            SettingsManager.UserHasDoLogoutManager = true;

            SettingsManager.ManagerInputs.Clear();
            SettingsManager.ManagerCounters.Clear();
            SettingsManager.ManagerShifts.Clear();
            SettingsManager.Workers.Clear();

            SettingsManager.NeedRefreshRequests = true;
            SettingsManager.NeedRefreshWorkers = true;
        }

        /// <summary>
        /// Método asíncrono para mostrar loading mientras se está escuchando por el micrófono
        /// </summary>
        /// <param name="text">Texto a mostrar</param>
        /// <returns></returns>
        static async Task LoadingAsyncMic(string text)
        {
            // Forwards to the page chosen by IsHome, so the animation appears on whichever home
            // called Set last.
            if (IsHome)
            {
                await home.LoadingAsyncMic(text);
            }
            else
            {
                await myTeamHome.LoadingAsyncMic(text);
            }
        }

        /// <summary>
        /// Método síncrono para parar la animación de loading mientras se escucha por el micrófono
        /// </summary>
        static void StopLoadingMic()
        {
            // Routed by IsHome just like the start call, so it stops the animation on the same
            // page that started it.
            if (IsHome)
            {
                home.StopLoadingMic();
            }
            else
            {
                myTeamHome.StopLoadingMic();
            }
        }

        //Método para sacar el número de enero, febrero ... basado en la ordenación de los subject correspondiente
        public static int GetMonthNumber(Subject subject)
        {
            // Collects the Subject values whose names start with "Month", ordered by numeric
            // value. The position of the requested subject in that order gives the month number.
            var list = Enum.GetValues(typeof(Subject)).Cast<Subject>().Where(s => s.ToString().StartsWith("Month")).OrderBy(s => (int)s).ToList();

            // If Subject has no month members, the current month is returned, so the caller stays
            // on the present month.
            if (list.Count == 0) return DateTime.Now.Month;

            var firstSubject = list.First();

            // The result is the offset from the first month value plus one. For example, with the
            // first month value at 20 and the subject at 22, the result is 3. This is only correct
            // when the month values are consecutive and in calendar order.
            if (list.Contains(subject))
                return (int)subject - (int)firstSubject + 1;

            // A subject that is not a month also falls back to the current month.
            return DateTime.Now.Month;
        }

        #endregion
    }
}
