using System.Windows.Input;
using Xunit;

namespace com.sap.nw.nwbc.config.tests
{
    public class KeyboardMappingTests
    {
        public KeyboardMappingTests()
        {
            TestEnv.Init();
        }

        [Fact]
        public void GetTranslatedKeyGesture_WritesModifiersInFixedOrderWithTranslatedNames()
        {
            // Texts from the translation resource; digits lose their "D"; keys outside the table keep their name.
            Assert.Equal("Ctrl+Shift+Alt+Left",
                KeyboardMapping.GetTranslatedKeyGesture(Key.Left, ModifierKeys.Alt | ModifierKeys.Shift | ModifierKeys.Control));
            Assert.Equal("Alt+7", KeyboardMapping.GetTranslatedKeyGesture(Key.D7, ModifierKeys.Alt));
            Assert.Equal("F5", KeyboardMapping.GetTranslatedKeyGesture(Key.F5, ModifierKeys.None));
            Assert.Equal("Page Down", KeyboardMapping.GetTranslatedKeyGesture(Key.Next, ModifierKeys.None));
        }

        [Fact]
        public void GetTranslatedKeyGesture_KeepsTheWindowsModifier()
        {
            // The options parser accepts "Windows" as a modifier; the text must not read as plain "X".
            Assert.Equal("Ctrl+Windows+X", KeyboardMapping.GetTranslatedKeyGesture(Key.X, ModifierKeys.Control | ModifierKeys.Windows));
        }
    }
}
