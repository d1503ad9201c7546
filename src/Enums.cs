/*
 * Defines the value sets an update component uses: the profile editions it targets, how its file
 * is applied, and what follows the update. The profile and follow-up sets combine as bit flags.
 */
using System;

namespace ALDARIO.OnlineUpdateInfoFile
{
    [Flags]
    public enum ProfileVersion
    {
        BASE = 0x01,
        FULL = 0x02,

        BASE_FULL = BASE | FULL,
    }

    public enum UpdateAction
    {
        COPY,
        EXECUTE,
        INSTALL_DEVDESC,
        INSTALL_LIB,
        UNZIP_AND_COPY,
        UNZIP_AND_EXECUTE,
        UNZIP_AND_INSTALL_LIB,
        UNZIP_AND_INSTALL_DEVDESC,
    }

    [Flags]
    public enum AfterUpdateAction : uint
    {
        RESTART_APP = 0x01,
        NONE = 0x02,
        RELOAD_PARAMETERDESCRIPTION = 0x04,
        SHUTDOWN_APP = 0x08,
        RESTART_SYSTEM = 0x10,
    }

}
