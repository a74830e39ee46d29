/*
 * Turns a Spanish request, already split into words, into a Sentence. It finds an action word,
 * then a subject word, then refines the sentence type and attaches a subsentence holding a date, a
 * clock-in input or workers. CreateSentence drives the flow in this order: GetAction, GetSubjet,
 * SetType, EditSpecificSentencesRequest, AddSubsentence. GetAction and GetSubjet hand the words
 * left after each match to the next step through the static RemainingWords field, so they must run
 * in that order. Matching goes word by word against Dictionary_ES lists through
 * ComparatorUtility.CompareStrings, and the first word and first list that match win.
 */
using ZalteDor.Helpers;
using ZalteDor.Helpers.Extensions;
using ZalteDor.Services.Speech.Dictionaries;
using ZalteDor.Services.Speech.Enums;
using ZalteDor.Services.Speech.Extensions;
using ZalteDor.Services.Speech.Models;

namespace ZalteDor.Services.Speech
{
    public static class TextAnalyzer
    {
        /// <summary>
        /// Words left after the last keyword matched by GetAction or GetSubjet. Each call
        /// overwrites it, so it is only meaningful right after one of them. GetSubjet leaves it
        /// untouched in the ClockIn, Day, Week and month-word branches, so the subject word and the
        /// words before it stay in it.
        /// </summary>
        public static string[] RemainingWords;

