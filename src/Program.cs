/*
 * Checks the command-line arguments and forwards them to a storage tool, with each query or action
 * handled by one TestToolSendCommand method. The first argument picks the command. A switch then
 * checks only that enough arguments were given. A second if/else chain on the same lowercased name
 * checks that the "-key=" prefixes appear in a fixed order, removes each prefix by its known
 * length and passes the remaining strings on. Any error prints a message and returns.
 */
using System;
using RALLENIXPlatform.CommonDef;

namespace SolriRen
{
    /// <summary>
    /// Holds only the entry point, which keeps no state between runs.
    /// </summary>
    class Program
    {
        /// <summary>
        /// 主程序入口
        /// </summary>
        /// <param name="args">输入的参数</param>
        static void Main(string[] args)
        {
            // With no arguments there is no command name to read. Because Main returns void, the
            // process still ends with exit code 0, as it does on every error path below.
            if (args.Length < 1)
            {
                Console.WriteLine("error parameter");
                return;
            }
            // Lowercasing makes the command name case-insensitive, so "GetPoolState" and
            // "getpoolstate" reach the same case. This first pass only enforces a minimum argument
            // count per command, and any extra trailing arguments are ignored.
            switch (args[0].ToLower())
            {
                // "help" prints the usage text for every command and returns before any argument
                // after the command name is read.
                case "help":
                    Console.WriteLine("GetVolumeState -ip=ipaddress -pool=poolid -vol=volumeid [获取卷状态]\n");
                    Console.WriteLine("GetVolumeActiveState -ip=ipaddress -pool=poolid -vol=volumeid [获取卷活动状态]\n");
                    Console.WriteLine("GetVolumeInterState -ip=ipaddress -pool=poolid -vol=volumeid [获取卷内部链路状态]\n");
                    Console.WriteLine("GetlmState -ip=ipaddress -srcvol=srvolumeid -mirvol=mirrorvolumeid -lmtype=type -midvol=buffervolumeid [获取lunmirror状态]");
                    Console.WriteLine("获取lunmirror状态中的lmtype可设置为0：lunmirror[单向同步lunmirror]，1：单向异步lunmirror，2：本地HA[双向lunmirror]\n");
                    Console.WriteLine("GetDPHAState -srciplist=ipaddress -srcpool=poolid -srcvol=volumeid  -miriplist=ipaddress -mirpool=poolid -mirvol=volumeid [获取同城双活状态]");
                    Console.WriteLine("获取同城双活状态,srciplist是设置生产的ip地址列表，如果是dp则设置生产2台服务器的访问地址，miriplist则是设置容灾的服务器访问地址，basic就设置一个，dp就设置2个\n");
                    Console.WriteLine("ActiveVolume -ip=ipaddress -pool=poolid -vol=volumeid [切换卷的active状态]\n");
                    Console.WriteLine("GetPoolState -ip=ipaddress -pool=poolid  [获取pool的状态]\n");
                    Console.WriteLine("GetPoolActiveState -ip=ipaddress -pool=poolid  [获取pool的活动状态]\n");
                    return;
                case "getvolumestate":
                    // Four arguments means the command name plus -ip=, -pool= and -vol=.
                    if (args.Length < 4)
                    {
                        Console.WriteLine("参数错误,,参数太少必须要有4个参数");
                        Console.WriteLine("GetVolumeState -ip=ipaddress -pool=poolid -vol=volumeid ");
                        return;
                    }
                    break;
                case "getlmstate":
                    // Five is the minimum because -midvol= is needed only for the asynchronous
                    // mirror type, which is checked later once lmtype has been parsed.
                    if (args.Length < 5)
                    {
                        Console.WriteLine("参数错误,,参数太少至少要有5个参数");
                        Console.WriteLine("GetlmState -ip=ipaddress -srcvol=srvolumeid -mirvol=mirrorvolumeid -lmtype=type -midvol=buffervolumeid ");
                        return;
                    }
                    break;
                case "getdphastate":
                    // Seven means the command name plus three source and three mirror arguments.
                    if (args.Length < 7)
                    {
                        Console.WriteLine("参数错误,,参数太少必须要有7个参数");
                        Console.WriteLine("GetDPHAState -srciplist=ipaddress -srcpool=poolid -srcvol=volumeid  -miriplist=ipaddress -mirpool=poolid -mirvol=volumeid ");
                        return;

                    }
                    break;
                case "getvolumeactivestate":
                    if (args.Length < 4)
                    {
                        Console.WriteLine("参数错误,,参数太少必须要有4个参数");
                        Console.WriteLine("GetVolumeActiveState -ip=ipaddress -pool=poolid -vol=volumeid ");
                        return;
                    }
                    break;
                case "getvolumeinterstate":
                    if (args.Length < 4)
                    {
                        Console.WriteLine("参数错误,,参数太少必须要有4个参数");
                        Console.WriteLine("GetVolumeInterState -ip=ipaddress -pool=poolid -vol=volumeid ");
                        return;
                    }
                    break;
                case "activevolume":
                    if (args.Length < 4)
                    {
                        Console.WriteLine("参数错误,,参数太少必须要有4个参数");
                        Console.WriteLine("ActiveVolume -ip=ipaddress -pool=poolid -vol=volumeid ");
                        return;
                    }
                    break;
                case "getpoolstate":
                    // The pool commands take no volume, so three arguments are enough.
                    if (args.Length < 3)
                    {
                        Console.WriteLine("参数错误,,参数太少必须要有3个参数");
                        Console.WriteLine("GetPoolState -ip=ipaddress -pool=poolid");
                        return;
                    }
                    break;
                case "getpoolactivestate":
                    if (args.Length < 3)
                    {
                        Console.WriteLine("参数错误,,参数太少必须要有3个参数");
                        Console.WriteLine("GetPoolActiveState -ip=ipaddress -pool=poolid");
                        return;

                    }
                    break;
                // Any unrecognised command name ends the run here, so the chain below only ever
                // sees the names already accepted by the switch.
                default:
                    Console.WriteLine("参数错误");
                    return;
            }
            // The switch has already checked the argument count, so indexes 1 to 3 exist when they
            // are read in this branch.
            if (args[0].ToLower() == "getvolumestate")
            {
                // Prefixes are matched by position on lowercased text. "-IP=" is therefore
                // accepted, but swapping -ip= and -pool= fails even when both are present.
                if (!args[1].ToLower().StartsWith("-ip=") || !args[2].ToLower().StartsWith("-pool=") || !args[3].ToLower().StartsWith("-vol="))
                {
                    Console.WriteLine("参数错误，参数的格式不对");
                    Console.WriteLine("GetVolumeState -ip=ipaddress -pool=poolid -vol=volumeid ");
                    return;
                }
                // Each Substring length equals its prefix length: "-ip=" is 4, "-pool=" is 6 and
                // "-vol=" is 5. For example, "-pool=3" gives "3". The values come from the
                // original, non-lowercased argument, so their case is kept, and "-vol=" with
                // nothing after it gives an empty string.
                string ip = args[1].Substring(4);
                string pid = args[2].Substring(6);
                string vid = args[3].Substring(5);
                TestToolSendCommand.GetVolumeState(ip, pid, vid);
                
            }
            else if (args[0].ToLower() == "getlmstate")
            {
                // -midvol= is left out of this check because it is optional unless lmtype selects
                // the asynchronous mirror.
                if (!args[1].ToLower().StartsWith("-ip=") || !args[2].ToLower().StartsWith("-srcvol=") || !args[3].ToLower().StartsWith("-mirvol=") || !args[4].ToLower().StartsWith("-lmtype=") )
                {
                    Console.WriteLine("参数错误，参数的格式不对");
                    Console.WriteLine("GetlmState -ip=ipaddress -srcvol=srvolumeid -mirvol=mirrorvolumeid -lmtype=type -midvol=buffervolumeid");
                    return;
                }
                string ip = args[1].Substring(4);
                // "-srcvol=", "-mirvol=" and "-lmtype=" are all 8 characters long, so the same
                // offset strips each one.
                string srcvol = args[2].Substring(8);
                string mirvol = args[3].Substring(8);
                string lmtype = args[4].Substring(8);
                // midvol stays empty unless the asynchronous branch below fills it, and an empty
                // string is what the other mirror types pass on.
                string midvol = string.Empty;
                short lmt = 0;
                // Only the numeric form is checked here: any text that parses as a short passes,
                // and text such as "-lmtype=a" is rejected.
                if (!short.TryParse(lmtype, out lmt))
                {
                    Console.WriteLine("参数错误，参数lmtype的格式不对,lmtype应该为0，1，2");
                    Console.WriteLine("GetlmState -ip=ipaddress -srcvol=srvolumeid -mirvol=mirrorvolumeid -lmtype=type -midvol=buffervolumeid");
                    return;
                }
                // The parsed short is compared with the enum value cast to int. Only this type
                // needs the buffer volume, so only here is a sixth argument required.
                if (lmt == (int)LunMirrorType.LM_ASYNC)
                {
                    if (args.Length < 6)
                    {
                        Console.WriteLine("参数错误，异步lunmirror需要有buffer卷信息");
                        Console.WriteLine("GetlmState -ip=ipaddress -srcvol=srvolumeid -mirvol=mirrorvolumeid -lmtype=type -midvol=buffervolumeid");
                        return;
                    }
                    // args[5] is read only after the length check above, so a five-argument
                    // asynchronous call stops with a message before any out-of-range index.
                    if (!args[5].ToLower().StartsWith("-midvol="))
                    {
                        Console.WriteLine("参数错误，参数的格式不对");
                        Console.WriteLine("GetlmState -ip=ipaddress -srcvol=srvolumeid -mirvol=mirrorvolumeid -lmtype=type -midvol=buffervolumeid");
                        return;
                    }
                    // "-midvol=" is 8 characters long, like the other volume prefixes.
                    midvol = args[5].Substring(8);
                }

                TestToolSendCommand.GetLunMirrorState(ip, srcvol, mirvol, midvol, lmt);
                
            }

            else if (args[0].ToLower() == "getdphastate")
            {
                // All six prefixes must appear in this exact order, source values first and then
                // mirror values.
                if (!args[1].ToLower().StartsWith("-srciplist=") || !args[2].ToLower().StartsWith("-srcpool=") || !args[3].ToLower().StartsWith("-srcvol=") || !args[4].ToLower().StartsWith("-miriplist=") || !args[5].ToLower().StartsWith("-mirpool=") || !args[6].ToLower().StartsWith("-mirvol=")  )
                {
                    Console.WriteLine("参数错误，参数的格式不对");
                    Console.WriteLine("GetDPHAState -srciplist=ipaddress -srcpool=poolid -srcvol=volumeid  -miriplist=ipaddress -mirpool=poolid -mirvol=volumeid");
                    return;
                }
                // The prefixes are stripped by length: "-srciplist=" and "-miriplist=" are 11,
                // "-srcpool=" and "-mirpool=" are 9, and "-srcvol=" and "-mirvol=" are 8. The IP
                // list values are passed on as single unsplit strings.
                string srciplist = args[1].Substring(11);
                string srcpoolid = args[2].Substring(9);
                string srcvolid = args[3].Substring(8);
                string miriplist = args[4].Substring(11);
                string mirpoolid = args[5].Substring(9);
                string mirvolid = args[6].Substring(8);
                TestToolSendCommand.GetDPHAstate(srciplist, srcpoolid, srcvolid, miriplist, mirpoolid, mirvolid);

            }
            else if (args[0].ToLower() == "getvolumeactivestate")
            {
                // This uses the same three-argument layout and offsets as GetVolumeState.
                if (!args[1].ToLower().StartsWith("-ip=") || !args[2].ToLower().StartsWith("-pool=") || !args[3].ToLower().StartsWith("-vol="))
                {
                    Console.WriteLine("参数错误，参数的格式不对");
                    Console.WriteLine("GetVolumeActiveState -ip=ipaddress -pool=poolid -vol=volumeid ");
                    return;
                }
                string ip = args[1].Substring(4);
                string pid = args[2].Substring(6);
                string vid = args[3].Substring(5);
                // The call also passes a literal true as its fourth argument.
                TestToolSendCommand.GetVolumeActiveState(ip,pid,vid,true);

            }
            else if (args[0].ToLower() == "getvolumeinterstate")
            {
                if (!args[1].ToLower().StartsWith("-ip=") || !args[2].ToLower().StartsWith("-pool=") || !args[3].ToLower().StartsWith("-vol="))
                {
                    Console.WriteLine("参数错误，参数的格式不对");
                    Console.WriteLine("GetVolumeInterState -ip=ipaddress -pool=poolid -vol=volumeid ");
                    return;
                }
                string ip = args[1].Substring(4);
                string pid = args[2].Substring(6);
                string vid = args[3].Substring(5);
                // This uses the same argument handling as the active-state query, and the call
                // also passes a literal true.
                TestToolSendCommand.GetVolumeInterState(ip, pid, vid, true);

            }
            else if (args[0].ToLower() == "activevolume")
            {
                // Unlike the queries, this command goes to ActiveVolume, which the help text
                // describes as switching the volume's active state. The arguments are parsed
                // exactly as for the volume queries.
                if (!args[1].ToLower().StartsWith("-ip=") || !args[2].ToLower().StartsWith("-pool=") || !args[3].ToLower().StartsWith("-vol="))
                {
                    Console.WriteLine("参数错误，参数的格式不对");
                    Console.WriteLine("ActiveVolume -ip=ipaddress -pool=poolid -vol=volumeid ");
                    return;
                }
                string ip = args[1].Substring(4);
                string pid = args[2].Substring(6);
                string vid = args[3].Substring(5);
                TestToolSendCommand.ActiveVolume(ip, pid, vid);
            }
            else if (args[0].ToLower() == "getpoolstate")
            {
                // Only two prefixes are checked, and any argument after index 2 is ignored.
                if (!args[1].ToLower().StartsWith("-ip=") || !args[2].ToLower().StartsWith("-pool="))
                {
                    Console.WriteLine("参数错误，参数的格式不对");
                    Console.WriteLine("GetPoolState -ip=ipaddress -pool=poolid ");
                    return;
                }
                string ip = args[1].Substring(4);
                string pid = args[2].Substring(6);
                TestToolSendCommand.GetPoolState(ip, pid);

            }
            else if (args[0].ToLower() == "getpoolactivestate")
            {
                if (!args[1].ToLower().StartsWith("-ip=") || !args[2].ToLower().StartsWith("-pool="))
                {
                    Console.WriteLine("参数错误，参数的格式不对");
                    Console.WriteLine("GetPoolActiveState -ip=ipaddress -pool=poolid ");
                    return;
                }
                string ip = args[1].Substring(4);
                string pid = args[2].Substring(6);
                // As with the volume active-state query, this call also passes a literal true.
                TestToolSendCommand.GetPoolActiveState(ip, pid, true);
            }
        }
    }
}
