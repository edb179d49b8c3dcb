// Stand-in for the NGUI widgets the scripts use (outside code). There is no renderer: a label
// writes its new text to the console, and a click is the OnClick message sent to a UIButton.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    private string m_szText;

    public string text
    {
        get => m_szText;
        set
        {
            if (value != m_szText)
                Console.WriteLine("[" + name + "] " + value);
            m_szText = value;
        }
    }
}

public class UITexture : MonoBehaviour { }

public class UIProgressBar : MonoBehaviour
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

    public FillDirection fillDirection;
    public float value;
}

public class UI2DSprite : MonoBehaviour
{
    public Sprite nextSprite;
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick() => EventDelegate.Execute(onClick);
}

public class EventDelegate
{
    public delegate void Callback();

    public class Parameter
    {
        public UnityEngine.Object obj;
        public Type expectedType;
    }

    private readonly Callback m_pCallback;

    public EventDelegate(Callback call) { m_pCallback = call; }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate pDelegate = new EventDelegate(callback);
        list.Add(pDelegate);
        return pDelegate;
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate pDelegate in list.ToArray())
            pDelegate.m_pCallback();
    }
}

public static class NGUITools
{
    /// <summary>A new child object of parent, holding a new T.</summary>
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        GameObject pChild = new GameObject(typeof(T).Name);
        pChild.transform.parent = parent.transform;
        return pChild.AddComponent<T>();
    }
}

public static class NGUIDebug
{
    public static void Log(params object[] objs) => Console.WriteLine("[NGUIDebug] " + string.Join(", ", objs));
}
