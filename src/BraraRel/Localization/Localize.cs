/*
 * Shows the current language's string for localizationKey in the Text on the same object, turning
 * each literal backslash-n into a line break.
 */
namespace BraraRel.Localization
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Text))]
    public class Localize : LocalizeBase
    {
        Text text;

        public override void UpdateLocale()
        {
            // If Start has not run yet, text is still unset and the call does nothing.
            if (!text)
                return;

            // A key that is empty or missing from the current language keeps the text as it is.
            if (!string.IsNullOrEmpty(localizationKey) && Locale.CurrentLanguageStrings.ContainsKey(localizationKey))
            {
                text.text = Locale.CurrentLanguageStrings[localizationKey].Replace ("\\n", "\n");
            }
        }

        protected override void Start()
        {
            // The Text is cached before base.Start, because base.Start calls UpdateLocale, which
            // would otherwise return early.
            text = GetComponent<Text>();
            base.Start();
        }
    }
}
