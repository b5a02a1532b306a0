using System;

namespace FenmeBex.Model
{
    /// <summary>
    /// Results the tools library gives when it cannot do what it was asked.
    /// </summary>
    public enum ErrorCodes
    {
        ExecProgramFailed = 10,
        UserCancelled = 11,
    }

    /// <summary>
    /// Flags of the self-renew start (AutoRenewAsync); each adds a switch for the installer.
    /// </summary>
    [Flags]
    public enum PROGRAM_START_FLAGS : uint
    {
        PR_STARTPROGRAM_SILENT = 1,
        PR_STARTPROGRAM_CHECK = 2,
        PR_STARTPROGRAM_REPAIR = 4,
        PR_STARTPROGRAM_DISPLAYWINDOWSPLASH = 8,
        PR_STARTPROGRAM_FORCESHOWMSGBOX = 16,
    }

    /// <summary>
    /// Exit codes of the installer.
    /// </summary>
    public enum PROGRAM_INSTALL
    {
        /// <summary>The check found files to replace and left them in the errors ini.</summary>
        RENEW_EXIT_INCONSISTENT = 3,
    }

    public enum PROGRAM_TYPE
    {
        PT_STANDARD,
        PT_MODULAR,
        PT_MODULAR_LB,
    }

    public enum C_LANG : byte
    {
        C_LANG_DEFAULT = 0,
        C_LANG_ENGLISH = 1,
    }

    /// <summary>
    /// Where FindProgram looks: the install records of the standard program directory; with
    /// C_SFATH_CT_SETUP also setup directories named there.
    /// </summary>
    [Flags]
    public enum PathFlags
    {
        C_SFATH_INI = 1,
        C_SFATH_CT_SETUP = 32,
    }

    public enum EnumStatusColorTypes
    {
        Default = 0,
    }
}
