namespace PellaRel.ZALSAREL.CoreLibrary.Driver.DriverInterface.Legacy.Model
{public enum CUI_ESC_REG_LOC : uint
    {
         CUI_ESC_GENERIC        = 0,    /**<Value points to registry in HKEYLOCALMACHINE --SOFTWARE--Intel -- Display --IGFXCUI-> "Registry variable name"= "Registry variable value" */
         CUI_ESC_MEDIA          = 1,    /**< pMedia / "vebox=0x1" */
         CUI_ESC_D3D            = 2,    /**<Value points to registry in HKEYLOCALMACHINE --SOFTWARE--Intel -- Display --IGFXD3D-> Tier */
         CUI_ESC_DPP            = 3,    /**<Value points to registry in HKEYLOCALMACHINE --SOFTWARE--Intel -- Display --IGFXDPC */
         CUI_ESC_MISC           = 4,    /**<Value points to registry in HKEYLOCALMACHINE --SOFTWARE--Intel -- Display --IGFXMISC */
         CUI_ESC_WIN10XVP       = 5,    /**<Value points to registry in HKCU "SOFTWARE\Intel\Display\IGFXDIAG"*/
         CUI_ESC_WIN10WOW64XVP  = 6,    /**<Value points to registry in HKCU "SOFTWARE\Wow6432Node\Intel\Display\IGFXDIAG"*/
         /// <summary>
         /// Upper bound for range checks; must move if a location is added.
         /// </summary>
         CUI_ESC_MAX_LOC        = 7     /**<NOT A VALID ARGUMENT; THIS IS ONLY USED FOR VALIDATION CHECKING */
    }
}
