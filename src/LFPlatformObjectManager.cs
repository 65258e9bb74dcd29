/*
 * At Start, shows mobileObjects and hides standaloneObjects, or the reverse, depending on
 * IsMobile.
 */
using UnityEngine;

public class LFPlatformObjectManager : MonoBehaviour
{
    [SerializeField]
    GameObject[] standaloneObjects;
    [SerializeField]
    GameObject[] mobileObjects;

    public bool IsMobile { get; protected set; }

    protected void Awake()
    {
        // IsMobile is set true unconditionally, so Start always hides the standalone objects.
        IsMobile = true;
    }

    private void Start()
    {
        foreach (var item in standaloneObjects)
        {
            item.SetActive(!IsMobile);
        }
        foreach (var item in mobileObjects)
        {
            item.SetActive(IsMobile);
        }
    }
}
