/*
 * Describes one tutorial tip: its text, a control to click, an object to highlight, a wait time
 * and whether the tip is clickable. The target and highlight can each be a name, looked up with
 * GameObject.Find on every call, or a direct GameObject reference. A name set for either takes
 * precedence over the reference. Constructors that take a target GameObject also use it as the
 * highlight, except the one that is given a highlight name.
 */
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class TipObject
{
    /// <summary>
    /// Read-only and false unless a constructor sets it. The two constructors that take a
    /// GameObject target without a flag set it to true.
    /// </summary>
    private readonly bool isClickableFlag;
    private string helpText;
    private string targetObject;
    private string highlightingObject;
    /// <summary>
    /// Seconds to wait before the tip. It is 0 unless given, and it can be changed later through
    /// setTipAwaiting.
    /// </summary>
    private float tipSleep;
    private readonly GameObject targetGameObject;
    private readonly GameObject highlitedGameObject;

    public TipObject(string text, string highlightingObject)
    {
        helpText = text;
        this.highlightingObject = highlightingObject;
    }

    public TipObject(string text, GameObject targetGameObject)
    {
        helpText = text;
        this.targetGameObject = targetGameObject;
        this.highlitedGameObject = targetGameObject;
        isClickableFlag = true;
    }

    public TipObject(string text, GameObject targetGameObject, float tipSleep)
    {
        helpText = text;
        this.targetGameObject = targetGameObject;
        this.highlitedGameObject = targetGameObject;
        this.tipSleep = tipSleep;
        isClickableFlag = true;
    }

    public TipObject(string text, GameObject targetGameObject, bool isClickableFlag)
    {
        helpText = text;
        this.targetGameObject = targetGameObject;
        this.isClickableFlag = isClickableFlag;
        this.highlitedGameObject = targetGameObject;
    }

    public TipObject(string text, string highlightingObject, bool isClickableFlag)
    {
        helpText = text;
        this.highlightingObject = highlightingObject;
        this.isClickableFlag = isClickableFlag;
    }

    public TipObject(string text, string targetObject, string highlightingObject)
    {
        helpText = text;
        this.targetObject = targetObject;
        this.highlightingObject = highlightingObject;
    }

    public TipObject(string text, string targetObject, string highlightingObject, bool isClickableFlag)
    {
        helpText = text;
        this.targetObject = targetObject;
        this.highlightingObject = highlightingObject;
        this.isClickableFlag = isClickableFlag;
    }

    /// <summary>
    /// The highlight is found by name, while clicks go to the given GameObject.
    /// </summary>
    public TipObject(string text, string highlightingObject, GameObject targetGameObject, bool isClickableFlag)
    {
        helpText = text;
        this.highlightingObject = highlightingObject;
        this.targetGameObject = targetGameObject;
        this.isClickableFlag = isClickableFlag;
    }

    public TipObject(string text, string targetObject, string highlightingObject, float tipSleep)
    {
        helpText = text;
        this.targetObject = targetObject;
        this.highlightingObject = highlightingObject;
        this.tipSleep = tipSleep;
    }

    public TipObject(string text, string targetObject, string highlightingObject, float tipSleep, bool isClickableFlag)
    {
        helpText = text;
        this.targetObject = targetObject;
        this.highlightingObject = highlightingObject;
        this.tipSleep = tipSleep;
        this.isClickableFlag = isClickableFlag;
    }

    public bool isClickable()
    {
        return isClickableFlag;
    }

    public float getTipAwaiting()
    {
        return tipSleep;
    }

    public void setTipAwaiting(float time)
    {
        tipSleep = time;
    }

    public string getText()
    {
        return helpText;
    }

    /// <summary>
    /// A name set through the constructor or setTargetObject is looked up each time, so it returns
    /// the object currently in the scene.
    /// </summary>
    public GameObject getTargetObject()
    {
        if (targetObject != null)
        {
            return GameObject.Find(targetObject);
        }

        return targetGameObject;
    }

    public GameObject getHighlightingObject()
    {
        if (highlightingObject != null)
        {
            return GameObject.Find(highlightingObject);
        }

        return highlitedGameObject;
    }

    public void setText(string helpText)
    {
        this.helpText = helpText;
    }

    public void setTargetObject(string targetObject)
    {
        this.targetObject = targetObject;
    }

    public void setHighlightingObject(string highlightingObject)
    {
        this.highlightingObject = highlightingObject;
    }

    /// <summary>
    /// The button on a direct target is always invoked, whatever the flag. A named target is
    /// clicked only when the tip is clickable, and both are invoked when both are set.
    /// </summary>
    public void click()
    {
        if (targetGameObject != null)
        {
            targetGameObject.GetComponent<Button>().onClick.Invoke();
        }

        if (!isClickableFlag)
        {
            return;
        }

        if (targetObject != null)
        {
            GameObject.Find(targetObject).GetComponent<Button>().onClick.Invoke();
        }
    }
}
