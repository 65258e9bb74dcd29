/*
 * A Corgi controller that can move its GameObject to another layer.
 */
using MoreMountains.CorgiEngine;

public class LFController : CorgiController
{
    public void ChangeLayer(int layer)
    {
        gameObject.layer = layer;
    }
}
