/*
 * Checks that the language service picks its culture and layout flags from the current culture at
 * construction, and that it returns localized strings from the example game's resources.
 */
using System.Globalization;
using System.Reflection;
using Blendgine.XNA.Example;
using Xunit;

namespace Blendgine.Core.Tests
{
    public class LanguageServiceTests
    {
        /// <summary>
        /// The service reads CurrentCulture while it is built and keeps that culture after the
        /// saved one is restored, as the Spanish service in the next test shows.
        /// </summary>
        private static LanguageService Under(string culture, Assembly assembly)
        {
            var saved = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                return new LanguageService(assembly);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void DetectsCultureAndLayoutFlags()
        {
            // Only culture detection is checked here, so the test assembly serves.
            var assembly = typeof(LanguageServiceTests).Assembly;
            Assert.Equal(Culture.Spanish, Under("es-ES", assembly).Culture);

            var korean = Under("ko-KR", assembly);
            Assert.Equal(Culture.Korean, korean.Culture);
            Assert.True(korean.NeverRemoveSpaces);
            Assert.False(korean.RomanCharacters);
            Assert.True(korean.OversizedLarge);

            var chinese = Under("zh-CN", assembly);
            Assert.Equal(Culture.Chinese, chinese.Culture);
            Assert.True(chinese.NeedRemoveSpaces);
            // Only zh-CN counts as Chinese: zh-TW, like the unsupported sv-SE, falls back to
            // English without the space-removal flag.
            var traditional = Under("zh-TW", assembly);
            Assert.Equal(Culture.English, traditional.Culture);
            Assert.False(traditional.NeedRemoveSpaces);

            Assert.Equal(Culture.English, Under("sv-SE", assembly).Culture);
        }

        [Fact]
        public void ReadsLocalizedStringsOfTheGame()
        {
            var assembly = typeof(Program).Assembly;
            var english = Under("en-US", assembly);
            var spanish = Under("es-ES", assembly);

            Assert.Equal("Hero's walk", english.GetString("Title"));
            Assert.Equal("El paseo del héroe", spanish.GetString("Title"));
            spanish.ToUpper = true;
            Assert.Equal("EL PASEO DEL HÉROE", spanish.GetString("Title"));
            // Passing true returns the text as stored even while ToUpper is set, and an empty key
            // yields an empty string.
            Assert.Equal("El paseo del héroe", spanish.GetString("Title", true));
            Assert.Equal("", spanish.GetString(""));
        }
    }
}
