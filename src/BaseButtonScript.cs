using UnityEngine;

/// <summary>
/// A button script: the scene wires the Button's onClick to ButtonClicked, and subclasses put their work
/// in ButtonClickAction.
/// </summary>
public class BaseButtonScript : MonoBehaviour
{
    public virtual void ButtonClicked()
    {
        ButtonClickAction();
    }

    protected virtual void ButtonClickAction()
    {
    }
}
