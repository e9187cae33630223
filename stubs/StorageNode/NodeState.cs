// A stand-in for a storage node: the state it reads at start from its state file, and the answers
// it gives from that state.
using System.Collections.Generic;
using System.Xml.Serialization;
using RALLENIXPlatform.Action;
using RALLENIXPlatform.CommonDef;
using RALLENIXPlatform.Generic;

namespace StorageNode
{
    public class NodeVolume
    {
        public string PoolId;
        public NDState InterState;
        /// <summary>The volume's id (Identifier), spaces, mode and state.</summary>
        public StorageBasis Basis;
    }

    public class NodeLunMirror
    {
        /// <summary>Source, buffer and mirror volume ids, and the type.</summary>
        public RALLENIXLunMirror Mirror;
        public LunMirrorStage Stage;
    }

    public class NodeState
    {
        /// <summary>OPCode of a reply that found nothing to answer with.</summary>
        public const int NOT_FOUND = 2;

        [XmlElement("Pool")]
        public List<StorageBasis> Pools = new List<StorageBasis>();
        [XmlElement("Volume")]
        public List<NodeVolume> Volumes = new List<NodeVolume>();
        [XmlElement("LunMirror")]
        public List<NodeLunMirror> LunMirrors = new List<NodeLunMirror>();
        [XmlElement("HAStage")]
        public List<DPHAMirrorStage> HAStages = new List<DPHAMirrorStage>();

        public OPResult Answer(RALLENIXAction action)
        {
            OPResult result = new OPResult();
            List<object> para = action.ParaList;
            switch (action.Command)
            {
                case RALLENIXCommond.CMD_ADM_GET_VOLUME_INFO:
                    NodeVolume volume = FindVolume((string)para[0], (string)para[1]);
                    if (volume != null)
                        result.ItemList.Add(volume.Basis);
                    break;
                case RALLENIXCommond.CMD_ADM_GET_POOL_VOLUME_INFO:
                    foreach (NodeVolume each in Volumes.FindAll(v => v.PoolId == (string)para[0]))
                    {
                        RALLENIXVolumeEx item = new RALLENIXVolumeEx();
                        item.Id = each.Basis.Identifier;
                        item.PoolId = each.PoolId;
                        item.State = each.Basis.State;
                        item.InterState = each.InterState;
                        result.ItemList.Add(item);
                    }
                    break;
                case RALLENIXCommond.CMD_ADM_GET_POOL_INFO:
                    StorageBasis pool = Pools.Find(p => p.Identifier == (string)para[0]);
                    if (pool != null)
                        result.ItemList.Add(pool);
                    break;
                case RALLENIXCommond.CMD_ADM_ONLINE_VOLUME:
                    RALLENIXVolume asked = (RALLENIXVolume)para[0];
                    NodeVolume target = FindVolume(asked.PoolId, asked.Id);
                    if (target == null)
                        break;
                    result.Status = target.Basis.Mode == StorageMode.MODE_RUNNING ? OPStatus.OP_LUN_EXIST : OPStatus.OP_SUCCESS;
                    target.Basis.Mode = StorageMode.MODE_RUNNING;
                    return result;
                case RALLENIXCommond.CMD_ADM_GET_MIRROR_INFO:
                    RALLENIXLunMirror lm = (RALLENIXLunMirror)para[0];
                    NodeLunMirror mirror = LunMirrors.Find(m => m.Mirror.SrcVolumeId == lm.SrcVolumeId && m.Mirror.MirrorVolumeId == lm.MirrorVolumeId && m.Mirror.Type == lm.Type
                        && (lm.Type != LunMirrorType.LM_ASYNC || m.Mirror.BufferVolumeId == lm.BufferVolumeId));
                    if (mirror != null)
                        result.ItemList.Add(mirror.Stage);
                    break;
                case RALLENIXCommond.CMD_ADM_GET_HA_MIRROR_INFO:
                    // The production side seeds haPriVolume, the disaster-recovery side haSubVolume.
                    DPHAMirrorStage seed = (DPHAMirrorStage)para[0];
                    DPHAMirrorStage stage = seed.haPriVolume != null
                        ? HAStages.Find(s => s.haPriVolume != null && s.haPriVolume.Volume.Id == seed.haPriVolume.Volume.Id)
                        : HAStages.Find(s => s.haSubVolume != null && s.haSubVolume.Volume.Id == seed.haSubVolume.Volume.Id);
                    if (stage != null)
                        result.ItemList.Add(stage);
                    break;
            }
            if (result.ItemList.Count == 0)
            {
                result.Status = OPStatus.OP_FAILED;
                result.OPCode = NOT_FOUND;
            }
            return result;
        }

        private NodeVolume FindVolume(string poolId, string volId)
        {
            return Volumes.Find(v => v.PoolId == poolId && v.Basis.Identifier == volId);
        }
    }
}
