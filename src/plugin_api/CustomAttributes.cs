using System;

namespace com.sap.nw.nwbc.plugin_api
{
    /// <summary>
    /// Base of the configuration attributes that carry a string.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public abstract class CustomAttribute : Attribute
    {
        protected CustomAttribute(string value)
        {
            Value = value;
        }

        /// <summary>The attribute value.</summary>
        public string Value { get; }
    }

    /// <summary>
    /// Base of the configuration flags.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public abstract class BooleanCustomAttribute : Attribute
    {
        protected BooleanCustomAttribute(bool value)
        {
            Value = value;
        }

        /// <summary>The flag value.</summary>
        public bool Value { get; }
    }

    /// <summary>
    /// Base of the configuration attributes that carry a number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public abstract class IntegerCustomAttribute : Attribute
    {
        protected IntegerCustomAttribute(int value)
        {
            Value = value;
        }

        /// <summary>The attribute value.</summary>
        public int Value { get; }
    }
}
