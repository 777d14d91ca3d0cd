/*
 * Snaps a ScrollRect's content so one skin ends up centered on the slider, driven by drags, taps
 * and left/right buttons. InitSSSlider must run first: it wires up the ScrollRect, sets inertia
 * and the velocity threshold, and sizes the distance array. Each Update then recomputes every
 * skin's distance to the slider and the nearest index, which feeds the locked-mode clamp, drag
 * snapping, button moves and SSManager.SetSkinInformation. Drag, button and locked-reach flags are
 * shared state: StartDrag, EndDrag and the button methods set them, MoveToSkin eases the panel
 * toward a target each frame, and ReachedSkin clears them on arrival.
 */
using UnityEngine;
using UnityEngine.UI;
using QUADETRA.QUADETRAUtils;

public class SSSlider : MonoBehaviour
{
    /// <summary>
    /// A fraction of SS_screenWidth, or SS_screenHeight in vertical mode, used by OnFingerDown as
    /// the half-width of the tap band.
    /// </summary>
    private float SSSlider_ClickabilityZonePercentage;
    /// <summary>
    /// In locked mode, the content may not scroll past this skin. It is set to one past the nearest
    /// skin while that skin is unlocked, or to the target passed to ForceMoveToSkin.
    /// </summary>
    private int SSSlider_LockedSkinIndex;
    private bool SSSlider_CantMove;
    private bool SSSlider_TryingToReachLocked;
    private bool SSSlider_MovinToSkin;

    /// <summary>
    /// Multiplied by Time.deltaTime to form the Lerp factor; for example, 10 at 60 fps moves about
    /// a sixth of the remaining gap each frame.
    /// </summary>
    private int SSSlider_LerpSpeed;
    /// <summary>
    /// In free drag, a scroll speed at or above this keeps MoveToSkin from easing, except at either
    /// end or on a ComingSoon skin.
    /// </summary>
    private int SSSlider_VelocityThreshold;

    private SSManager.SSDragType SSSlider_DragType;

    [HideInInspector]
    public enum SSSlider_PlaneTypes
    {
        Horizontal,
        Vertical
    };
    public SSSlider_PlaneTypes SSSlider_PlaneType;

    private bool SSSlider_LockedMode;
    private ScrollRect SSSlider_ScrollRect;
    private RectTransform SSSlider_ScrollPanel;

    private bool SSSlider_isClick;
    /// <summary>
    /// SSSlider_isDragging is true only between StartDrag and EndDrag. SSSlider_inDrag stays set
    /// after release until ReachedSkin or a button clears it, and CheckDrag snaps only in that gap
    /// after release.
    /// </summary>
    private bool SSSlider_isDragging;
    private bool SSSlider_inDrag;
    private bool SSSlider_doingRightButton;
    private bool SSSlider_doingLeftButton;

    /// <summary>
    /// The nearest index at drag start; constrained drag only ever targets this skin or one of its
    /// direct neighbours.
    /// </summary>
    private int SSSlider_CurrDragConstrainedSkinIndex;
    private int SSSlider_NextRightSkinIndex;
    private int SSSlider_NextLeftSkinIndex;

    public int SSSlider_MinSkinIndex;
    private int SSSlider_MinSkinIndexDragConstrained;

    public float SSSlider_MinDistance;
    public float SSSlider_MaxDistance;
    /// <summary>
    /// One entry per skin, measured along the plane's axis from the slider's world position.
    /// </summary>
    public float[] SSSlider_Distance;

