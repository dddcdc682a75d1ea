/*
 * Serializable SPF options: on/off switches plus one weight per SPF result, by default -10 for
 * pass, 30 for fail, 10 for soft fail and 0 for the rest.
 */
namespace EvbeDex.ZallaLio.Remoting {
    using System;

    // SPF_SettingsData
    [Serializable]
    public class SPF_SettingsData {
        // Spf enabled
        public bool enabled = true;

        public bool smtpEnabled = false;
        public bool smtpOutEnabled = false;
        public int wtPass = -10;
        public int wtFail = 30;
        public int wtSoftFail = 10;
        public int wtNeutral = 0;
        public int wtNone = 0;
        public int wtNoRecord = 0;
        public int wtTempError = 0;
        public int wtPermError = 0;
    }
}
