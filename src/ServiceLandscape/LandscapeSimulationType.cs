namespace com.sap.nw.nwbc.config.ServiceLandscape {
    public enum LandscapeSimulationType {
        /// <summary>
        /// Not simulated. 
        /// </summary>
        None,
        
        SapLogonIni,
        SapLogonTree,
        NwbcOptions,
        NwbcOptionsAdmin,
        ServicesIni,
        RemoteOptions,
        Landscape,
        LandscapeGlobal,
        ShortCutIni,
        
        /// <summary>
        /// All files should be simulated. 
        /// </summary>
        All = 512,
        /// <summary>
        /// Numbering continues after All, so Registry is 513, MessageServerIni 514 and RoutersIni
        /// 515.
        /// </summary>
        Registry,
        MessageServerIni,
        RoutersIni,

        LandscapeGlobalInclude
    }
}
