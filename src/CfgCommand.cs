using System.Windows.Input;
using com.sap.nw.nwbc.plugin_api;

namespace com.sap.nw.nwbc.config
{
	/// <summary>
	/// The parent for a configurable command 
	/// </summary>
	public class CfgCommand : ConfigurationObject
	{
		/// <summary>
		///  Construct a Configurable Command object using a GUID 
		///  which guarantees a unique ID for each instance
		/// </summary>
		/// <param name="createGuid">use a GUID</param>
		public CfgCommand(bool createGuid) : base(createGuid)
		{
		}

		/// <summary>
		/// Construct a Configurable Command object 
		/// </summary>
		/// <param name="createGuid">use a GUID</param>
		/// <param name="toBeSaved">true in a flavor or profile definition, false in a keyboard mapping</param>
		public CfgCommand(bool createGuid, bool toBeSaved) : base(createGuid, toBeSaved)
		{}

		/// <summary>
		/// Construct a command object with that contains all the information 
		/// About a command including its Key Binding
		/// </summary>
		/// <param name="id"></param>
		/// <param name="key"></param>
		/// <param name="modifierKeys"></param>
		public CfgCommand(string id, Key key, ModifierKeys modifierKeys)
		{
			ID = id;
			Key = key;
			ModifierKeys = modifierKeys;
			// The gesture is built from the same Key and ModifierKeys stored above, so
			// DefaultKeyGesture starts out equal to KeyGesture until a new gesture is assigned.
			DefaultKeyGesture = new KeyGesture(Key, ModifierKeys, 
				KeyboardMapping.GetTranslatedKeyGesture(Key, ModifierKeys));
			KeyGestureDisplayString = KeyboardMapping.GetTranslatedKeyGesture(Key, ModifierKeys);
		}

		/// <summary>
		/// The Command ID 
		/// </summary>
		public string ID { get; set; }

		private ModifierKeys _modifierKeys;
		private Key _key;

		/// <summary>
		/// The ModifierKeys for the command; a new value drops the cached display string
		/// </summary>
		public ModifierKeys ModifierKeys { get => _modifierKeys; set { _modifierKeys = value; KeyGestureDisplayString = null; } }

		/// <summary>
		/// The Key for the command; a new value drops the cached display string
		/// </summary>
		public Key Key { get => _key; set { _key = value; KeyGestureDisplayString = null; } }

		/// <summary>
		/// The default key gesture for the command.  This is used when 
		/// the configuration is read on NWBC to set the DefaultKeyGesture of a Command
		/// </summary>
		[IsNonPersistent]
		internal KeyGesture DefaultKeyGesture { get; set; }

		/// <summary>
		/// The KeyGesture for the command
		/// </summary>
		[IsNonPersistent]
		public KeyGesture KeyGesture 
		{
			get
			{
				// The display string is built lazily when the object was made by a constructor
				// that does not set it, or after Key or ModifierKeys changed; it is then cached
				// for later reads.
				if (KeyGestureDisplayString == null)
				{
					KeyGestureDisplayString = KeyboardMapping.GetTranslatedKeyGesture(Key, ModifierKeys);
				}
				// Each read returns a new KeyGesture, so changing the returned object never
				// changes this command.
				return new KeyGesture(Key, ModifierKeys, KeyGestureDisplayString);
			}
			set 
			{
				// Assigning a gesture with the same key and modifiers keeps the cached display
				// string instead of translating it again.
				if (value.Key != Key || value.Modifiers != ModifierKeys)
				{
					Key = value.Key;
					ModifierKeys = value.Modifiers;
					KeyGestureDisplayString = KeyboardMapping.GetTranslatedKeyGesture(Key, ModifierKeys);
				}
			}
		}

		/// <summary>
		/// A proper display string to add to the menu in the right wing style
		/// </summary>
		private string KeyGestureDisplayString { get; set; }

		/// <summary>
		/// Does the command have enough information? 
		/// </summary>
		/// <returns>true or false</returns>
		public virtual bool IsValid() 
		{
			// The base class never counts as valid; derived commands have to override this to be
			// accepted.
			return false;
		}
	}
}
