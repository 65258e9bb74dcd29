using System;
using DG.Tweening;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One in each scene, fading a full-screen image between clear and black.
/// </summary>
public class UIManager : MMSingleton<UIManager>
{
    [SerializeField]
    protected Image imgFade;
    [SerializeField]
    protected float timeFade = 0.5f;

    /// <summary>
    /// Darkens the screen, then calls back.
    /// </summary>
    public void FadeOut(Action callback)
    {
        Fade(Color.black, callback);
    }

    public void FadeIn()
    {
        Fade(Color.clear, null);
    }

    /// <summary>
    /// Darkens then calls back; with reverse, starts dark and clears.
    /// </summary>
    public void SceneFade(Action callback, bool reverse = false)
    {
        if (reverse)
            imgFade.color = Color.black;
        Fade(reverse ? Color.clear : Color.black, callback);
    }

    protected void Fade(Color target, Action callback)
    {
        imgFade.DOKill();
        imgFade.DOColor(target, timeFade).OnComplete(() => callback?.Invoke());
    }
}
