/*
 * Extends SSSkinLock so its lock image follows the lock state and the parent SSSkin receives the
 * opposite flag.
 */
using UnityEngine;

public class SSCustomSkinLock : SSSkinLock
{
    public override void SetSkinLock(bool set)
    {
        base.SetSkinLock(set);
        SSSkinLock_Image.enabled = set;
        // This requires the lock's parent transform to carry an SSSkin component.
        transform.parent.GetComponent<SSSkin>().SetSubParentSkin(!set);
    }

    public override void AnimateSkinLock()
    {
        base.AnimateSkinLock();
        SSSkinLock_Image.color = Color.red;
    }
}
