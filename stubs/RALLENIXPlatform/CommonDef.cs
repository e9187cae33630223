// A replacement for the storage node's client library: the constants and state values that
// SolriRen and the stand-in node share.
namespace RALLENIXPlatform.CommonDef
{
    public static class CommonDef
    {
        /// <summary>Port of the node that answers queries.</summary>
        public const int QUERYPORT = 17010;

        /// <summary>Port of the node that carries out commands.</summary>
        public const int COMMANDPORT = 17011;

        /// <summary>Size of the zero-padded buffer that carries a message header.</summary>
        public const int MSGHEADERSIZE = 1024;

        /// <summary>Application id that every action carries.</summary>
        public const int OSNAPPID = 1;
    }

    public enum StorageMode
    {
        MODE_UNKNOWN = 0,
        MODE_RUNNING = 1,
        MODE_STANDBY,
        MODE_OFFLINE,
        MODE_NOTSURE
    }

    public enum StorageState
    {
        STATE_UNKNOWN = 0,
        STATE_HEALTHY,
        STATE_DEGRADED,
        STATE_NOTREADY,
        STATE_OFFLINE,
        STATE_UNKNOWN_DISK
    }

    /// <summary>State of a volume's internal link.</summary>
    public enum NDState
    {
        U_UNKNOWN = 0,
        U_READY,
        U_NOT_READY,
        U_OFFLINE
    }

    public enum VolumeMarker
    {
        LUN_AUTO
    }

    public enum VolumeProfile
    {
        THIN
    }

    public enum LunMirrorType
    {
        /// <summary>One-way synchronous LUN mirror.</summary>
        LM_SYNC = 0,
        /// <summary>One-way asynchronous LUN mirror, through a buffer volume.</summary>
        LM_ASYNC = 1,
        /// <summary>Local HA, a two-way LUN mirror.</summary>
        LM_LOCALHA = 2
    }

    public enum LunMirrorState
    {
        LMSTATE_UNKNOWN = 0,
        LMSTATE_ONLINE,
        LMSTATE_SRC_LOSE,
        LMSTATE_MIRROR_LOSE,
        LMSTATE_BOTH_LOSE,
        LMSTATE_SYNC,
        LMSTATE_DISABLE,
        LMSTATE_INITIALIZING,
        LMSTATE_RECOVERING,
        LMSTATE_UNINIT,
        LMSTATE_NORDSY,
        LMSTATE_OFFLINE,
        LMSTATE_SUSPEND,
        LMSTATE_INACTIVE
    }

    public enum HALOCAL_STATE
    {
        HALOCAL_UNKNOWN = 0,
        HALOCAL_NORMAL,
        HALOCAL_LOST,
        HALOCAL_DIRTY,
        HALOCAL_NO_INITED,
        HALOCAL_WAITING_RECOVERY,
        HALOCAL_RECOVERING,
        HALOCAL_NEGOTIATING
    }

    public enum HAMIRROR_STATE
    {
        HAMIRROR_UNKNOWN = 0,
        HAMIRROR_NORMAL,
        HAMIRROR_LOST,
        HAMIRROR_DIRTY,
        HAMIRROR_NO_INITED,
        HAMIRROR_WAITING_RECOVERY,
        HAMIRROR_RECOVERING
    }
}