        public static string[] TokenizeString(string input)
        {
            // Splits only on single spaces and drops empty pieces, so "  a   b " gives ["a", "b"];
            // tabs and punctuation stay inside the words.
            return input.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static Sentence CreateSentence(string[] words)
        {
            // GetAction must run first: it sets RemainingWords to the words after the action word,
            // or to all words when no action matches.
            var result = new Sentence { Action = GetAction(words) };

            words = RemainingWords;
            // The subject is searched only among the words after the action word, so a subject
            // word placed before the action word is never found.
            result.Subject = GetSubjet(words);

            words = RemainingWords;
            // SetType is called only after Action and Subject are both assigned. Here words holds
            // what follows the subject word, or the same words as before for subjects that do not
            // update RemainingWords.
            result.SetType();

            // EditSpecificSentencesRequest must run before AddSubsentence, because AddSubsentence
            // branches on the sentence type that the edit step may have changed.
            return AddSubsentence(EditSpecificSentencesRequest(result, words), words);
        }


        /// <summary>
        /// Scans the words left to right and checks each one against the action lists in a fixed
        /// order. The earliest matching word decides, and a word found in several lists takes the
        /// first list checked. Example: for [a, b, c] where b is in Actions_Show, it returns Show
        /// and RemainingWords becomes [c]. With no match it returns Undefinied and RemainingWords
        /// is the whole input.
        /// </summary>
        public static Actions GetAction(string[] words)
        {
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                if (Dictionary_ES.Action_Navigate.Any(action => ComparatorUtility.CompareStrings(word, action)))
                {
                    // Skip(i + 1) drops the action word and everything before it, so later steps
                    // see only what follows.
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Actions.Navigate;
                }
                if (Dictionary_ES.Actions_Show.Any(action => ComparatorUtility.CompareStrings(word, action)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Actions.Show;
                }
                if (Dictionary_ES.Actions_Give.Any(action => ComparatorUtility.CompareStrings(word, action)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Actions.Give;
                }

                if (Dictionary_ES.Actions_Create.Any(action => ComparatorUtility.CompareStrings(word, action)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Actions.Create;
                }
                if (Dictionary_ES.Actions_Edit.Any(action => ComparatorUtility.CompareStrings(word, action)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Actions.Edit;
                }

                if (Dictionary_ES.Actions_Activate.Any(action => ComparatorUtility.CompareStrings(word, action)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Actions.Activate;
                }
                if (Dictionary_ES.Actions_Deactivate.Any(action => ComparatorUtility.CompareStrings(word, action)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Actions.Deactivate;
                }
                if (Dictionary_ES.Actions_Desconect.Any(action => ComparatorUtility.CompareStrings(word, action)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Actions.Disconect;
                }
            }
            RemainingWords = words;
            return Actions.Undefinied;
        }

        /// <summary>
        /// Uses the same left-to-right scan as GetAction over the subject lists, and for most
        /// subjects sets RemainingWords to the words after the match. ClockIn, Day and Week return
        /// without touching RemainingWords, so the later steps still see the words given here.
        /// </summary>
        public static Subject GetSubjet(string[] words)
        {
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                if (Dictionary_ES.Subject_ClockIn.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    return Subject.ClockIn;
                }
                if (Dictionary_ES.Subject_Clocks.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.Clocks;
                }
                if (Dictionary_ES.Subject_Calendar.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.Calendar;
                }
                if (Dictionary_ES.Subject_VirtualCard.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.VirtualCard;
                }
                if (Dictionary_ES.Subject_QrCode.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.QrCode;
                }
                if (Dictionary_ES.Subject_Planifications.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.Planifications;
                }
                if (Dictionary_ES.Subject_Documents.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.Documents;
                }
                if (Dictionary_ES.Subject_Password.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.Password;
                }
                if (Dictionary_ES.Subject_DigitalSign.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.DigitalSign;
                }
                if (Dictionary_ES.Subject_Anomalies.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.Anomalies;
                }
                if (Dictionary_ES.Subject_Day.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    return Subject.Day;
                }
                if (Dictionary_ES.Subject_Biometrics.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.Biometric;
                }
                if (Dictionary_ES.Subject_MyTeam.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.MyTeam;
                }
                if (Dictionary_ES.Subject_Workers.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    RemainingWords = words.Skip(i + 1).ToArray();
                    return Subject.Workers;
                }
                if (Dictionary_ES.Subject_Week.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    return Subject.Week;
                }
                // A month word yields a MonthN subject only when no word in the whole input,
                // before or after it, matches Numbers. If a number is present it returns
                // Undefinied, and AddSubsentence may then read the full date through
                // GetSubSentence_Day.
                if (Dictionary_ES.Months.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                {
                    try
                    {
                        foreach (string w in words)
                        {
                            if (Dictionary_ES.Numbers.Any(subject => ComparatorUtility.CompareStrings(w, subject)))
                            {
                                return Subject.Undefinied;
                            }
                        }

                        // The position of the first Months entry matching the word gives the
                        // number; for example, index 2 builds "Month3". If Subject has no member
                        // with that name, Enum.Parse throws and the catch returns Undefinied.
                        int index = Dictionary_ES.Months.IndexOf(Dictionary_ES.Months.First(subject => ComparatorUtility.CompareStrings(word, subject)));
                        return System.Enum.Parse<Subject>("Month" + (index + 1));
                    }
                    catch
                    {
                        return Subject.Undefinied;
                    }
                }
            }
            // No subject word was found, so every word stays available to the later steps.
            RemainingWords = words;
            return Subject.Undefinied;
        }

        /// <summary>
        /// Picks a subsentence parser from the sentence type set so far and may upgrade the type
        /// when the parser succeeds. Show_SpecificDay always receives the day subsentence, even an
        /// invalid one. The other branches change the sentence only when their subsentence is
        /// valid.
        /// </summary>
        public static Sentence AddSubsentence(Sentence sentence, string[] words)
        {
            if (sentence.SentenceType == SentenceType.Show_SpecificDay)
            {
                sentence.SubSentence = GetSubSentence_Day(words);
            }
            else if (sentence.SentenceType == SentenceType.Create_ClockIn)
            {
                // Looks for a clock-in input named in the words; only a match turns the type into
                // Create_SpecificClockIn.
                var subSentence = GetSubSentence_ClockIn(words);
                if (!subSentence.IsValid) return sentence;

                sentence.SentenceType = SentenceType.Create_SpecificClockIn;
                sentence.SubSentence = subSentence;
            }
            else if (sentence.SentenceType == SentenceType.Navigate_Workers && !SpeechService.IsHome || sentence.SentenceType == SentenceType.Undefinied && !SpeechService.IsHome)
            {
                var subSentence = GetSubSentence_Workers(words);
                if (!subSentence.IsValid) return sentence;

                // One worker found maps to Show_Specific_Workers; several map to
                // Show_List_Workers.
                sentence.SentenceType = subSentence.Type == SubSentenceType.Show_SpecificWorkers ? SentenceType.Show_Specific_Workers : SentenceType.Show_List_Workers;
                sentence.SubSentence = subSentence;
            }
            else if (sentence.SentenceType == SentenceType.Undefinied)
            {
                // At home, an Undefinied sentence is retried as a date. This covers a month word
                // given together with a number, which GetSubjet leaves Undefinied.
                var subSentence = GetSubSentence_Day(words);
                if (subSentence.IsValid)
                {
                    sentence.SentenceType = SentenceType.Show_SpecificDay;
                    sentence.SubSentence = subSentence;
                }
            }
            return sentence;
        }

        /// <summary>
        /// Refines a few coarse sentence types using keywords in the words left after the subject;
        /// every other type passes through unchanged.
        /// </summary>
        public static Sentence EditSpecificSentencesRequest(Sentence sentence, string[] words)
        {
            if (sentence.SentenceType == SentenceType.Active_ClockIn)
            {
                // Activating clock-in is kept only in its quick form: without a Fast word the
                // sentence becomes Undefinied.
                bool fast = false;
                foreach (string word in words)
                {
                    if (Dictionary_ES.Fast.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                    {
                        fast = true;
                        break;
                    }
                }

                sentence.SentenceType = fast ? SentenceType.Active_QuickClockIn : SentenceType.Undefinied;
                return sentence;
            }
            else if (sentence.SentenceType == SentenceType.Deactive_ClockIn)
            {
                // Deactivation follows the same rule: a Fast word gives Deactive_QuickClockIn,
                // otherwise the type becomes Undefinied.
                bool fast = false;
                foreach (string word in words)
                {
                    if (Dictionary_ES.Fast.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                    {
                        fast = true;
                        break;
                    }
                }

                sentence.SentenceType = fast ? SentenceType.Deactive_QuickClockIn : SentenceType.Undefinied;
                return sentence;
            }
            else if (sentence.SentenceType == SentenceType.Create_ClockIn)
            {
                // Create_ClockIn never leaves this method unchanged: it becomes Create_FastClockIn
                // or Create_NormalClockIn depending on whether a Fast word is present.
                bool fast = false;
                foreach (string word in words)
                {
                    if (Dictionary_ES.Fast.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                    {
                        fast = true;
                        break;
                    }
                }

                sentence.SentenceType = fast ? SentenceType.Create_FastClockIn : SentenceType.Create_NormalClockIn;
                return sentence;
            }
            else if (sentence.SentenceType == SentenceType.Show_Week)
            {
                // The first word that is a Next or Past keyword decides, and within one word Next
                // is checked first. Without either keyword the type stays Show_Week.
                foreach (string word in words)
                {
                    if (Dictionary_ES.Subject_Next.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                    {
                        sentence.SentenceType = SentenceType.Show_NextWeek;
                        return sentence;
                    }
                    else if (Dictionary_ES.Subject_Past.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                    {
                        sentence.SentenceType = SentenceType.Show_PreviousWeek;
                        return sentence;
                    }
                }
            }
            else if (sentence.SentenceType == SentenceType.Show_ClockIns)
            {
                // Morning, afternoon and then night are checked for each word, and the first match
                // returns; with none the type stays Show_ClockIns.
                foreach (string word in words)
                {
                    if (Dictionary_ES.Subject_Morning.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                    {
                        sentence.SentenceType = SentenceType.Show_ClockIns_Morning;
                        return sentence;
                    }
                    else if (Dictionary_ES.Subject_Afternoon.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                    {
                        sentence.SentenceType = SentenceType.Show_ClockIns_Afternoon;
                        return sentence;
                    }
                    else if (Dictionary_ES.Subject_Night.Any(subject => ComparatorUtility.CompareStrings(word, subject)))
                    {
                        sentence.SentenceType = SentenceType.Show_ClockIns_Night;
                        return sentence;
                    }
                }
            }
            return sentence;
        }

        /// <summary>
        /// Reads a day reference from the words. A Tomorrow, Yesterday, First or Last word, checked
        /// in that order for each token, returns at once as valid, with SimpleWord set to the
        /// dictionary entry rather than the token. Otherwise month and number matches are gathered
        /// across all tokens, and later matches overwrite earlier ones.
        /// </summary>
        public static SubSentence GetSubSentence_Day(string[] words)
        {
            var result = new SubSentence();

            foreach (string token in words)
            {
                foreach (string tomorrow in Dictionary_ES.Tomorrow)
                {
                    if (ComparatorUtility.CompareStrings(tomorrow, token))
                    {
                        result.SimpleWord = tomorrow;
                        result.IsValid = true;
                        result.DaySubSentenceType = SeeDaySubSentenceType.Tomorrow;
                        return result;
                    }
                }
                foreach (string yesterday in Dictionary_ES.Yesterday)
                {
                    if (ComparatorUtility.CompareStrings(yesterday, token))
                    {
                        result.SimpleWord = yesterday;
                        result.IsValid = true;
                        result.DaySubSentenceType = SeeDaySubSentenceType.Yesterday;
                        return result;
                    }
                }
                foreach (string first in Dictionary_ES.First)
                {
                    if (ComparatorUtility.CompareStrings(first, token))
                    {
                        result.SimpleWord = first;
                        result.IsValid = true;
                        result.DaySubSentenceType = SeeDaySubSentenceType.FirstDayOfMonth;
                        return result;
                    }
                }
                foreach (string last in Dictionary_ES.Last)
                {
                    if (ComparatorUtility.CompareStrings(last, token))
                    {
                        result.SimpleWord = last;
                        result.IsValid = true;
                        result.DaySubSentenceType = SeeDaySubSentenceType.LastDayOfMonth;
                        return result;
                    }
                }
                foreach (string month in Dictionary_ES.Months)
                {
                    if (ComparatorUtility.CompareStrings(token, month))
                    {
                        // The month number is taken from the token itself, so the last token that
                        // is a month wins.
                        result.MonthResult = token.ToSpanishMonthNumber();
                    }
                }
                foreach (string number in Dictionary_ES.Numbers)
                {
                    if (ComparatorUtility.CompareStrings(token, number))
                    {
                        // Unlike the month, the day value is converted from the matched dictionary
                        // entry rather than from the token.
                        result.DayResult = number.ToSpanishNumber();
                    }
                }
                // This inner loop rescans every word for each token, so YearResult ends as the
                // last year-like word in the input, whichever token is being processed.
                foreach (string word in words)
                {
                    if (word.IsYear())
                    {
                        result.YearResult = word.ToInt();
                    }
                }
            }

            // A date needs both a day and a month, while the year is optional. For example, words
            // holding a month token and a number token give IsValid true, but a month alone gives
            // false.
            result.IsValid = result.DayResult != 0 && result.MonthResult != 0;
            return result;
        }

        /// <summary>
        /// Fuzzy-matches the words against the texto of each entry in Settings.InputsList. A
        /// non-empty best match makes the subsentence valid and is kept in SimpleWord.
        /// </summary>
        public static SubSentence GetSubSentence_ClockIn(string[] words)
        {
            var result = new SubSentence();
            var inputsString = Settings.InputsList.Select(x => x.texto).ToList();
            var inputMatch = Helpers.FuzzyMatcher.FindBestMatch(words, inputsString);

            result.IsValid = !string.IsNullOrEmpty(inputMatch);
            result.SimpleWord = inputMatch;

            return result;
        }

        /// <summary>
        /// Asks FuzzyMatcher.FindSimilarWorkers for workers matching the words among
        /// SettingsManager.Workers and shapes the result by how many it returns.
        /// </summary>
        public static SubSentence GetSubSentence_Workers(string[] words)
        {
            var result = new SubSentence();

            // With no words left there is nothing to search, so the result stays invalid and the
            // matcher is not called.
            if (words.Length == 0)
            {
                return result;
            }

            var workerModels = Helpers.FuzzyMatcher.FindSimilarWorkers(words, SettingsManager.Workers);

            if (workerModels.Count == 0)
            {
                return result;
            }

            // Exactly one worker gives a specific result in WorkerModel; two or more fall through
            // to a list in WorkerModels.
            if (workerModels.Count == 1)
            {
                result.IsValid = true;
                result.Type = SubSentenceType.Show_SpecificWorkers;
                result.WorkerModel = workerModels[0];
                return result;
            }

            result.IsValid = true;
            result.Type = SubSentenceType.Show_List_SpecificWorkers;
            result.WorkerModels = workerModels;
            return result;
        }
    }
}