    #region METHODS
    #region INIT SSSLIDER
    /// <summary>
    /// Call before the first Update, because SetClosestSkin writes into SSSlider_Distance, which is
    /// sized here from skinsOrder.Count.
    /// </summary>
    public void InitSSSlider(SSSlider_PlaneTypes planeType, RectTransform scrollPanel, int lerpSpeed, SSManager.SSIntertiaType intertiaType, bool lockedMode, SSManager.SSDragType dragType, float clickZonePer, SSManager.SSVelocityThreshold velocityThreshold)
    {
        // Requires a ScrollRect on the same GameObject.
        SSSlider_ScrollRect = GetComponent<ScrollRect>();
        SSSlider_ScrollPanel = scrollPanel;
        SSSlider_ScrollRect.content = SSSlider_ScrollPanel;
        // Horizontal scrolling is used in both planes: vertical mode rotates the rect by 90
        // degrees instead, and the rest of the class moves only anchoredPosition.x.
        SSSlider_ScrollRect.horizontal = true;

        if (planeType == SSSlider_PlaneTypes.Horizontal)
        {
            SSSlider_PlaneType = SSSlider_PlaneTypes.Horizontal;
        }

        if (planeType == SSSlider_PlaneTypes.Vertical)
        {
            SSSlider_PlaneType = SSSlider_PlaneTypes.Vertical;
            SSSlider_ScrollRect.GetComponent<RectTransform>().localRotation = Quaternion.Euler(0f, 0f, 90f);
        }

        SSSlider_LerpSpeed = lerpSpeed;
        SSSlider_DragType = dragType;
        // SetClosestSkin fills this from skinsOrder but indexes it up to SS_SkinsIndex.Length, so
        // the two counts must match.
        SSSlider_Distance = new float[SingletonGO<SSManager>.Instance.skinsOrder.Count];
        SSSlider_LockedMode = lockedMode;
        SSSlider_ClickabilityZonePercentage = clickZonePer;

        // SetInteria writes to SSSlider_ScrollRect, so it must run after the ScrollRect is fetched
        // above.
        SetInteria(intertiaType);
        SetVelocityThreshold(velocityThreshold);
    }

    private void SetVelocityThreshold(SSManager.SSVelocityThreshold velocityThresholdType)
    {
        switch (velocityThresholdType)
        {
            case SSManager.SSVelocityThreshold.LowSpeed:
                SSSlider_VelocityThreshold = 300;
                break;
            case SSManager.SSVelocityThreshold.MediumSpeed:
                SSSlider_VelocityThreshold = 700;
                break;
            case SSManager.SSVelocityThreshold.HighSpeed:
                SSSlider_VelocityThreshold = 1200;
                break;
        }
    }

    /// <summary>
    /// ScrollRect scales its velocity by decelerationRate raised to deltaTime, so Low (0.025) stops
    /// the content sooner than High (0.1).
    /// </summary>
    private void SetInteria(SSManager.SSIntertiaType intertiaType)
    {
        switch (intertiaType)
        {
            case SSManager.SSIntertiaType.None:
                SSSlider_ScrollRect.inertia = false;
                break;
            case SSManager.SSIntertiaType.Low:
                SSSlider_ScrollRect.inertia = true;
                SSSlider_ScrollRect.decelerationRate = 0.025f;
                break;
            case SSManager.SSIntertiaType.Medium:
                SSSlider_ScrollRect.inertia = true;
                SSSlider_ScrollRect.decelerationRate = 0.05f;
                break;
            case SSManager.SSIntertiaType.High:
                SSSlider_ScrollRect.inertia = true;
                SSSlider_ScrollRect.decelerationRate = 0.1f;
                break;
        }
    }

    /// <summary>
    /// CheckLockedSkin runs before SetClosestSkin, so it sees the previous frame's nearest index.
    /// </summary>
    void Update()
    {
        CheckLockedSkin();

        SetClosestSkin();
        CheckDrag();

        CheckRightButton();
        CheckLeftButton();
        SingletonGO<SSManager>.Instance.SetSkinInformation(SSSlider_MinSkinIndex);
    }

