// A replacement for the storage node's client library: the objects that cross the wire as
// parameters and as reply items. All are XML-serializable.
using RALLENIXPlatform.CommonDef;

namespace RALLENIXPlatform.Generic
{
    /// <summary>Identity, space, mode and state of a pool or a volume.</summary>
    public class StorageBasis
    {
        public string Identifier;
        public long UsedSpace;
        public long TotalSpace;
        public StorageMode Mode;
        public StorageState State;
    }

    public class RALLENIXVolume
    {
        public string PoolId;
        public string Name;
        public string Id;
        public long Size;
        public VolumeMarker Marker;
        public VolumeProfile Profile;
        public StorageState State;

        public RALLENIXVolume()
        {
        }

        public RALLENIXVolume(string poolId, string name, string id, long size, VolumeMarker marker, VolumeProfile profile, StorageState state)
        {
            PoolId = poolId;
            Name = name;
            Id = id;
            Size = size;
            Marker = marker;
            Profile = profile;
            State = state;
        }
    }

    /// <summary>A volume with the state of its internal link.</summary>
    public class RALLENIXVolumeEx : RALLENIXVolume
    {
        public NDState InterState;

        public static RALLENIXVolumeEx Converter(object item)
        {
            return (RALLENIXVolumeEx)item;
        }
    }

    /// <summary>A LUN mirror from a source volume to a mirror volume; type 1 goes through a buffer volume.</summary>
    public class RALLENIXLunMirror
    {
        public string Name;
        public int Priority;
        public string SrcVolumeId;
        public string BufferVolumeId;
        public string MirrorNode;
        public string MirrorVolumeId;
        public LunMirrorType Type;
        public bool AutoRecover;
        public bool Enabled;

        public RALLENIXLunMirror()
        {
        }

        public RALLENIXLunMirror(string name, int priority, string srcVolumeId, string bufferVolumeId, string mirrorNode, string mirrorVolumeId, LunMirrorType type, bool autoRecover, bool enabled)
        {
            Name = name;
            Priority = priority;
            SrcVolumeId = srcVolumeId;
            BufferVolumeId = bufferVolumeId;
            MirrorNode = mirrorNode;
            MirrorVolumeId = mirrorVolumeId;
            Type = type;
            AutoRecover = autoRecover;
            Enabled = enabled;
        }
    }

    public class LunMirrorStage
    {
        public LunMirrorState State;
        public int InitPercent;
    }

    /// <summary>State of one side of a dual-site HA mirror.</summary>
    public class HA_STATE
    {
        public HALOCAL_STATE LocalState;
        public HAMIRROR_STATE MirrorState;
        public int RecoveryValue;
        public bool MirrorFlag;
        public int RecoveryPercentage;
    }

    public class OSNHAVolume
    {
        public RALLENIXVolume Volume;
        public HA_STATE haState;

        public OSNHAVolume()
        {
        }

        public OSNHAVolume(RALLENIXVolume volume, HA_STATE state)
        {
            Volume = volume;
            haState = state;
        }
    }

    /// <summary>A dual-site HA mirror: the production (primary) and disaster-recovery (sub) volumes.</summary>
    public class DPHAMirrorStage
    {
        public string HAMirrorId;
        public OSNHAVolume haPriVolume;
        public OSNHAVolume haSubVolume;
    }
}
