using System;

namespace com.sap.nw.nwbc.plugin_api
{
    /// <summary>
    /// Configuration id of an option (usually a CfgEnums value).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class PropertyID : Attribute
    {
        public PropertyID(object value)
        {
            Value = value;
        }

        /// <summary>The id.</summary>
        public object Value { get; }
    }

    /// <summary>
    /// Value an option has when nobody set it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class DefaultValue : Attribute
    {
        public DefaultValue(object value)
        {
            Value = value;
        }

        /// <summary>The default value (may be null).</summary>
        public object Value { get; }
    }

    /// <summary>
    /// Fixed value of an option that no file can change.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ConstantValue : Attribute
    {
        public ConstantValue(object value)
        {
            Value = value;
        }

        /// <summary>The constant value.</summary>
        public object Value { get; }
    }
}
