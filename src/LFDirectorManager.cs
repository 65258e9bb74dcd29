/*
 * Singleton whose static helper maps each output stream name of a director's playable asset to its
 * binding; when names repeat, the first output is kept and later ones are skipped.
 */
using MoreMountains.Feedbacks;
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class LFDirectorManager : MMSingleton<LFDirectorManager>
{
    public static Dictionary<string, PlayableBinding> GetBindDic(PlayableDirector director)
    {
        Dictionary<string, PlayableBinding> dic = new Dictionary<string, PlayableBinding>();
        foreach (var item in director.playableAsset.outputs)
        {
            if (!dic.ContainsKey(item.streamName))
                dic.Add(item.streamName, item);
        }
        return dic;
    }
}
