/*
 * Draws a horizontal bar by setting the width of a fill image in proportion to a value between 0
 * and MaxValue. Setting Value animates the width in fixed physics steps through a coroutine, and
 * setValueNoTween jumps straight to the width and recolours the fill. Both paths share progValue,
 * progSize and the running coroutine handle, and each stops that coroutine before writing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIProgressBar : MonoBehaviour
{
    public Image imgFill;
    private RectTransform valueTransform;
    private Coroutine co;
    private float maxSize;
    private float changeSpeed;
    /// <summary>
    /// Seconds a change across the full bar width takes; shorter changes take proportionally less.
    /// </summary>
    public float maxDuration = 0.7f;
    private float maxValue_ = 1;

    private float progValue;
    private float progSize;

    void Awake()
    {
        valueTransform = imgFill.rectTransform;
        // The fill's starting width is taken as the full-bar width.
        maxSize = imgFill.rectTransform.sizeDelta.x;
        // Constant speed in width units per second; for example, a 200 wide fill and 0.7 seconds
        // give about 285.7 per second.
        changeSpeed = maxSize / maxDuration;
        // progSize is still 0 here unless already set, so the bar starts empty.
        valueTransform.sizeDelta = new Vector2(progSize, valueTransform.sizeDelta.y);
    }

    public float MaxValue
    {
        get
        {
            return maxValue_;
        }
        set
        {
            // The shown width is not rescaled here; it changes only on the next value set.
            maxValue_ = value;
        }
    }

    public float Value
    {
        get
        {
            return progValue;
        }
        set
        {
            float shownSize = valueTransform.sizeDelta.x;
            
            progValue = Mathf.Clamp(value, 0, maxValue_);
            progSize = valueToSize(progValue);			
			
            // The change test compares the new width with the width shown, not values, so a new
            // value that maps to the shown width starts no animation.
            if (!XUtils.Tools.FloatEqual(progSize, shownSize, 0.0001f))
            {
                if (co != null)
                {
                    StopCoroutine(co);
                }

                // On an inactive object no animation starts, so the shown width stays stale until
                // the next set.
                if (gameObject.activeInHierarchy)
                {
                    co = StartCoroutine(CoChangeValue());
                }
            }
        }
    }

    IEnumerator CoChangeValue()
    {
        float cur = valueTransform.sizeDelta.x;
        while (!XUtils.Tools.FloatEqual(cur, progSize, 0.0001f))
        {
            // Each physics step moves by speed times the fixed step, landing exactly on the
            // target.
            cur = Mathf.MoveTowards(cur, progSize, changeSpeed * Time.fixedDeltaTime);
            valueTransform.sizeDelta = new Vector2(cur, valueTransform.sizeDelta.y);
            yield return new WaitForFixedUpdate();
        }
    }

    private float valueToSize(float value)
    {
		
        // For example, maxSize 200 and maxValue 1 turn 0.25 into a width of 50.
        return maxSize * value / maxValue_;
    }
	
	public void setValueNoTween(float value, bool updateColor=false){
		
		if (co != null)
		{
			StopCoroutine(co);
		}
		progValue = Mathf.Clamp(value, 0, maxValue_);
        progSize = valueToSize(progValue);

		valueTransform.sizeDelta = new Vector2(progSize, valueTransform.sizeDelta.y);
		// Above half the fill turns green, above 0.3 orange, and otherwise red.
		var rate = progValue/maxValue_;
		if(rate>0.5f)
			imgFill.color = Color.green;
		else if(rate>0.3f)
			imgFill.color = new Color(1,0.5f,0f,1);
		else
			imgFill.color = Color.red;
	}
}
