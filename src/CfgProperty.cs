using System.Collections.Generic;
using System.Linq;
using System;
using System.ComponentModel;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.config
{
    /// <summary>
    /// This class represents a single configuration property.
    /// </summary>
    public class CfgProperty
    {
        /// <summary>
        /// Filled lazily from PredefinedValues; cleared by TranslateTexts so that new texts are
        /// picked up.
        /// </summary>
        private List<string> _selectableValues = new List<string>();
        private CfgEnums _propertyId = CfgEnums.UNKNOWN;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="memberName">name of the configuration member of the given configuration object that is represented by this class instance.</param>
        /// <param name="configurationObject">configuration object that this object corresponds to.</param>
        public CfgProperty(string memberName, ConfigurationObject configurationObject)
        {
            // Suppresses change events while the values below are read in; the Value setter resets
            // this flag after its first assignment.
            InitMode = true;
            MemberName = memberName;
            // New for every instance, so two properties for the same member still get different
            // view keys.
            Guid = System.Guid.NewGuid().ToString();

            // Must be set before any call below, because the Value setter and IsReadOnly use it.
            CorrespondingConfigurationObject = configurationObject;

            // init properties which value is gotten by an enum-based call.
            configurationObject.SetPropertyID(this);

            // get generic property values.
            Value = configurationObject.GetPropertyValue(PropertyId, false);

            // This runs after Value is assigned, so IsPropertyServiceName is still false during
            // that first assignment and no rename event fires.
            IsReadOnly = configurationObject.IsReadOnly(this);
            IsPersistent = configurationObject.IsPersistent(this);
            IsVisible = configurationObject.IsVisible(this);
            DisplayMode = configurationObject.GetDisplayMode(this);
            IsMandatory = configurationObject.IsMandatory(this);
            CanBeSynchronized = configurationObject.CanBeSynchronized(this);
            IsPropertyServiceName = configurationObject.IsServiceName(this);
            configurationObject.FillPredefinedValues(this);
            configurationObject.GetObjectValueByCustomAttribute(memberName, CfgUtil.CustomAttributeID.DefaultValue);

            // set common constraints
            configurationObject.SetNameAndDescription(this, memberName);
            configurationObject.SetExpectedCharacterCount(this);
            configurationObject.SetMaxLength(this);
            configurationObject.SetObjectBound(this);
            // Clears the flag again in case the Value setter did not.
            InitMode = false;
        }

        internal bool InitMode { get; set; }

        /// <summary>
        /// gets/sets the guid the is used to match the corresponding view with the model
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// indicates whether the value of the property is stored in the file system.
        /// </summary>
        public bool IsPersistent { get; set; }

        /// <summary>
        /// indicates whether the property has a lower bound.
        /// </summary>
        public bool HasLowerBound { get; set; }

        /// <summary>
        /// get/sets the lower bound of the value of the property.
        /// </summary>
        public int LowerBound { get; set; }

        /// <summary>
        /// indicates whether the property has an upper bound.
        /// </summary>
        public bool HasUpperBound { get; set; }

        /// <summary>
        /// get/sets the upper bound of the value of the property.
        /// </summary>
        public int UpperBound { get; set; }

        /// <summary>
        /// indicates whether the property has predefined values.
        /// </summary>
        public bool HasPredefinedValues { get; set; }

        /// <summary>
        /// gets/sets the predefined selectable values value of the property.
        /// </summary>
        public List<String> SelectableValues
        {
            get
            {
                // Null, not an empty list, when the property has no predefined choices.
                if (!HasPredefinedValues)
                {
                    return null;
                }
                // Rebuilt only when empty, so an empty PredefinedValues is re-read on every call.
                if (_selectableValues.Count == 0)
                {
                    _selectableValues = new List<string>();
                    if (HasPredefinedValues)
                    {
                        foreach (var predefinedValue in PredefinedValues)
                        {
                            _selectableValues.Add(predefinedValue.Value);
                        }
                    }
                }
                return _selectableValues;
            }
        }

        /// <summary>
        /// gets/sets the predefined selectable values value of the property.
        /// </summary>
        public Dictionary<Enum, String> PredefinedValues
        {
            get
            {
                return _predefinedValues;
            }
            set
            {
                _predefinedValues = value;
            }
        }

        Dictionary<Enum, String> _predefinedValues;

        /// <summary>
        /// gets the predefined selectable values value of the property.
        /// </summary>
        public Enum ValueId
        {
            get
            {
                try
                {
                    // Non-string values are matched through ToString against the predefined texts.
                    if (Value == null)
                    {
                        return null;
                    }
                    String value;

                    if (Value is string)
                    {
                        value = (string)Value;
                    }
                    else
                    {
                        value = Value.ToString();
                    }
                    return GetEnumIdByValue(value);
                }
                catch (InvalidCastException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// returns the Id of the selectable value
        /// </summary>
        /// <param name="value">the value that needs to be checked for the Enum</param>
        /// <returns>the id of the Value if exists or an empty string otherwise.</returns>
        public string GetSelectableValueId(string value)
        {
            if (HasPredefinedValues)
            {
                Enum valueId = GetEnumIdByValue(value);
                return valueId != null ? valueId.ToString() : String.Empty;
            }
            return String.Empty;
        }

        private Enum GetEnumIdByValue(String value)
        {
            // The lookup is by display text; if several keys share one text, the first key wins.
            if (HasPredefinedValues && _predefinedValues != null && _predefinedValues.ContainsValue(value))
            {
                return _predefinedValues.Where(predefinedValue => predefinedValue.Value.Equals(value)).Select(predefinedValue => predefinedValue.Key).FirstOrDefault();
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// gets/sets the maximum length of the value of the property.
        /// </summary>
        public int MaxLength { get; set; }

        /// <summary>
        /// gets/sets the displayed description of the property.
        /// </summary>
        public String DisplayDescription { get; set; }

        /// <summary>
        /// gets/sets the displayed name of the property.
        /// </summary>
        public String DisplayName { get; set; }

        /// <summary>
        /// gets/sets the value of the property.
        /// </summary>
        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Check for render a service name change event
                try
                {

                    // Fires on every assignment once the flag is set, even if the name is
                    // unchanged; the casts throw for non-string values and are caught below.
                    if (IsPropertyServiceName)
                    {
                        String oldServiceName = (String)_value;
                        String newServiceName = (String)value;

                        NwbcConfiguration.Instance.AddServiceRenamedEvent(CorrespondingConfigurationObject, oldServiceName, newServiceName);
                    }



                    //Info: The intitialisation must be done without rendering an executable propertychanged event.
                    //Otherwise during the NWBC start the program would stage up.
                    if (InitMode)
                    {
                        //Init
                        _value = value;
                        // Only the first assignment in init mode is silent; any later assignment
                        // raises events even while the constructor is still running.
                        InitMode = false;
                    }

                    else
                    {
                        _value = value;

                        //Property was change --> push event
                        if (value != null)
                        {
                            NwbcConfiguration.Instance.AddPropertyChangedEvent(this);
                        }
                    }

                    // Update the corresponding configuration object
                    // Exclusion: single options
                    if (!(_correspondingConfigurationObject is CfgSingleOptions))
                    {
                        // A display text is mapped back to its predefined key before it is stored,
                        // so the object holds the key and not the translated text.
                        var predifinedKeyByValue = value is string ? CfgUtil.GetPredifinedKeyByValue(PropertyId, value as string) : null;
                        object newValue = predifinedKeyByValue != null ? predifinedKeyByValue : value;

                        _correspondingConfigurationObject.SetPropertyValue(PropertyId, newValue);
                    }
                }
                catch (Exception exception)
                {
                    Log.LogException(exception, " Exception occured after firing of propertyName changed event");
                }
            }
        }

        object _value;

        /// <summary>
        /// indicates whether the property contains a service name.
        /// </summary>
        public bool IsPropertyServiceName { get; set; }

        /// <summary>
        /// gets/sets whether the property is visible or not.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// gets/sets whether the property is mandatory or not.
        /// </summary>
        public bool IsMandatory { get; set; }

        /// <summary>
        /// gets/sets whether the property can be made accessible or not.
        /// </summary>
        public bool CanBeSynchronized { get; set; }

        private bool _isReadOnly;
        /// <summary>
        /// gets/sets whether the property can be changed or not.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                //Special case: Final properties of nwbc.json cannot be changed regardless the predefined read only state
                //All subobjects are also final in this case
                //Special case: Cfg Mode single options
                if (_correspondingConfigurationObject.Final || NwbcConfiguration.IsSingleOptionsPageReadOnly) { return true; }

                return _isReadOnly;
            }
            set { _isReadOnly = value; }
        }

        /// <summary>
        /// gets/sets the ID of this configuration property.
        /// </summary>
        public CfgEnums PropertyId
        {
            get
            {
                return _propertyId;
            }
            set
            {
                _propertyId = value;
            }
        }

        /// <summary>
        /// gets/sets the expected character count.
        /// </summary>
        public int ExpectedCharacterCount { get; set; }

        /// <summary>
        /// gets/sets in which mode this property should be visible.
        /// </summary>
        public DisplayMode DisplayMode { get; set; }

        /// <summary>
        /// gets/sets the name of the member of the corresponding configuration object to which the property corresponds.
        /// </summary>
        public String MemberName { get; set; }

        /// <summary>
        /// gets/sets the configuration object to which this property corresponds.
        /// </summary>
        public ConfigurationObject CorrespondingConfigurationObject
        {
            get
            {
                return _correspondingConfigurationObject;
            }
            set
            {
                _correspondingConfigurationObject = value;
            }
        }

        ConfigurationObject _correspondingConfigurationObject;

        /// <summary>
        /// indicates that the UI labels need to be re-translated, mainly on Logon Language change
        /// after the initialization of the NWBC settings UI
        /// </summary>
        public void TranslateTexts()
        {
            // Keeps the re-translated value from being reported as a user change.
            InitMode = true;
            // re-translate the UI labels
            CorrespondingConfigurationObject.SetNameAndDescription(this, MemberName);

            // re-translate the predefined values
            var currentEnumValue = ValueId;
            CorrespondingConfigurationObject.FillPredefinedValues(this);
            if (currentEnumValue != null)
            {
                // Assigns the same choice in the new language. In init mode this only resets
                // InitMode.
                var newValue = CfgUtil.GetPredifinedValueByEnum(PropertyId, currentEnumValue);
                Value = newValue;
            }

            // Forces SelectableValues to rebuild from the new texts.
            _selectableValues.Clear();

            // Also needed when no value was reassigned above.
            InitMode = false;
        }

        /// <summary>
        /// returns the string representation (name and value) of the property.
        /// </summary>
        /// <returns>name + value</returns>
        public override string ToString()
        {
            return "Name: " + DisplayName + " Value: " + Value;
        }
    }
}
