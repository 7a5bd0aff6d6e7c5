namespace com.sap.nw.nwbc.config {    
    /// <summary>
    /// Controls where a property appears to the user; HID is 0 and so is the value a
    /// zero-initialized field takes.
    /// </summary>
    public enum DisplayMode {
        HID = 0, // invisible for user (default)
        VIS = 1, // visible
        VIS_ABAP = 2, // visible exclusivly for v2isap connections (backend only) -> only visible when configured with a backend
        VIS_PORTAL = 3 // visible exclusivly for v2isp connections (portal only) -> only visible when configured with an Netweaver Portal
    }

    
    /// <summary>
    /// The first member, auto, is 0 and so is the value a zero-initialized field takes; the rest
    /// follow in list order, so inserting a code in the middle shifts all later values.
    /// </summary>
    public enum NwbcClientLanguage {
        auto,
        ar,
        bg,
        ca,
        cs,
        da,
        de,
        el,
        en,
        es,
        et,
        fi,
        fr,
        he,
        hi,
        hr,
        hu,
        it,
        ja,
        ko,
        kk,
        lt,
        lv,
        nl,
        no,
        pl,
        pt,
        ro,
        ru,
        sh,
        sk,
        sl,
        sv,
        th,
        tr,
        uk,
        vi,
        zh,
        zf,
        FOLLOW_LOGON_SCREEN,
    }
}