    /// <summary>
    /// In locked mode, an unlocked nearest skin moves the barrier to the next index. When the
    /// nearest skin is locked, the content is pinned so it cannot scroll past the barrier skin, and
    /// inertia is turned off.
    /// </summary>
    public void CheckLockedSkin()
    {
        if (SSSlider_LockedMode)
        {
            // When the nearest skin is an AchievementItem or IAPItem, the barrier is neither moved
            // nor enforced.
            if (SingletonGO<SSManager>.Instance.skinsOrder[SSSlider_MinSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.AchievementItem ||
                SingletonGO<SSManager>.Instance.skinsOrder[SSSlider_MinSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.IAPItem)
            {
                return;
            }
            else
            {
                SSSlider_CantMove = SingletonGO<SSManager>.Instance.isSkinLocked(SSSlider_MinSkinIndex);
                if (SSSlider_CantMove)
                {
                    // A skin is centered when the content sits at minus that skin's local x, so a
                    // smaller value means the view has moved toward later skins. Example: with the
                    // barrier skin at x 800, any content x below -800 is set back to -800.
                    if (SSSlider_ScrollPanel.anchoredPosition.x < -SingletonGO<SSManager>.Instance.SS_SkinsIndex[SSSlider_LockedSkinIndex].localPosition.x)
                    {
                        SSSlider_TryingToReachLocked = true;
                        SSSlider_ScrollRect.inertia = false;
                        SSSlider_ScrollPanel.anchoredPosition = new Vector2(-SingletonGO<SSManager>.Instance.SS_SkinsIndex[SSSlider_LockedSkinIndex].localPosition.x, SSSlider_ScrollPanel.anchoredPosition.y);
                    }
                }
                else
                {
                    // Inertia is switched back on here whatever inertia type was passed to
                    // InitSSSlider.
                    if (!SSSlider_ScrollRect.inertia)
                    {
                        SSSlider_ScrollRect.inertia = true;
                    }

                    if (SSSlider_TryingToReachLocked)
                    {
                        SSSlider_TryingToReachLocked = false;
                    }

                    // Example: if the nearest skin 4 is unlocked, the barrier becomes 5, so skin 5
                    // can be reached and checked next.
                    SSSlider_LockedSkinIndex = SSSlider_MinSkinIndex + 1;
                }
            }
        }
    }

    /// <summary>
    /// After release, snaps to the nearest skin in free mode or to the constrained pick; a
    /// ComingSoon target is swapped for the skin just before it.
    /// </summary>
    private void CheckDrag()
    {
        if (!SSSlider_isDragging && SSSlider_inDrag)
        {
            RectTransform targetRectTransform = null;

            // CONSTRAINED DRAG
            if (SSSlider_DragType == SSManager.SSDragType.Constrained)
            {
                if (SingletonGO<SSManager>.Instance.skinsOrder[SSSlider_MinSkinIndexDragConstrained].skinInfo.skinType == SSSkin.SSSkinType.ComingSoon)
                {
                    targetRectTransform = SingletonGO<SSManager>.Instance.SS_SkinsIndex[SSSlider_MinSkinIndexDragConstrained - 1];
                }
                else
                {
                    targetRectTransform = SingletonGO<SSManager>.Instance.SS_SkinsIndex[SSSlider_MinSkinIndexDragConstrained];
                }
            }

            // FREE DRAG
            if (SSSlider_DragType == SSManager.SSDragType.Free)
            {
                if (SingletonGO<SSManager>.Instance.skinsOrder[SSSlider_MinSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.ComingSoon)
                {
                    targetRectTransform = SingletonGO<SSManager>.Instance.SS_SkinsIndex[SSSlider_MinSkinIndex - 1];
                }
                else
                {
                    targetRectTransform = SingletonGO<SSManager>.Instance.SS_SkinsIndex[SSSlider_MinSkinIndex];
                }
            }

            if (targetRectTransform != null)
            {
                // Targeting minus the skin's anchored x centers that skin.
                MoveToSkin(targetRectTransform, -targetRectTransform.anchoredPosition.x);
            }
        }
    }

    /// <summary>
    /// Chooses between the drag's start skin and one neighbour. At the first or last skin only one
    /// neighbour exists, and it wins once its distance falls to SS_SkinDistance or below; for
    /// example, with 400 and Distance[1] at 350, the target is 1. In the middle, the nearer
    /// neighbour always wins, with ties going right, so a released drag moves at least one skin.
    /// </summary>
    private void SetConstrainedDraggingClosestSkin() // Constrained Drag "look-to-sides"
    {
        if (SSSlider_isDragging)
        {
            if (SSSlider_CurrDragConstrainedSkinIndex == 0)
            {
                if (SSSlider_Distance[SSSlider_CurrDragConstrainedSkinIndex + 1] > SingletonGO<SSManager>.Instance.SS_SkinDistance) // Initial Skin
                {
                    SSSlider_MinSkinIndexDragConstrained = SSSlider_CurrDragConstrainedSkinIndex;
                }
                else // Next Skin
                {
                    SSSlider_MinSkinIndexDragConstrained = SSSlider_CurrDragConstrainedSkinIndex + 1;
                }
            }
            else if (SSSlider_CurrDragConstrainedSkinIndex == SingletonGO<SSManager>.Instance.SS_SkinsIndex.Length - 1)
            {
                if (SSSlider_Distance[SSSlider_CurrDragConstrainedSkinIndex - 1] > SingletonGO<SSManager>.Instance.SS_SkinDistance) // Initial Skin
                {
                    SSSlider_MinSkinIndexDragConstrained = SSSlider_CurrDragConstrainedSkinIndex;
                }
                else // Next Skin
                {
                    SSSlider_MinSkinIndexDragConstrained = SSSlider_CurrDragConstrainedSkinIndex - 1;
                }
            }
            else
            {
                // While locked mode is pinning the content, the nearest skin is used instead of a
                // neighbour.
                if (SSSlider_TryingToReachLocked)
                {
                    SSSlider_MinSkinIndexDragConstrained = SSSlider_MinSkinIndex;
                    return;
                }

                float leftSkinDist = SSSlider_Distance[SSSlider_CurrDragConstrainedSkinIndex - 1];
                float rightSkinDist = SSSlider_Distance[SSSlider_CurrDragConstrainedSkinIndex + 1];

                if (leftSkinDist < rightSkinDist)
                {
                    SSSlider_MinSkinIndexDragConstrained = SSSlider_CurrDragConstrainedSkinIndex - 1;
                }
                else
                {
                    SSSlider_MinSkinIndexDragConstrained = SSSlider_CurrDragConstrainedSkinIndex + 1;
                }
            }
        }
    }

    /// <summary>
    /// Nothing here clears the button flags, but CheckRightButton and CheckLeftButton stop moving
    /// while SSSlider_inDrag is true.
    /// </summary>
    public void StartDrag()
    {
        SSSlider_CurrDragConstrainedSkinIndex = SSSlider_MinSkinIndex;
        SSSlider_TryingToReachLocked = false;

        SSSlider_inDrag = true;
        SSSlider_isDragging = true;
    }

    public void EndDrag()
    {
        SSSlider_isDragging = false;
    }

    /// <summary>
    /// Only touch input is read; OnMoved cancels a click this sets.
    /// </summary>
    public void OnFingerDown()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            Vector3 pos = Camera.main.ScreenToWorldPoint(touch.position);

            if (SSSlider_PlaneType == SSSlider_PlaneTypes.Horizontal)
            {
                // Taps count as clicks only inside a band around the slider's center; for example,
                // with a 0.25 percentage and a 10 unit width, |x| from it must be under 2.5.
                if (Mathf.Abs(pos.x - transform.position.x) < SingletonGO<SSManager>.Instance.SS_screenWidth * SSSlider_ClickabilityZonePercentage)
                {
                    SSSlider_isClick = true;
                }
            }

            if (SSSlider_PlaneType == SSSlider_PlaneTypes.Vertical)
            {
                if (Mathf.Abs(pos.y - transform.position.y) < SingletonGO<SSManager>.Instance.SS_screenHeight * SSSlider_ClickabilityZonePercentage)
                {
                    SSSlider_isClick = true;
                }
            }
        }
    }

    public void OnMoved()
    {
        SSSlider_isClick = false;
    }

    public void OnClick()
    {
        if (SSSlider_isClick)
        {
            SSSlider_isClick = false;
        }
    }
    #endregion

    #region BUTTONS
    // RIGHT BUTTON
    public void DoRightButton()
	{
        // In locked mode, the right button does nothing while SSManager.isSkinLocked() reports
        // true, unless the nearest index is 0.
        if (SSSlider_MinSkinIndex != 0 && SSSlider_LockedMode && SingletonGO<SSManager>.Instance.isSkinLocked())
        {
            return;
        }

        // On the last skin there is no next skin to check; the right cap below keeps it.
        if (SSSlider_MinSkinIndex + 1 < SingletonGO<SSManager>.Instance.skinsOrder.Count && SingletonGO<SSManager>.Instance.skinsOrder[SSSlider_MinSkinIndex + 1].skinInfo.skinType == SSSkin.SSSkinType.ComingSoon)
        {
            return;
        }

        SSSlider_doingRightButton = true;
        SSSlider_doingLeftButton = false;
        // Clearing SSSlider_inDrag hands control from drag snapping to button moves, and each
        // button clears the other's flag, so only one mover targets the panel.
        SSSlider_inDrag = false;

        SSSlider_NextRightSkinIndex = SSSlider_MinSkinIndex + 1;

        if (SSSlider_NextRightSkinIndex > SingletonGO<SSManager>.Instance.SS_SkinsIndex.Length - 1)
        {
            SSSlider_NextRightSkinIndex = SingletonGO<SSManager>.Instance.SS_SkinsIndex.Length - 1; // right cap
        }
    }

    // LEFT BUTTON
    public void DoLeftButton()
	{
        // Unlike DoRightButton, there is no locked or ComingSoon check; the locked-mode clamp only
        // stops movement toward later skins.
        SSSlider_doingLeftButton = true;
        SSSlider_doingRightButton = false;
        SSSlider_inDrag = false;

        SSSlider_NextLeftSkinIndex = SSSlider_MinSkinIndex - 1;

        if (SSSlider_NextLeftSkinIndex < 0)
        {
            SSSlider_NextLeftSkinIndex = 0; // left cap
        }
    }

    /// <summary>
    /// Runs every frame until ReachedSkin clears the flag, easing one step closer on each call.
    /// </summary>
    private void CheckRightButton()
    {
        if (SSSlider_doingRightButton)
        {
            if (!SSSlider_inDrag)
            {
                RectTransform targetRectTransform = SingletonGO<SSManager>.Instance.SS_SkinsIndex[SSSlider_NextRightSkinIndex];
				MoveToSkin(targetRectTransform, -targetRectTransform.anchoredPosition.x);
            }
        }
    }

    private void CheckLeftButton()
    {
        if (SSSlider_doingLeftButton)
        {
            if (!SSSlider_inDrag)
            {
                RectTransform targetRectTransform = SingletonGO<SSManager>.Instance.SS_SkinsIndex[SSSlider_NextLeftSkinIndex];
				MoveToSkin(targetRectTransform, -targetRectTransform.anchoredPosition.x);
            }
        }
    }
    #endregion

    /// <summary>
    /// On equal distances the later index wins, because the loop keeps overwriting; for example,
    /// two skins both at 200 give the higher index.
    /// </summary>
    private void SetClosestSkin()
    {
        for (int i = 0; i < SingletonGO<SSManager>.Instance.skinsOrder.Count; i++)
        {
            if (SSSlider_PlaneType == SSSlider_PlaneTypes.Horizontal)
            {
                SSSlider_Distance[i] = Mathf.Abs(transform.position.x - SingletonGO<SSManager>.Instance.SS_SkinsIndex[i].position.x);
            }

            if (SSSlider_PlaneType == SSSlider_PlaneTypes.Vertical)
            {
                SSSlider_Distance[i] = Mathf.Abs(transform.position.y - SingletonGO<SSManager>.Instance.SS_SkinsIndex[i].position.y);
            }
        }

        SSSlider_MinDistance = Mathf.Min(SSSlider_Distance);

        // Exact float equality works here because SSSlider_MinDistance is taken from these same
        // array values.
        for (int a = 0; a < SingletonGO<SSManager>.Instance.SS_SkinsIndex.Length; a++)
        {
            if (SSSlider_MinDistance == SSSlider_Distance[a])
            {
                SSSlider_MinSkinIndex = a;
            }
        }

        // Constrained Drag
        if (SSSlider_DragType == SSManager.SSDragType.Constrained)
        {
            SetConstrainedDraggingClosestSkin();
        }
    }

    /// <summary>
    /// In free mode, a fast fling is left to inertia, and easing starts once speed drops under the
    /// threshold, except on the first, last or a ComingSoon skin, which ease at once. Constrained
    /// mode always eases. The arrival check below runs in every case.
    /// </summary>
    private void MoveToSkin(RectTransform targetRectTransform, float position)
    {
        if (SSSlider_DragType == SSManager.SSDragType.Free)
        {
            if (Mathf.Abs(SSSlider_ScrollRect.velocity.x) < SSSlider_VelocityThreshold)
            {
                LerpToSkin(position);
            }
            else
            {
                if (SSSlider_MinSkinIndex == 0 || 
                   SSSlider_MinSkinIndex == SingletonGO<SSManager>.Instance.SS_SkinsIndex.Length - 1 || 
                   SingletonGO<SSManager>.Instance.skinsOrder[SSSlider_MinSkinIndex].skinInfo.skinType == SSSkin.SSSkinType.ComingSoon)
                {
                    LerpToSkin(position);
                }
            }
        }
        else if (SSSlider_DragType == SSManager.SSDragType.Constrained)
        {
            LerpToSkin(position);
        }

        if (SSSlider_PlaneType == SSSlider_PlaneTypes.Horizontal)
        {
            // Arrival means the target is within 1 unit of the slider's center and moving under 10
            // units per second; vertical mode checks y position but x velocity, because the content
            // still scrolls along x.
            if (Mathf.Abs(targetRectTransform.position.x - transform.position.x) < 1f)
            {
                if (Mathf.Abs(SSSlider_ScrollRect.velocity.x) < 10f)
                {
                    ReachedSkin();
                }
            }
        }

        if (SSSlider_PlaneType == SSSlider_PlaneTypes.Vertical)
        {
			if (Mathf.Abs(targetRectTransform.position.y - transform.position.y) < 1f)
			{
				if (Mathf.Abs(SSSlider_ScrollRect.velocity.x) < 10f)
				{
					ReachedSkin();
				}
			}
        }
    }

    private void LerpToSkin(float targetPos)
    {
        // Zeroing velocity on every step keeps inertia from working against the ease.
        SSSlider_ScrollRect.velocity = Vector2.zero;

		// Example: with deltaTime 0.02 and speed 10, t is 0.2, so a panel at -100 heading to -500
		// moves to -180. Mathf.Lerp clamps t, so a factor of 1 or more jumps straight to the
		// target.
		float newPosition = Mathf.Lerp(SSSlider_ScrollPanel.anchoredPosition.x, targetPos, Time.deltaTime * SSSlider_LerpSpeed);
		SSSlider_ScrollPanel.anchoredPosition = new Vector3(newPosition, SSSlider_ScrollPanel.anchoredPosition.y, 0f);
    }

    private void ReachedSkin()
    {
        Debug.Log("REACHED SKIN!");

        // Clearing every flag stops the drag and button moves until the next drag or button press.
        SSSlider_inDrag = false;
        SSSlider_doingLeftButton = false;
        SSSlider_doingRightButton = false;
        SSSlider_TryingToReachLocked = false;
    }

    /// <summary>
    /// Jumps at once, without easing. In locked mode, the mode is switched off and the barrier set
    /// to the target; while it is off, CheckLockedSkin does nothing, so the jump is not clamped
    /// before the mode returns 0.1 seconds later.
    /// </summary>
    public void ForceMoveToSkin(int skinIndex)
    {
        if (SSSlider_LockedMode)
        {
            SSSlider_LockedMode = false;
            SSSlider_LockedSkinIndex = skinIndex;
            // Invoke finds the method by its name string, so renaming ForceLockedMode breaks this
            // call without a compile error.
            Invoke("ForceLockedMode", 0.1f);
        }       

        float newPosition = -1f * SingletonGO<SSManager>.Instance.SS_SkinsIndex[skinIndex].anchoredPosition.x;
        SSSlider_ScrollPanel.anchoredPosition = new Vector2(newPosition, SSSlider_ScrollPanel.anchoredPosition.y);
    }

    private void ForceLockedMode()
    {
        SSSlider_LockedMode = true;
    }
    #endregion
}
