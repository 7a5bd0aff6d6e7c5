namespace com.sap.nw.nwbc.config
{
    /// <summary>
    /// To access configuration items
    /// </summary>
    public static class CfgSingleProperty
    {
        /// <summary>
        /// To retrieve a property value (typed)
        /// </summary>
        /// <typeparam name="T">the type of property value</typeparam>
        /// <param name="propertyId">the ID of the property</param>
        /// <returns>the value</returns>
        public static T Get<T>(CfgEnums propertyId)
        {
            // The typed form passes the cast to T on to the configuration instance. If the stored
            // value cannot become T, the failure happens there, not here. A bool? property read as
            // bool may fail or give false when no value is set, depending on how the instance
            // handles null.
            return NwbcConfiguration.Instance.GetSinglePropertyValue<T>(propertyId);
        }

        /// <summary>
        /// To retrieve a property value (untyped)
        /// </summary>
        /// <param name="propertyId">the ID of the property</param>
        /// <returns>the value</returns>
        public static object Get(CfgEnums propertyId)
        {
            // The false argument is passed to the instance unchanged, and the untyped value comes
            // back as object. Callers have to know the property's declared type, for example bool?
            // or string[], before they cast it.
            return NwbcConfiguration.Instance.GetSinglePropertyValue(propertyId, false);
        }

        /// <summary>
        /// Sets a new property value
        /// </summary>
        /// <param name="propertyId">the ID of the property</param>
        /// <param name="newVal">the new value</param>
        /// <param name="triggerSave">whether to trigger the local save</param>
        public static void Set(CfgEnums propertyId, object newVal, bool triggerSave = true)
        {
            // When triggerSave is true, which is the default, every call asks for a local save. To
            // change several values in a row, pass false for all but the last call so that only
            // one save is triggered.
            NwbcConfiguration.Instance.SetSinglePropertyValue(propertyId, newVal, triggerSave);
        }
    }
}
