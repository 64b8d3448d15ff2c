/*
 * Chooses a language from the current thread culture at construction, sets text-layout flags for
 * it, and looks up localized strings in an assembly's resources. GetString builds the resource
 * manager on its first call and keeps it, so ResourceFilename must be set before then.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace Blendgine.Core
{
    public class LanguageService
    {
        private readonly Assembly _assembly;
        private ResourceManager _manager;
        public bool ToUpper;
        public bool NeverRemoveSpaces;
        public bool NeedRemoveSpaces;
        public bool OversizedLarge;
        public string ResourceFilename = "Strings";
        public bool RomanCharacters = true;
        /// <summary>
        /// Set only by DetectCulture; it does not follow later changes to CurrentCulture.
        /// </summary>
        public Culture Culture { get; protected set; }
        /// <summary>
        /// GetString reads this field directly, so reassigning it changes lookups but not Culture
        /// or the flags.
        /// </summary>
        public CultureInfo CurrentCulture;

        public LanguageService(object game) : this(game.GetType().Assembly)
        {
        }

        public LanguageService() : this(Assembly.GetEntryAssembly())
        {
        }

        public LanguageService(Assembly assembly)
        {
            _assembly = assembly;
            // DetectCulture is virtual and runs here, so an override executes before a derived
            // constructor's body has run.
            DetectCulture();
        }

        /// <summary>
        /// Detect the current culture and set formatting variables accordingly.
        /// </summary>
        protected virtual void DetectCulture()
        {
            // Flags are only ever turned on, or off for RomanCharacters, and none is reset. A
            // second call after a culture change can therefore keep earlier values.
            CurrentCulture = Thread.CurrentThread.CurrentCulture;
            switch (CurrentCulture.TwoLetterISOLanguageName)
            {
                case "es":
                    Culture = Culture.Spanish;
                    break;

                case "de":
                    Culture = Culture.German;
                    break;

                case "fr":
                    Culture = Culture.French;
                    break;

                case "ru":
                    Culture = Culture.Russian;
                    RomanCharacters = false;
                    OversizedLarge = true;
                    break;

                case "ko":
                    Culture = Culture.Korean;
                    NeverRemoveSpaces = true;
                    RomanCharacters = false;
                    OversizedLarge = true;
                    break;

                case "it":
                    Culture = Culture.Italian;
                    break;

                case "zh":
                    // Simplified Chinese cultures report CHS; zh-TW reports CHT, so it falls
                    // through to English.
                    if (CurrentCulture.ThreeLetterWindowsLanguageName == "CHS")
                    {
                        // chinese (simplified)
                        Culture = Culture.Chinese;
                        NeedRemoveSpaces = true;
                        RomanCharacters = false;
                        OversizedLarge = true;
                        break;
                    }

                    // use normal text for chinese (traditional)
                    Culture = Culture.English;
                    break;

                case "ja":
                    Culture = Culture.Japanese;
                    NeedRemoveSpaces = true;
                    RomanCharacters = false;
                    OversizedLarge = true;
                    break;

                case "pt":
                    Culture = Culture.Portuguese;
                    break;

                default:
                    Culture = Culture.English;
                    break;
            }
        }

        public virtual string GetString(string key, bool ignoreCase = false)
        {
            if (_manager == null)
            {
                // If GetNamespace returns "Game", the base name is "Game.Strings" with the default
                // ResourceFilename.
                _manager = new ResourceManager(_assembly.GetNamespace() + "." + ResourceFilename, _assembly);
            }

            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            // A key missing from the resources returns null, which the uppercase check lets
            // through unchanged.
            string value = _manager.GetString(key, CurrentCulture);
            // Passing ignoreCase as true keeps the stored casing even when ToUpper is on.
            // Uppercasing uses invariant rules, not CurrentCulture.
            if (ignoreCase == false && ToUpper && string.IsNullOrEmpty(value) == false)
            {
                return value.ToUpperInvariant();
            }

            return value;
        }
    }
}
