/*
 * Builds a readable, localized label for a keyboard shortcut from a WPF key and its modifier
 * flags. A static table maps keys to localization text ids. The one public method translates each
 * modifier it finds through that table, adding "+" after each, and then appends the label for the
 * main key. Keys not in the table fall back to their enum name. The table is only read after it is
 * built, so calls need no setup or ordering.
 */
using com.sap.nw.nwbc.translation.api;
using System.Collections.Generic;
using System.Text;
using System.Windows.Input;

namespace com.sap.nw.nwbc.config
{
    public class KeyboardMapping
    {
        /// <summary>
        /// A static mapping from key to the text ID of the localization key for them
        /// </summary>
        private static readonly IDictionary<Key, NwbcTextID> Mapping = new Dictionary<Key, NwbcTextID>
        {
            { Key.LeftShift,      NwbcTextID.SH_KEY_SHIFT      },
            { Key.RightShift,     NwbcTextID.SH_KEY_SHIFT      },
            { Key.LeftCtrl,       NwbcTextID.SH_KEY_CONTROL    },
            { Key.RightCtrl,      NwbcTextID.SH_KEY_CONTROL    },
            { Key.Capital,        NwbcTextID.SH_KEY_CAPSLOCK   },
            { Key.Space,          NwbcTextID.SH_KEY_SPACE      },
            { Key.Escape,         NwbcTextID.SH_KEY_ESCAPE     },
            { Key.LeftAlt,        NwbcTextID.SH_KEY_ALT        },
            { Key.RightAlt,       NwbcTextID.SH_KEY_ALTGR      },
            { Key.Tab,            NwbcTextID.SH_KEY_TAB        },
            { Key.Return,         NwbcTextID.SH_KEY_ENTER      },
            { Key.Print,          NwbcTextID.SH_KEY_PRINT      },
            { Key.Snapshot,       NwbcTextID.SH_KEY_PRINT      },
            { Key.Scroll,         NwbcTextID.SH_KEY_SCROLLLOCK },
            { Key.Pause,          NwbcTextID.SH_KEY_PAUSE      },
            { Key.Insert,         NwbcTextID.SH_KEY_INSERT     },
            { Key.Home,           NwbcTextID.SH_KEY_HOME       },
            { Key.End,            NwbcTextID.SH_KEY_END        },
            { Key.Prior,          NwbcTextID.SH_KEY_PAGEUP     },
            { Key.Next,           NwbcTextID.SH_KEY_PAGEDOWN   },
            { Key.NumLock,        NwbcTextID.SH_KEY_NUMLOCK    },
            { Key.Back,           NwbcTextID.SH_KEY_BACKSPACE  },
            { Key.Delete,         NwbcTextID.SH_KEY_DELETE     },
            { Key.Right,          NwbcTextID.SH_KEY_RIGHT      },
            { Key.Left,           NwbcTextID.SH_KEY_LEFT       },
            { Key.Up,             NwbcTextID.SH_KEY_UP         },
            { Key.Down,           NwbcTextID.SH_KEY_DOWN       }
        };

        /*
         * Returns a translated version of a key gesture.
         */
        public static string GetTranslatedKeyGesture(Key key, ModifierKeys modifiers)
        {
            StringBuilder build = new StringBuilder();
            // Modifiers are always written in the order Ctrl, Shift, Alt, Windows, each followed by
            // "+", so Ctrl+Shift+S gives the translated "Control+Shift+S" whatever order the flags
            // were set in.
            if ((modifiers & ModifierKeys.Control) != 0)
            {
                // Control is translated through the LeftCtrl entry. LeftCtrl and RightCtrl share
                // one text id, so the label does not depend on which physical key was pressed.
                build.Append(Translation.Get(Mapping[Key.LeftCtrl]) + "+");
            }

            if ((modifiers & ModifierKeys.Shift) != 0)
            {
                // Both Shift entries share SH_KEY_SHIFT, so looking up LeftShift covers either
                // side.
                build.Append(Translation.Get(Mapping[Key.LeftShift]) + "+");
            }

            if ((modifiers & ModifierKeys.Alt) != 0)
            {
                // LeftAlt is used on purpose here, because RightAlt maps to SH_KEY_ALTGR; looking
                // up RightAlt would label the Alt flag as AltGr.
                build.Append(Translation.Get(Mapping[Key.LeftAlt]) + "+");
            }

            // No text id exists for it, so it keeps its enum name, as untranslated keys do.
            if ((modifiers & ModifierKeys.Windows) != 0)
            {
                build.Append(ModifierKeys.Windows + "+");
            }

            // Top-row digit keys have enum names "D0" to "D9", and the leading "D" is dropped, so
            // Ctrl with Key.D5 gives the translated "Control+5". Numpad keys are outside this
            // range and keep names such as "NumPad5".
            if (key >= Key.D0 && key <= Key.D9 && key.ToString().Length > 1)
            {
                build.Append(key.ToString().Substring(1));
            }
            else
            {
                // Mapped keys are translated, for example Key.Next gives the SH_KEY_PAGEDOWN text.
                // Any other key keeps its enum name, so Key.A gives "A".
                build.Append(Mapping.ContainsKey(key) ? Translation.Get(Mapping[key]) : key.ToString());
            }

            // With no modifiers, only the key label is returned, with no "+".
            return build.ToString();
        }
    }
}
