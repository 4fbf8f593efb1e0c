/*
 * Base for components that fill themselves from the current language's strings. The first Start of
 * any instance sets the shared flag and applies the player's language, which refreshes the
 * Localize components in the scene. After that, each Start refreshes its own component.
 * SetCurrentLanguage stores the language both as its enum value and as its name before it notifies
 * components.
 */
namespace BraraRel.Localization
{
    using UnityEngine;

    public abstract class LocalizeBase : MonoBehaviour
    {
        public string localizationKey;

        public abstract void UpdateLocale();

        protected virtual void Start()
        {
            if (!Locale.currentLanguageHasBeenSet)
            {
                // Because the flag is set here, later Starts skip straight to UpdateLocale.
                Locale.currentLanguageHasBeenSet = true;
                SetCurrentLanguage(Locale.PlayerLanguage);
            }
            UpdateLocale();
        }

        public static string GetLocalizedString(string key)
        {
            if (Locale.CurrentLanguageStrings.ContainsKey(key))
            {
                return Locale.CurrentLanguageStrings[key];
            }

            // A key with no string gives an empty string, not an exception.
            return string.Empty;
        }

        public static void SetCurrentLanguage(SystemLanguage language)
        {
            Locale.CurrentLanguage = language.ToString();
            Locale.PlayerLanguage = language;

            // Components whose Start has not yet run are found too, but they return early because
            // their Text is not cached yet.
            Localize[] localizations = GameObject.FindObjectsOfType<Localize>();
            for (int i = 0; i < localizations.Length; i++)
            {
                localizations[i].UpdateLocale();
            }
        }
    }
}
