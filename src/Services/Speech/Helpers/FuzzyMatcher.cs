using System;
using System.Collections.Generic;
using System.Linq;
using FuzzySharp;
using ZalteDor.Models.Http.Response;
using ZalteDor.Services.Speech.Helpers;
using ZalteDor.Services.Speech.Models;

namespace ZalteDor.Services.Speech.Helpers
{
    public class FuzzyMatcher
    {
        /// <summary>
        /// Returns the closest phrase when its score is above 60, string.Empty when none scores
        /// that high, and never null.
        /// </summary>
        public static string? FindBestMatch(string[] userSpeech, List<string> categories)
        {
            string? bestMatch = null;
            double highestRatio = 0;
            for (int i = 0; i < userSpeech.Count(); i++)
            {
                if (Dictionaries.Dictionary_ES.Subject_Incidences.Any((subject) => { return ComparatorUtility.CompareStrings(userSpeech[i], subject); }))
                {
                    // Drops everything up to and including a word matching the incidences subject
                    // list, so only the words after it are compared. The scan then starts again over
                    // those words, so with several such words the last one decides.
                    userSpeech = userSpeech.Skip(i+1).ToArray();
                    i = -1;
                }
            }
            var userSpeechJoin = "";
            foreach (var item in userSpeech)
            {
                // Each word gets a trailing space, so the joined text always ends in a space,
                // which the Fuzz.Ratio scores include.
                userSpeechJoin += item + " ";
            }
            // Iterar sobre cada frase en las categorías
            foreach (var category in categories)
            {
                double ratio = Fuzz.Ratio(category, userSpeechJoin);

                // The comparison is strict, so with equal scores the earlier category wins.
                if (ratio > highestRatio)
                {
                    highestRatio = ratio;
                    bestMatch = category;
                }
            }


            // Devolver la frase con la mayor similitud si está por encima de un umbral
            if (highestRatio > 60)
            {
                return bestMatch;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the workers for which any spoken word scores above 80 against any
        /// comma-separated part of the name; the result is empty, never null, when none match.
        /// </summary>
        public static List<WorkerModel>? FindSimilarWorkers(string[] words, List<WorkerModel> workers)
        {
            List<WorkerModel> workersSimilar = new List<WorkerModel>();
            bool inside = false;
            foreach (WorkerModel workerModel in workers)
            {
                string[] workerPreSplit = workerModel.Name.Split(",");
                inside = false;
                foreach (string word in words)
                {
                    if (!inside)
                    {
                        // The inside flag skips the remaining words once a match is found, and the
                        // remaining parts of the same name are skipped too, so a worker is added
                        // once.
                        foreach (string split in workerPreSplit)
                        {
                            if (Fuzz.Ratio(word.ToLower(), split.ToLower()) > 80)
                            {
                                workersSimilar.Add(workerModel);
                                inside = true;
                                break;
                            }
                        }
                    }
                }
            }
            return workersSimilar;
        }
    }
}
