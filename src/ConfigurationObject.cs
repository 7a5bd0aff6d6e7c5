/*
 * Reflection-driven base for configuration objects whose public properties are described by
 * attributes and looked up by property ID. CfgUtil maps each ID to a member name. GetPropertyValue
 * then resolves the value in a fixed order: a constant attribute, temporary overrides, admin
 * options, the property itself, and a default attribute. GetPropertyValues builds one CfgProperty
 * per property that carries a PropertyID attribute, and the internal helpers fill in that
 * property's metadata from the same attribute, override and admin sources. Overrides and admin
 * options live in shared dictionaries on NwbcConfiguration.Instance, keyed by property ID and
 * attribute ID. Equality and hashing go by GUID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using com.sap.nw.nwbc.config.ServiceLandscape;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.translation.api;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.config;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util.trace.ambit;

namespace com.sap.nw.nwbc.config
{
    /// <summary>
    /// Derives from MarshalByRefObject, so code in another application domain reaches an instance
    /// through a proxy rather than a serialized copy.
    /// </summary>
    public abstract class ConfigurationObject : MarshalByRefObject
    {
        /// <summary>
        /// Identity used by Equals and GetHashCode; it stays null unless it is assigned or created
        /// by a constructor called with createGuid set.
        /// </summary>
        [IsReadOnly]
        [IsNonPersistent]
        [IsNonVisible]
        [PropertyID(BasePropertyID.NWBC_PROPERTY_GUID)]
        public string GUID { get; set; }

        /// <summary>
        /// When true, IsReadOnly reports every property of this object as read-only, ahead of any
        /// override, admin option or attribute.
        /// </summary>
        [IsReadOnly]
        [IsNonPersistent]
        [IsNonVisible]
        [PropertyID(BasePropertyID.NWBC_PROPERTY_FINAL)]
        public bool Final { get; set; }

        private bool _toBeSaved;
        [IsReadOnly]
        [IsNonPersistent]
        [IsNonVisible]
        [PropertyID(BasePropertyID.NWBC_PROPERTY_TOBESAVED)]
        public bool ToBeSaved
        {
            get { return _toBeSaved; }
            set { _toBeSaved = value; }
        }


        [IsReadOnly]
        [IsNonPersistent]
        [IsNonVisible]
        [PropertyID(BasePropertyID.NWBC_PROPERTY_INVISIBLE)]
        public bool IsInvisible { get; set; }

        /// <summary>
        /// CreateLandscapeService hands this back only when it holds a LandscapeService instance.
        /// </summary>
        [IsReadOnly]
        [IsNonPersistent]
        [IsNonVisible]
        [PropertyID(BasePropertyID.NWBC_PROPERTY_LANDSCAPE_SERVICE)]
        public ILandscapeItem LandscapeService { get; set; }

        /// <summary>
        /// Read once per instance when it is constructed. When true, IsVisible shows properties
        /// whose attributes mark them non-visible, unless a temporary override or admin option
        /// decides first.
        /// </summary>
        private bool _showInvisibleProperties = ConfigManager.Instance.ReadValue<bool>(ConfigEntry.NWBC_CFG_SHOW_INVISIBLE_PROPERTIES);

        /// <summary>
        /// Leaves GUID null and ToBeSaved false.
        /// </summary>
        public ConfigurationObject()
        {

        }

        /// <summary>
        /// Creates an object that is not marked for saving.
        /// </summary>
        public ConfigurationObject(bool createGuid) : this(createGuid, false)
        {

        }

        /// <summary>
        /// ToBeSaved is set whether or not a GUID is created.
        /// </summary>
        public ConfigurationObject(bool createGuid, bool toBeSaved)
        {
            if (createGuid)
            {
                GUID = System.Guid.NewGuid().ToString();
            }

            ToBeSaved = toBeSaved;
        }

        /// <summary>
        /// Typed equality used by Equals(object) and both operators; it matches on GUID, so two
        /// separate instances with the same GUID are equal.
        /// </summary>
        public bool Equals(ConfigurationObject other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Static object.Equals counts two null GUIDs as equal, so two objects that never
            // received a GUID compare equal.
            return Equals(other.GUID, GUID);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires the exact same runtime type, so a subclass instance never equals a
            // base-type instance, even with the same GUID.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ConfigurationObject)obj);
        }

        /// <summary>
        /// Hashes only the GUID, consistent with Equals; a null GUID hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (GUID == null)
            {
                return 0;
            }

            return GUID.GetHashCode();
        }

        /// <summary>
        /// Static object.Equals gives true when both sides are null and false when only one is, and
        /// otherwise calls the virtual Equals(object).
        /// </summary>
        public static bool operator ==(ConfigurationObject left, ConfigurationObject right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ConfigurationObject left, ConfigurationObject right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Returns null rather than an empty dictionary when the property has no predefined values.
        /// </summary>
        public Dictionary<Enum, string> GetPredefinedValuesAsDictionary(CfgEnums propertyId)
        {
            var predefinedValues = CfgUtil.GetPredefinedValues(propertyId);
            if (predefinedValues != null && predefinedValues.Count > 0)
            {
                return predefinedValues;
            }

            return null;
        }

        /// <summary>
        /// Returns the held item only when it is a LandscapeService; any other ILandscapeItem, or
        /// none, gives null.
        /// </summary>
        public virtual LandscapeService CreateLandscapeService()
        {
            if (LandscapeService != null)
            {
                return LandscapeService as LandscapeService;
            }

            return null;
        }

        /// <summary>
        /// Resolves the effective value in this order: a ConstantValue attribute; a temporary Value
        /// override (per-configuration first, then global); an admin Value whose admin IsFinal
        /// entry is true; the property's own non-null value; a non-final admin Value; and last the
        /// DefaultValue attribute, unless ignoreDefaultValues is set. For example, a property
        /// holding 120 with an admin Value of 100 marked final gives 100, and the same admin value
        /// not marked final gives 120. Any exception is logged and gives null.
        /// </summary>
        public object GetPropertyValue(CfgEnums propertyID, bool ignoreDefaultValues = false)
        {
            try
            {
                // Check hard coded value
                var constValue = TryToGetConstantValue(CfgUtil.GetMemberNameByPropertyID(propertyID));
                // A ConstantValue attribute fixes the value outright, ahead of every override and
                // admin option.
                if (constValue != null)
                {
                    return constValue;
                }

                // Check temporarly a toplevel attribute value
                var temporarelyAttributeValue = GetTemporarelyAttributeValue(propertyID, CfgUtil.CustomAttributeID.Value);
                if (temporarelyAttributeValue != null)
                {
                    return temporarelyAttributeValue;
                }

                // Check admin toplevel attribute
                var singleOptionByAdmin = GetSingleOptionByAdmin(propertyID, CfgUtil.CustomAttributeID.Value);
                // The admin IsFinal entry is unboxed to bool?, so it must be absent or stored as a
                // bool. A value of any other type throws, and the catch below turns the whole
                // lookup into null.
                var readOnlyByAdmin = (bool?)GetSingleOptionByAdmin(propertyID, CfgUtil.CustomAttributeID.IsFinal);
                if (singleOptionByAdmin != null && readOnlyByAdmin != null && readOnlyByAdmin.Value)
                {
                    // A final admin value wins over the property's own value.
                    return CfgUtil.GetPredifinedValueByEnum(propertyID, singleOptionByAdmin);
                }

                // Check property value
                var objectType = this.GetType();
                var property = objectType.GetProperty(CfgUtil.GetMemberNameByPropertyID(propertyID));
                // When the member name has no matching public property, the value reads as null
                // and the lookup falls through to the admin and default steps.
                var propertyValue = property != null ? property.GetValue(this, null) : null;

                if (propertyValue != null)
                {
                    return CfgUtil.GetPredifinedValueByEnum(propertyID, propertyValue);
                }

                // A non-final admin value applies only when the property itself holds null.
                if (singleOptionByAdmin != null)
                {
                    return CfgUtil.GetPredifinedValueByEnum(propertyID, singleOptionByAdmin);
                }

                // Check if default value is allowed and last try to get a value
                object defaultValue = null;
                // With ignoreDefaultValues set, a property holding null yields null instead of its
                // declared default.
                if (!ignoreDefaultValues)
                {
                    defaultValue = GetObjectValueByCustomAttribute(CfgUtil.GetMemberNameByPropertyID(propertyID), CfgUtil.CustomAttributeID.DefaultValue);
                }

                if (defaultValue != null)
                {
                    return CfgUtil.GetPredifinedValueByEnum(propertyID, defaultValue);
                }

                // Reached only when every source came up empty. A Nullable<T> property without a
                // DefaultValue attribute is logged as an error, but null is returned either way.
                bool hasDefaultValue = HasDefaultValueDefined(CfgUtil.GetMemberNameByPropertyID(propertyID), CfgUtil.CustomAttributeID.DefaultValue);
                bool isNullableType = IsNullableType(CfgUtil.GetMemberNameByPropertyID(propertyID));
                if (isNullableType && !hasDefaultValue)
                {
                    Log.Error("NwbcProperty must have a default value: " + propertyID);
                }
                return null;
            }
            catch (Exception e)
            {
                Log.LogException(e, "Getting of value for property: " + propertyID + " failed");
            }

            return null;
        }

        /// <summary>
        /// Normalizes raw override or admin values to the target property type. Only bool and
        /// double? are converted; every other type, and null, passes through unchanged.
        /// </summary>
        private object Convert(object value, CfgEnums propertyID)
        {
            var objectType = this.GetType();
            var property = objectType.GetProperty(CfgUtil.GetMemberNameByPropertyID(propertyID));

            if (property == null || value == null)
            {
                return value;
            }

            if (property.PropertyType.Equals(typeof(bool?)) || property.PropertyType.Equals(typeof(bool)))
            {
                if (value is bool)
                {
                    return value;
                }

                // A value that isn't a bool is compared by its text, ignoring case: "True" gives
                // true, while "1" or "yes" gives false.
                return value.ToString().ToLowerInvariant().Equals("true");
            }
            else if (property.PropertyType.Equals(typeof(double?)))
            {
                // System is spelled out because this method's own name hides System.Convert. Text
                // that isn't a number throws here, and the exception ends in GetPropertyValue's
                // catch, which returns null.
                return System.Convert.ToDouble(value);
            }

            return value;
        }


        /// <summary>
        /// Does nothing for a null value or for a missing or read-only property.
        /// CfgUtil.ConvertValue shapes the value before the reflective set, and failures are logged
        /// rather than thrown.
        /// </summary>
        internal void SetPropertyValue(CfgEnums propertyID, object value)
        {
            try
            {
                var objectType = this.GetType();
                var property = objectType.GetProperty(CfgUtil.GetMemberNameByPropertyID(propertyID));
                if (property != null && property.CanWrite && value != null)
                {
                    var val = CfgUtil.ConvertValue(propertyID, value);
                    property.SetValue(this, val, null);
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Value :" + value + " couldn't be set for property : " + propertyID);
            }
        }

        /// <summary>
        /// Collects the names of the runtime type's public properties, including those inherited
        /// from this base class.
        /// </summary>
        private IEnumerable<String> GetPropertyNames()
        {
            var objectType = this.GetType();
            var properties = objectType.GetProperties();
            return properties.Select(property => property.Name).ToList();
        }

        /// <summary>
        /// Only properties carrying a PropertyID attribute become CfgProperty entries, so the base
        /// properties declared above, which carry one, are included too.
        /// </summary>
        internal List<CfgProperty> GetPropertyValues()
        {
            var propertyNames = GetPropertyNames();
            var cfgpropertys = new List<CfgProperty>();
            foreach (var propertyname in propertyNames)
            {
                if (ExistPropertyIdForProperty(propertyname))
                {
                    var cfgProperty = new CfgProperty(propertyname, this);
                    cfgpropertys.Add(cfgProperty);
                }
            }
            return cfgpropertys;
        }

        /// <summary>
        /// Searches linearly for the member name the ID maps to; gives null when the runtime type
        /// has no such public property.
        /// </summary>
        internal CfgProperty GetObjectMemberValueAsProperty(CfgEnums propertyId)
        {
            var propertyNames = GetPropertyNames();
            foreach (var propertyName in propertyNames)
            {
                if (propertyName.Equals(CfgUtil.GetMemberNameByPropertyID(propertyId)))
                {
                    var cfgProperty = new CfgProperty(propertyName, this);
                    return cfgProperty;
                }
            }
            return null;
        }

        internal void SetExpectedCharacterCount(CfgProperty cfgProperty)
        {
            int? expectedCharacterCount = GetIntegerValueByCustomAttribute(cfgProperty.MemberName, CfgUtil.CustomAttributeID.ExpectedCharacterCount);
            if (expectedCharacterCount != null)
            {
                cfgProperty.ExpectedCharacterCount = (int)expectedCharacterCount;
            }
        }

        /// <summary>
        /// Properties without a MaxLength attribute get a limit of 1024.
        /// </summary>
        internal void SetMaxLength(CfgProperty cfgProperty)
        {
            int? maxLength = GetIntegerValueByCustomAttribute(cfgProperty.MemberName, CfgUtil.CustomAttributeID.MaxLength);
            if (maxLength != null)
            {
                cfgProperty.MaxLength = (int)maxLength;
            }
            else
            {
                cfgProperty.MaxLength = 1024;
            }
        }

        /// <summary>
        /// Only the global font size gets bounds, 50 to 400; every other property keeps the bounds
        /// it already has.
        /// </summary>
        internal void SetObjectBound(CfgProperty cfgProperty)
        {
            if (cfgProperty.PropertyId.Equals(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE))
            {
                cfgProperty.HasLowerBound = true;
                cfgProperty.HasUpperBound = true;
                cfgProperty.LowerBound = 50;
                cfgProperty.UpperBound = 400;
            }
        }

        /// <summary>
        /// Each text comes from a DisplayName or DisplayDescription attribute, or from a matching
        /// temporary value. A value that is a known text ID is translated; any other value is used
        /// as literal text. Without such a value, a text ID is derived from the property ID. For
        /// example, NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE gives
        /// TXT_NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE for the name and
        /// TXT_NWBC_PD_SHELL_GLOBAL_FONT_SIZE for the description.
        /// </summary>
        internal void SetNameAndDescription(CfgProperty property, string memberName)
        {
            var displayNameId = GetStringValueByCustomAttribute(property, memberName, CfgUtil.CustomAttributeID.DisplayName);
            var displayDescriptionId = GetStringValueByCustomAttribute(property, memberName, CfgUtil.CustomAttributeID.DisplayDescription);

            if (displayNameId != null)
            {
                var displayNameTextId = NwbcTextID.Get(displayNameId);
                property.DisplayName = displayNameTextId != null ? Translation.Get(displayNameTextId) : displayNameId;
            }
            else
            {
                var textId = NwbcTextID.Get("TXT_" + property.PropertyId);
                if (textId != null)
                {
                    property.DisplayName = Translation.Get(textId);
                }
                else
                {
                    // Reads the visibility already stored on the property, so visibility should be
                    // set before this runs; a hidden property without a text ID keeps no display
                    // name.
                    if (property.IsVisible)
                    {
                        property.DisplayName = "No Text ID for: " + property.PropertyId;
                    }

                }
            }

            if (displayDescriptionId != null)
            {
                var textId = NwbcTextID.Get(displayDescriptionId);
                property.DisplayDescription = textId != null ? Translation.Get(textId) : displayDescriptionId;
            }
            else
            {
                var textId = NwbcTextID.Get(("TXT_" + property.PropertyId).Replace("PROPERTY", "PD"));
                if (textId != null)
                {
                    property.DisplayDescription = Translation.Get(textId);
                }
                else
                {
                    if (property.IsVisible)
                    {
                        property.DisplayDescription = "No Text ID for: " + property.PropertyId;
                    }
                }
            }
        }

        /// <summary>
        /// A temporary IsNonPersistent value of true makes the property non-persistent. A temporary
        /// false is not used, and the IsNonPersistent attribute decides instead.
        /// </summary>
        internal bool IsPersistent(CfgProperty property)
        {
            var temporarelyAttributeValue = (bool?)GetTemporarelyAttributeValue(property.PropertyId, CfgUtil.CustomAttributeID.IsNonPersistent);
            if (temporarelyAttributeValue != null && (bool)temporarelyAttributeValue)
            {
                return !(bool)temporarelyAttributeValue;
            }
            return !GetBooleanValueByCustomAttribute(property.MemberName, CfgUtil.CustomAttributeID.IsNonPersistent);
        }

        internal bool IsRegistryProperty(CfgProperty property)
        {
            return GetBooleanValueByCustomAttribute(property.MemberName, CfgUtil.CustomAttributeID.IsRegistryPropperty);
        }

        /// <summary>
        /// Checked in this order: temporary override, then admin option, then the show-invisible
        /// setting, then the IsNonVisible attribute. The first two can still hide a property when
        /// the setting asks to show invisible ones.
        /// </summary>
        internal bool IsVisible(CfgProperty property)
        {
            var temporarelyAttributeValue = (bool?)GetTemporarelyAttributeValue(property.PropertyId, CfgUtil.CustomAttributeID.IsNonVisible);
            if (temporarelyAttributeValue != null)
            {
                return !(bool)temporarelyAttributeValue;
            }

            var optionByAdmin = (bool?)GetSingleOptionByAdmin(property.PropertyId, CfgUtil.CustomAttributeID.IsNonVisible);
            if (optionByAdmin != null)
            {
                return !(bool)optionByAdmin;
            }

            if (_showInvisibleProperties)
            {
                return true;
            }

            return !GetBooleanValueByCustomAttribute(property.MemberName, CfgUtil.CustomAttributeID.IsNonVisible);
        }

        /// <summary>
        /// The three lists are checked in order, so a property in the hide list is hidden whatever
        /// follows; any property not listed falls back to VIS.
        /// </summary>
        internal DisplayMode GetDisplayMode(CfgProperty property)
        {
            // ALWAYS HIDE THESE PROPERTIES
            switch (property.PropertyId)
            {
                case CfgEnums.NWBC_PROPERTY_FINAL:
                case CfgEnums.NWBC_PROPERTY_RT_GLOBAL_LSHAPE_RTL:
                case CfgEnums.NWBC_PROPERTY_RT_CONN_USER:
                case CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT:
                case CfgEnums.NWBC_PROPERTY_RT_CONN_PROXY_USER:
                case CfgEnums.NWBC_PROPERTY_RT_CONN_PROXY_PASSWORD:
                    return DisplayMode.HID;
            }

            // ALWAYS SHOW THESE PROPERTIES
            switch (property.PropertyId)
            {
                case CfgEnums.NWBC_PROPERTY_RT_GLOBAL_TRACE_LEVEL:
                case CfgEnums.NWBC_PROPERTY_RT_CONN_NAME:
                case CfgEnums.NWBC_PROPERTY_RT_CONN_URL:
                case CfgEnums.NWBC_PROPERTY_RT_CONN_TYPE:
                case CfgEnums.NWBC_PROPERTY_SHELL_SP_URL:
                case CfgEnums.NWBC_PROPERTY_SHELL_SP_NAME:
                case CfgEnums.NWBC_PROPERTY_SHELL_SP_MNEMONIC:
                case CfgEnums.NWBC_PROPERTY_SC_GLOBAL_ANIM_FOCUS:
                case CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME:
                case CfgEnums.NWBC_PROPERTY_SC_GLOBAL_ACCESSIBILITY_MODE:
                case CfgEnums.NWBC_PROPERTY_SHELL_WINDOWMANAGER:
                case CfgEnums.NWBC_PROPERTY_RT_CONN_COMMENT:
                case CfgEnums.NWBC_PROPERTY_WARN_BEFORE_SCRIPT_RUN:
                case CfgEnums.NWBC_PROPERTY_SHELL_AUTOLOGON_MODE:
                case CfgEnums.NWBC_PROPERTY_SIDEPANEL_NAME:
                case CfgEnums.NWBC_PROPERTY_SIDEPANEL_URL :
                case CfgEnums.NWBC_PROPERTY_PLUGIN:
                case CfgEnums.NWBC_PROPERTY_PLUGIN_NAME:
                case CfgEnums.NWBC_PROPERTY_WINGUI_CHECK:
                case CfgEnums.NWBC_PROPERTY_START_TR_WITHOUT_CHECK:
                case CfgEnums.NWBC_PROPERTY_ANNOUNCE_DYNAMIC_SEARCHPROVIDERS_VIA_TRAYBALLOONS:
                case CfgEnums.NWBC_PROPERTY_SG_CONN_TYPE:
                    return DisplayMode.VIS;
            }

            // ALWAYS SHOW ABAP GLOBAL PROPERTIES
            switch (property.PropertyId)
            {
                case CfgEnums.NWBC_PROPERTY_RT_CONN_CLIENT:
                case CfgEnums.NWBC_PROPERTY_RT_CONN_LANGUAGE:
                case CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE:
                case CfgEnums.NWBC_PROPERTY_RT_CONN_SAPLOGON_DESCR:
                case CfgEnums.NWBC_PROPERTY_USE_SAP_MENU_INSTEAD_USER_MENU:
                case CfgEnums.NWBC_PROPERTY_SHOW_TECHNICAL_NAMES:
                case CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_MENUTREE:
                case CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_NAVTREE:
                    return DisplayMode.VIS_ABAP;
            }

            return DisplayMode.VIS;
        }

        internal bool IsMandatory(CfgProperty property)
        {
            return GetBooleanValueByCustomAttribute(property.MemberName, CfgUtil.CustomAttributeID.IsMandatory);
        }

        internal bool CanBeSynchronized(CfgProperty property)
        {
            return GetBooleanValueByCustomAttribute(property.MemberName, CfgUtil.CustomAttributeID.CanBeSynchronized);
        }

        /// <summary>
        /// Uses the first member with that name and its first PropertyID attribute; a member
        /// without one leaves PropertyId unchanged.
        /// </summary>
        internal void SetPropertyID(CfgProperty property)
        {
            var objectType = this.GetType();
            var members = objectType.GetMember(property.MemberName);
            var customAttributeType = CfgUtil.GetCustomAttributeTypeByName(CfgUtil.CustomAttributeID.PropertyID);
            // GetMember can return several members with the same name; only the first one is
            // consulted.
            var attributes = members[0].GetCustomAttributes(customAttributeType, true) as Attribute[];

            if (attributes != null && attributes.Length > 0)
            {
                var attribute = (PropertyID)attributes[0];
                property.PropertyId = (CfgEnums)attribute.Value;
            }
        }

        /// <summary>
        /// members[0] throws when the runtime type has no member of that name; GetPropertyValues
        /// passes names from GetPropertyNames, so those members exist.
        /// </summary>
        internal bool ExistPropertyIdForProperty(string propertyName)
        {
            var objectType = this.GetType();
            var members = objectType.GetMember(propertyName);
            var customAttributeType = CfgUtil.GetCustomAttributeTypeByName(CfgUtil.CustomAttributeID.PropertyID);
            var attributes = members[0].GetCustomAttributes(customAttributeType, true) as Attribute[];

            if (attributes != null && attributes.Length > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of one of the three service types, or any
        /// other type, reports false.
        /// </summary>
        internal bool AreMandatoryMembersFilled()
        {
            var objectType = this.GetType();

            // LandscapeServiceNWBC
            if (objectType == typeof(LandscapeServiceNwbc))
            {
                var nwbcService = this as LandscapeServiceNwbc;
                if (nwbcService != null)
                {
                    // LandscapeServiceNwbc needs both Name and Url; the search provider below
                    // needs Name and Mnemonic instead.
                    return !string.IsNullOrEmpty(nwbcService.Name) &&
                        !string.IsNullOrEmpty(nwbcService.Url);
                }
            }

            // LandscapeServiceSearchProvider
            if (objectType == typeof(LandscapeServiceSearchProvider))
            {
                var serviceSearchProvider = this as LandscapeServiceSearchProvider;
                if (serviceSearchProvider != null)
                {
                    return !string.IsNullOrEmpty(serviceSearchProvider.Name) &&
                        !string.IsNullOrEmpty(serviceSearchProvider.Mnemonic);
                }
            }

            // LandscapeServiceSidePanel
            if (objectType == typeof(LandscapeServiceSidePanel))
            {
                var serviceSidePanel = this as LandscapeServiceSidePanel;
                if (serviceSidePanel != null)
                {
                    return serviceSidePanel.Name.IsSet() &&
                        serviceSidePanel.Url.IsSet();
                }
            }

            return false;
        }

        internal bool IsServiceName(CfgProperty property)
        {
            return GetBooleanValueByCustomAttribute(property.MemberName, CfgUtil.CustomAttributeID.IsServiceName);
        }

        /// <summary>
        /// Object-wide locks come first: a Final object or a read-only LandscapeService makes every
        /// property read-only. Otherwise a temporary override decides, then an admin option, then
        /// the IsReadOnly attribute.
        /// </summary>
        internal bool IsReadOnly(CfgProperty property)
        {
            if(Final || ( (this is LandscapeService) && ((LandscapeService)this).IsReadOnly))
            {
                return true;
            }

            var temporarelyAttributeValue = (bool?)GetTemporarelyAttributeValue(property.PropertyId, CfgUtil.CustomAttributeID.IsReadOnly);
            if (temporarelyAttributeValue != null)
            {
                return (bool)temporarelyAttributeValue;
            }

            var singleOptionByAdmin = (bool?)GetSingleOptionByAdmin(property.PropertyId, CfgUtil.CustomAttributeID.IsReadOnly);
            if (singleOptionByAdmin != null)
            {
                return (bool)singleOptionByAdmin;
            }

            return GetBooleanValueByCustomAttribute(property.MemberName, CfgUtil.CustomAttributeID.IsReadOnly);
        }

        /// <summary>
        /// Leaves HasPredefinedValues and PredefinedValues untouched when there are no predefined
        /// values.
        /// </summary>
        internal void FillPredefinedValues(CfgProperty cfgProperty)
        {
            var predefinedValues = CfgUtil.GetPredefinedValues(cfgProperty.PropertyId);
            if (predefinedValues != null && predefinedValues.Count > 0)
            {
                cfgProperty.HasPredefinedValues = true;
                cfgProperty.PredefinedValues = predefinedValues;
            }
        }

        /// <summary>
        /// Unlike the other lookups, the attribute on the member wins here, and a temporary value
        /// keyed by the property ID is only the fallback; errors are logged and give null.
        /// </summary>
        private string GetStringValueByCustomAttribute(CfgProperty property, string memberName, CfgUtil.CustomAttributeID customAttribute)
        {
            try
            {
                string stringValue = null;
                var objectType = this.GetType();
                var members = objectType.GetMember(memberName);
                var attributes = members[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(customAttribute), true) as Attribute[];
                if (attributes != null && attributes.Length > 0)
                {
                    stringValue = ((CustomAttribute)attributes[0]).Value;
                }

                // Try to read from temporary attribute values
                if (stringValue == null)
                {
                    stringValue = GetTemporarelyAttributeValue(property.PropertyId, customAttribute) as string;
                }

                return stringValue;
            }
            catch (Exception e)
            {
                Log.LogException(e, "Not possible to get string for custom attribute : " + customAttribute + " for " + memberName);
                return null;
            }
        }

        /// <summary>
        /// A missing attribute gives false. For a missing member, indexing the empty result fails
        /// inside the try, which logs a warning and also gives false.
        /// </summary>
        private bool GetBooleanValueByCustomAttribute(string memberName, CfgUtil.CustomAttributeID customAttribute)
        {
            var boolValue = false;
            var objectType = this.GetType();
            var members = objectType.GetMember(memberName);

            try
            {
                var attributes = members[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(customAttribute), true) as Attribute[];
                if (attributes != null && attributes.Length > 0)
                {
                    boolValue = ((BooleanCustomAttribute)attributes[0]).Value;
                }
            }
            catch (Exception e)
            {
                Log.Warn(e, "Failed to get bool value for member name: " + memberName + " and custom attribute: " + customAttribute);
            }

            return boolValue;
        }

        /// <summary>
        /// Has no error handling, so a member name missing from the runtime type throws to the
        /// caller.
        /// </summary>
        private int? GetIntegerValueByCustomAttribute(string memberName, CfgUtil.CustomAttributeID customAttribute)
        {
            int? value = null;
            var objectType = this.GetType();
            var members = objectType.GetMember(memberName);
            var attributes = members[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(customAttribute), true) as Attribute[];
            if (attributes != null && attributes.Length > 0)
            {
                value = ((IntegerCustomAttribute)attributes[0]).Value;
            }

            return value;
        }

        /// <summary>
        /// Checks only whether the member carries the given attribute, not what value it holds.
        /// </summary>
        internal bool HasDefaultValueDefined(string memberName, CfgUtil.CustomAttributeID customAttribute)
        {
            var objectType = this.GetType();
            var members = objectType.GetMember(memberName);
            var attributes = members[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(customAttribute), true) as Attribute[];
            if (attributes != null && attributes.Length > 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Only Nullable&lt;T&gt; counts, so reference types such as string give false. A missing
        /// property throws when PropertyType is read; the error is logged and the result is false.
        /// </summary>
        internal bool IsNullableType(string memberName)
        {
            try
            {
                var objectType = this.GetType();
                var property = objectType.GetProperty(memberName);
                var type = property.PropertyType;

                return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
            }
            catch (Exception e)
            {
                Log.Error("Failed to check IsNullableType for: ", memberName, " - ", e.Message);
                return false;
            }
        }

        /// <summary>
        /// Casts the first matching attribute to DefaultValue, so it only fits the DefaultValue ID,
        /// which is how GetPropertyValue calls it. A missing member gives null instead of throwing.
        /// </summary>
        internal object GetObjectValueByCustomAttribute(string memberName, CfgUtil.CustomAttributeID customAttribute)
        {
            object value = null;
            var objectType = this.GetType();
            var members = objectType.GetMember(memberName);
            var attributes = members.Length > 0 ? members[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(customAttribute), true) as Attribute[] : null;
            if (attributes != null && attributes.Length > 0)
            {
                value = ((DefaultValue)attributes[0]).Value;
            }

            if (value != null)
            {
                // Only string defaults can be translated: one that contains "SH_" is taken as a
                // text ID and replaced by its translation, and every other default is returned as
                // declared.
                if (value.GetType().Equals(typeof(string)))
                {
                    var strValue = value.ToString();
                    if (strValue.Contains("SH_"))
                    {
                        value = Translation.Get(NwbcTextID.Get(strValue));
                        return value;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Lookup failures, including a missing member, are logged under the configuration trace
        /// ambit and give null, so GetPropertyValue moves on to the next source.
        /// </summary>
        internal object TryToGetConstantValue(string memberName)
        {
            object value = null;
            var objectType = this.GetType();
            var members = objectType.GetMember(memberName);
            try
            {
                var attributes = members[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(CfgUtil.CustomAttributeID.ConstantValue), true) as Attribute[];
                if (attributes != null && attributes.Length > 0)
                {
                    value = ((ConstantValue)attributes[0]).Value;
                }
            }
            catch (Exception e)
            {
                Log<Ambits.Configuration>.LogException(e, "It is not possible to get constant value for member name: " + memberName);
            }

            return value;
        }

        /// <summary>
        /// The key joins the two enum names with a tilde, e.g.
        /// NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE~Value. Only Value entries are converted to the
        /// property's type; other entries come back raw, so callers that cast them to bool? need
        /// them stored as bools.
        /// </summary>
        private object GetTemporarelyAttributeValue(CfgEnums propertyID, CfgUtil.CustomAttributeID customAttribute)
        {
            var key = propertyID + "~" + customAttribute;
            if (NwbcConfiguration.Instance != null &&
                NwbcConfiguration.Instance.TemporarelyPropertyAttributes != null &&
                NwbcConfiguration.Instance.TemporarelyPropertyAttributes.ContainsKey(key))
            {
                var value = NwbcConfiguration.Instance.TemporarelyPropertyAttributes[key];

                if (customAttribute.Equals(CfgUtil.CustomAttributeID.Value))
                {
                    return Convert(value, propertyID);
                }
                else
                {
                    return value;
                }
            }

            // check global dictionary
            if (NwbcConfiguration.Instance != null &&
                NwbcConfiguration.Instance.TemporarelyPropertyAttributesGlobal != null &&
                NwbcConfiguration.Instance.TemporarelyPropertyAttributesGlobal.ContainsKey(key))
            {
                // Reached only when the per-configuration dictionary has no entry for the key, so
                // a per-configuration value shadows a global one.
                var value = NwbcConfiguration.Instance.TemporarelyPropertyAttributesGlobal[key];

                if (customAttribute.Equals(CfgUtil.CustomAttributeID.Value))
                {
                    return Convert(value, propertyID);
                }
                else
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Same lookup as above, restricted to the global dictionary.
        /// </summary>
        private object GetTemporarelyAttributeValueGlobal(CfgEnums propertyID, CfgUtil.CustomAttributeID customAttribute)
        {
            var key = propertyID + "~" + customAttribute;

            // check global dictionary
            if (NwbcConfiguration.Instance != null &&
                NwbcConfiguration.Instance.TemporarelyPropertyAttributesGlobal != null &&
                NwbcConfiguration.Instance.TemporarelyPropertyAttributesGlobal.ContainsKey(key))
            {
                var value = NwbcConfiguration.Instance.TemporarelyPropertyAttributesGlobal[key];

                if (customAttribute.Equals(CfgUtil.CustomAttributeID.Value))
                {
                    return Convert(value, propertyID);
                }

                return value;
            }
            
            return null;
        }

        /// <summary>
        /// Admin options use the same key format in their own dictionary; a null configuration
        /// instance or a null dictionary means there is no option.
        /// </summary>
        private object GetSingleOptionByAdmin(CfgEnums propertyID, CfgUtil.CustomAttributeID customAttribute)
        {
            var key = propertyID + "~" + customAttribute;
            if (NwbcConfiguration.Instance != null &&
                NwbcConfiguration.Instance.SingleOptionsByAdmin != null &&
                NwbcConfiguration.Instance.SingleOptionsByAdmin.ContainsKey(key))
            {
                var value = NwbcConfiguration.Instance.SingleOptionsByAdmin[key];

                if (customAttribute.Equals(CfgUtil.CustomAttributeID.Value))
                {
                    return Convert(value, propertyID);
                }
                else
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Negative IDs for the properties declared on this base class, passed to their PropertyID
        /// attributes like any other ID.
        /// </summary>
        enum BasePropertyID
        {
            NWBC_PROPERTY_INVISIBLE = -4,
            NWBC_PROPERTY_TOBESAVED = -3,
            NWBC_PROPERTY_GUID = -2,
            NWBC_PROPERTY_FINAL = -1,
            NWBC_PROPERTY_LANDSCAPE_SERVICE = -5,
        }

    }


}
