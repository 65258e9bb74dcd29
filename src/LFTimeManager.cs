/*
 * Overrides MMTimeManager initialization so the initial fixed and maximum delta times are read
 * from Time only once and kept in static fields, and every later instance reuses those values.
 */
using MoreMountains.Feedbacks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LFTimeManager : MMTimeManager
{
    protected static float ifdTime;
    protected static float imdTime;
    public override void Initialization()
    {
        TargetTimeScale = NormalTimescale;
        _timeScaleProperties = new Stack<TimeScaleProperties>();
        // A zero static means no value has been captured yet.
        if (ifdTime == 0)
            ifdTime = Time.fixedDeltaTime;
        if (imdTime == 0)
            imdTime = Time.maximumDeltaTime;
        _initialFixedDeltaTime = ifdTime;
        _initialMaximumDeltaTime = imdTime;
        ApplyTimeScale(NormalTimescale);
    }
}
