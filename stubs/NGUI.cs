// Stand-in for the NGUI user interface library: widgets with a colour and an alpha, labels,
// 2D sprites, an eleven-step slider that calls its change callback, a grid that lays out its
// children, a scroll view, and the alpha tween. Only the members the game's scripts call.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha { get => color.a; set => color.a = value; }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
}

public class UISlider : MonoBehaviour
{
    int numberOfSteps = 11;
    /// <summary>What the scene points the slider's change at.</summary>
    public Action<UISlider> onChange;
    float current;

    /// <summary>As NGUI's slider does, hands its starting value to onChange once as it starts.</summary>
    void Start() => onChange?.Invoke(this);

    /// <summary>Kept on a step between 0 and 1; a new value calls onChange.</summary>
    public float value
    {
        get => current;
        set
        {
            float v = Math.Clamp(value, 0f, 1f);
            if (numberOfSteps > 1) v = (float)Math.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
            if (v == current) return;
            current = v;
            onChange?.Invoke(this);
        }
    }
}

public class UIGrid : MonoBehaviour
{
    public enum Sorting { Custom }

    public Sorting sorting;
    public bool repositionNow;
    const float cellHeight = 100;

    /// <summary>Lays the children out in a column, in their order.</summary>
    public void Reposition()
    {
        repositionNow = false;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localPosition = new Vector3(0, -i * cellHeight, 0);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition() => transform.localPosition = Vector3.zero;
}

public class TweenAlpha : MonoBehaviour
{
    float from, to, duration, elapsed;

    /// <summary>Fades the object's widget to alpha over duration seconds.</summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = go.GetComponent<TweenAlpha>() ?? go.AddComponent<TweenAlpha>();
        UIWidget widget = go.GetComponent<UIWidget>();
        tween.from = widget.alpha;
        tween.to = alpha;
        tween.duration = duration;
        tween.elapsed = 0;
        tween.enabled = true;
        if (duration <= 0) tween.Apply(1);
        return tween;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        Apply(elapsed / duration);
    }

    void Apply(float t)
    {
        GetComponent<UIWidget>().alpha = t >= 1 ? to : from + (to - from) * t;
        if (t >= 1) enabled = false;
    }
}
