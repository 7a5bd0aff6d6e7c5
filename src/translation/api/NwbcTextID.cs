/*
 * Gives each translatable text one identifier object whose name is its resource key. The public
 * static fields create ids that code can refer to. The static constructor then gathers those
 * fields by reflection into ByName. It also adds an id for each remaining key of the
 * invariant-culture Texts resource set, so Get can return an id for any text, named in code or
 * not. Translation.Get later reads the text through Name. Building the table touches
 * Translation.Resources, so the first use of this type also creates the shared ResourceManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace com.sap.nw.nwbc.translation.api
{
    /// <summary>
    /// Identifier of a translatable text; the field name, or for texts without a field the name, is the resource key in Texts.resx.
    /// </summary>
    public sealed class NwbcTextID
    {
        // Dialog titles, buttons and messages; Texts.resx comments list their {n} arguments.
        public static readonly NwbcTextID SH_APP_UNEXPECTED_ERROR_TITLE = new NwbcTextID(nameof(SH_APP_UNEXPECTED_ERROR_TITLE));
        /// <summary>
        /// nameof keeps each key equal to its field name, so renaming a field also changes which
        /// resource text it reads.
        /// </summary>
        public static readonly NwbcTextID SH_MESSAGE_TYPE_WARNING = new NwbcTextID(nameof(SH_MESSAGE_TYPE_WARNING));
        public static readonly NwbcTextID SH_OK_BUTTON = new NwbcTextID(nameof(SH_OK_BUTTON));
        public static readonly NwbcTextID SH_CANCEL_BUTTON = new NwbcTextID(nameof(SH_CANCEL_BUTTON));
        public static readonly NwbcTextID SH_LOAD_FILE_FAILED = new NwbcTextID(nameof(SH_LOAD_FILE_FAILED));
        public static readonly NwbcTextID SH_CONFIGFILE_ACCESSDENIES = new NwbcTextID(nameof(SH_CONFIGFILE_ACCESSDENIES));
        public static readonly NwbcTextID SH_REMOTEOPTIONS_FAILED_TITLE = new NwbcTextID(nameof(SH_REMOTEOPTIONS_FAILED_TITLE));
        public static readonly NwbcTextID SH_REMOTEOPTIONS_UNAVAILABLE = new NwbcTextID(nameof(SH_REMOTEOPTIONS_UNAVAILABLE));
        public static readonly NwbcTextID SH_LOAD_LANDSCAPE_FILE_FAILED = new NwbcTextID(nameof(SH_LOAD_LANDSCAPE_FILE_FAILED));
        public static readonly NwbcTextID SH_LOAD_LANDSCAPE_FILE_FAILED_USE_CACHE = new NwbcTextID(nameof(SH_LOAD_LANDSCAPE_FILE_FAILED_USE_CACHE));
        public static readonly NwbcTextID SH_NO_CONTENT_TEXT = new NwbcTextID(nameof(SH_NO_CONTENT_TEXT));
        public static readonly NwbcTextID SH_LANDSCAPEFILE_ACCESSDENIES = new NwbcTextID(nameof(SH_LANDSCAPEFILE_ACCESSDENIES));
        public static readonly NwbcTextID SH_PARSE_LANDSCAPE_FILE_FAILED = new NwbcTextID(nameof(SH_PARSE_LANDSCAPE_FILE_FAILED));
        public static readonly NwbcTextID SH_PARSE_LANDSCAPE_FILE_DOUBLE_UUID = new NwbcTextID(nameof(SH_PARSE_LANDSCAPE_FILE_DOUBLE_UUID));
        public static readonly NwbcTextID TXT_NWBC_PROPERTY_CACHE_NA_TITLE = new NwbcTextID(nameof(TXT_NWBC_PROPERTY_CACHE_NA_TITLE));
        public static readonly NwbcTextID TXT_NWBC_PROPERTY_CACHE_NA_Message = new NwbcTextID(nameof(TXT_NWBC_PROPERTY_CACHE_NA_Message));

        // Option labels and descriptions that are looked up by name.
        public static readonly NwbcTextID TXT_NWBC_PROPERTY_SHELL_GLOBAL_FONT_ZOOM = new NwbcTextID(nameof(TXT_NWBC_PROPERTY_SHELL_GLOBAL_FONT_ZOOM));
        public static readonly NwbcTextID TXT_NWBC_PD_SHELL_GLOBAL_FONT_ZOOM = new NwbcTextID(nameof(TXT_NWBC_PD_SHELL_GLOBAL_FONT_ZOOM));
        public static readonly NwbcTextID TXT_NWBC_PROPERTY_CONFIG_FILE_PATH = new NwbcTextID(nameof(TXT_NWBC_PROPERTY_CONFIG_FILE_PATH));
        public static readonly NwbcTextID TXT_NWBC_PD_CONFIG_FILE_PATH = new NwbcTextID(nameof(TXT_NWBC_PD_CONFIG_FILE_PATH));

        // Key names for the shortcut display.
        public static readonly NwbcTextID SH_KEY_SHIFT = new NwbcTextID(nameof(SH_KEY_SHIFT));
        public static readonly NwbcTextID SH_KEY_CONTROL = new NwbcTextID(nameof(SH_KEY_CONTROL));
        public static readonly NwbcTextID SH_KEY_CAPSLOCK = new NwbcTextID(nameof(SH_KEY_CAPSLOCK));
        public static readonly NwbcTextID SH_KEY_SPACE = new NwbcTextID(nameof(SH_KEY_SPACE));
        public static readonly NwbcTextID SH_KEY_ESCAPE = new NwbcTextID(nameof(SH_KEY_ESCAPE));
        public static readonly NwbcTextID SH_KEY_ALT = new NwbcTextID(nameof(SH_KEY_ALT));
        public static readonly NwbcTextID SH_KEY_ALTGR = new NwbcTextID(nameof(SH_KEY_ALTGR));
        public static readonly NwbcTextID SH_KEY_TAB = new NwbcTextID(nameof(SH_KEY_TAB));
        public static readonly NwbcTextID SH_KEY_ENTER = new NwbcTextID(nameof(SH_KEY_ENTER));
        public static readonly NwbcTextID SH_KEY_PRINT = new NwbcTextID(nameof(SH_KEY_PRINT));
        public static readonly NwbcTextID SH_KEY_SCROLLLOCK = new NwbcTextID(nameof(SH_KEY_SCROLLLOCK));
        public static readonly NwbcTextID SH_KEY_PAUSE = new NwbcTextID(nameof(SH_KEY_PAUSE));
        public static readonly NwbcTextID SH_KEY_INSERT = new NwbcTextID(nameof(SH_KEY_INSERT));
        public static readonly NwbcTextID SH_KEY_HOME = new NwbcTextID(nameof(SH_KEY_HOME));
        public static readonly NwbcTextID SH_KEY_END = new NwbcTextID(nameof(SH_KEY_END));
        public static readonly NwbcTextID SH_KEY_PAGEUP = new NwbcTextID(nameof(SH_KEY_PAGEUP));
        public static readonly NwbcTextID SH_KEY_PAGEDOWN = new NwbcTextID(nameof(SH_KEY_PAGEDOWN));
        public static readonly NwbcTextID SH_KEY_NUMLOCK = new NwbcTextID(nameof(SH_KEY_NUMLOCK));
        public static readonly NwbcTextID SH_KEY_BACKSPACE = new NwbcTextID(nameof(SH_KEY_BACKSPACE));
        public static readonly NwbcTextID SH_KEY_DELETE = new NwbcTextID(nameof(SH_KEY_DELETE));
        public static readonly NwbcTextID SH_KEY_RIGHT = new NwbcTextID(nameof(SH_KEY_RIGHT));
        public static readonly NwbcTextID SH_KEY_LEFT = new NwbcTextID(nameof(SH_KEY_LEFT));
        public static readonly NwbcTextID SH_KEY_UP = new NwbcTextID(nameof(SH_KEY_UP));
        public static readonly NwbcTextID SH_KEY_DOWN = new NwbcTextID(nameof(SH_KEY_DOWN));

        /// <summary>
        /// Maps a name to its id. It is filled once by the static constructor and only read
        /// afterwards. Lookups are case-sensitive: Get("sh_ok_button") finds nothing, while
        /// Get("SH_OK_BUTTON") returns the field's object.
        /// </summary>
        private static readonly Dictionary<string, NwbcTextID> ByName;

        static NwbcTextID()
        {
            // Runs after the field initializers above, so every field is set here.
            ByName = new Dictionary<string, NwbcTextID>(StringComparer.Ordinal);
            // Only public static fields are reflected, so the private ByName field is not among
            // them.
            foreach (var field in typeof(NwbcTextID).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // The type check and the pattern match skip any public static field that is not a
                // non-null id.
                if (field.FieldType == typeof(NwbcTextID) && field.GetValue(null) is NwbcTextID id)
                {
                    // Field ids go in before the resource keys, so a name that is both a field and
                    // a key maps to the field's object. Get then returns the very instance that
                    // code compares against, which matters because the class overrides no Equals
                    // and compares by reference.
                    ByName[field.Name] = id;
                }
            }

            // And one for every other text of Texts.resx, such as the option labels looked up by name.
            foreach (DictionaryEntry entry in Translation.Resources.Value.GetResourceSet(CultureInfo.InvariantCulture, true, true))
            {
                // The invariant-culture set holds the neutral Texts entries, whose keys are the
                // resource names.
                var name = (string)entry.Key;
                // Names already taken by a field are skipped, so each name keeps exactly one id.
                if (!ByName.ContainsKey(name))
                {
                    // Keys without a field get an id created here, such as an option label key
                    // named only in Texts.resx. Get with that key returns this same object every
                    // time.
                    ByName[name] = new NwbcTextID(name);
                }
            }
        }

        /// <summary>
        /// Private, so ids come only from this class: one per field plus one per resource key that
        /// has no field.
        /// </summary>
        private NwbcTextID(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The id's name, which is also its resource key.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Returns the id with exactly this name, or null for an unknown name.
        /// </summary>
        public static NwbcTextID Get(string name)
        {
            // Checked first because Dictionary.TryGetValue throws ArgumentNullException for a null
            // key.
            if (name == null)
            {
                return null;
            }

            // A name found in neither the fields nor the resource keys gives null rather than a
            // new id.
            return ByName.TryGetValue(name, out var id) ? id : null;
        }

        /// <summary>
        /// Returns the name.
        /// </summary>
        public override string ToString()
        {
            // Returning Name makes an id appear as its resource key when it is concatenated or
            // passed to the log.
            return Name;
        }
    }
}
