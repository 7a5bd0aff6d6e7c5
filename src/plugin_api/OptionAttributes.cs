using System;

namespace com.sap.nw.nwbc.plugin_api
{
    /// <summary>
    /// Text id (or plain text) of the option label.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DisplayName : CustomAttribute
    {
        public DisplayName(string value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// Text id (or plain text) of the option description.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DisplayDescription : CustomAttribute
    {
        public DisplayDescription(string value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// Registry folder below the current user's hive that stores the option.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class RegistryFolderName : CustomAttribute
    {
        public RegistryFolderName(string value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// Registry value name that stores the option.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class RegistryKeyName : CustomAttribute
    {
        public RegistryKeyName(string value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// Registry value kind by name, e.g. "String", "DWord", "ExpandString".
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class RegistryValueKind : CustomAttribute
    {
        public RegistryValueKind(string value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// The option cannot be changed in the user interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IsReadOnly : BooleanCustomAttribute
    {
        public IsReadOnly(bool value = true)
            : base(value)
        {
        }
    }

    /// <summary>
    /// The option is not shown in the user interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IsNonVisible : BooleanCustomAttribute
    {
        public IsNonVisible(bool value = true)
            : base(value)
        {
        }
    }

    /// <summary>
    /// The option is not written to the options file.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IsNonPersistent : BooleanCustomAttribute
    {
        public IsNonPersistent(bool value = true)
            : base(value)
        {
        }
    }

    /// <summary>
    /// The option must have a value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IsMandatory : BooleanCustomAttribute
    {
        public IsMandatory(bool value = true)
            : base(value)
        {
        }
    }

    /// <summary>
    /// The option may be synchronized between installations.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class CanBeSynchronized : BooleanCustomAttribute
    {
        public CanBeSynchronized(bool value = true)
            : base(value)
        {
        }
    }

    /// <summary>
    /// The user may change the option.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class CanBeChangedByUser : BooleanCustomAttribute
    {
        public CanBeChangedByUser(bool value = true)
            : base(value)
        {
        }
    }

    /// <summary>
    /// The option holds the name of a connection.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IsServiceName : BooleanCustomAttribute
    {
        public IsServiceName(bool value = true)
            : base(value)
        {
        }
    }

    /// <summary>
    /// The option is stored in the registry instead of the options file.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IsRegistryProperty : BooleanCustomAttribute
    {
        public IsRegistryProperty(bool value = true)
            : base(value)
        {
        }
    }

    /// <summary>
    /// The option belongs to the connection file.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class IsLandscapeProperty : BooleanCustomAttribute
    {
        public IsLandscapeProperty(bool value = true)
            : base(value)
        {
        }
    }

    /// <summary>
    /// Expected number of characters, used to size the input field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ExpectedCharacterCount : IntegerCustomAttribute
    {
        public ExpectedCharacterCount(int value)
            : base(value)
        {
        }
    }

    /// <summary>
    /// Maximum number of characters allowed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class MaxLength : IntegerCustomAttribute
    {
        public MaxLength(int value)
            : base(value)
        {
        }
    }
}
