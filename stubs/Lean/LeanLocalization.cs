// Stand-in for Lean Localization: the current language and the phrase table Resources/Localization.json.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        static Dictionary<string, Dictionary<string, string>> phrases;

        // From env LANGUAGE when it names one of the three languages (the POSIX variable may hold "en_US:en").
        public static string CurrentLanguage { get; set; } =
            Environment.GetEnvironmentVariable("LANGUAGE") is "English" or "Vietnamese" or "Thai"
                ? Environment.GetEnvironmentVariable("LANGUAGE") : "Vietnamese";

        // The phrase's text in CurrentLanguage, or null when there is none.
        public static string GetTranslationText(string name)
        {
            phrases ??= JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(
                Resources.Load<TextAsset>("Localization").text);
            return phrases.TryGetValue(name, out var texts) && texts.TryGetValue(CurrentLanguage, out var text) ? text : null;
        }
    }
}
