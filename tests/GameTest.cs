using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test starts on a fresh engine, with the game's and the plug-ins' static state as at start,
/// and ends with no error logged (exceptions in Update and coroutines are logged, not thrown).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Reset();
        foreach (Type t in StaticTypes())
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            if (t.TypeInitializer != null)
                RunTypeInitializer(t.TypeInitializer);
        }
    }

    public void Dispose()
    {
        Assert.Empty(EngineHost.errors);
    }

    static IEnumerable<Type> StaticTypes()
    {
        var types = new HashSet<Type>();
        foreach (Assembly a in new[] { typeof(PopupManager).Assembly, typeof(NerdFlurry).Assembly })
            foreach (Type t in a.GetTypes().Where(t => !t.IsDefined(typeof(CompilerGeneratedAttribute))))
                for (Type b = t; b != null && b.Assembly == a; b = b.BaseType)
                    if (!b.ContainsGenericParameters)
                        types.Add(b);
        return types;
    }

    /// <summary>
    /// Runs the static initializer again: ConstructorInfo.Invoke no longer does once the type is
    /// initialized, so the call goes through IL.
    /// </summary>
    static void RunTypeInitializer(ConstructorInfo cctor)
    {
        var method = new DynamicMethod("cctor", null, Type.EmptyTypes, cctor.DeclaringType, true);
        ILGenerator il = method.GetILGenerator();
        il.Emit(OpCodes.Call, cctor);
        il.Emit(OpCodes.Ret);
        method.Invoke(null, null);
    }
}

/// <summary>
/// Builds prefabs and scene objects in code, as the host's part does.
/// </summary>
public static class Build
{
    public static T Popup<T>(PopupTypes type) where T : PopupBase
    {
        return EngineHost.Prefab("Prefabs/Popups/" + type).AddComponent<T>();
    }

    public static GameObject Child(Component parent, string name)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    public static TextMesh Text(Component parent, string name)
    {
        return Child(parent, name).AddComponent<TextMesh>();
    }

    /// <summary>
    /// A button that sends invokeOnUp to the popup (or other target) when tapped.
    /// </summary>
    public static GolButton Button(Component target, string invokeOnUp)
    {
        return Button<GolButton>(Child(target, invokeOnUp), target, invokeOnUp);
    }

    /// <summary>
    /// Makes go a button of that kind; without a target, the code that makes it sets one.
    /// </summary>
    public static T Button<T>(GameObject go, Component target, string invokeOnUp) where T : GolButton
    {
        Child(go.transform, "button_body");
        Child(go.transform, "button_body_ON");
        go.AddComponent<BoxCollider>();
        T button = go.AddComponent<T>();
        button.target = target?.gameObject;
        button.invokeOnDown = "";
        button.invokeOnUp = invokeOnUp;
        return button;
    }

    /// <summary>
    /// Taps a button as the input does: down, then up.
    /// </summary>
    public static void Tap(GolButton button)
    {
        button.OnTouchDown();
        button.OnTouchUp();
    }

    /// <summary>
    /// Taps the button under target that sends handler.
    /// </summary>
    public static void Tap(Component target, string handler)
    {
        Tap(target.GetComponentsInChildren<GolButton>().First(b => b.invokeOnUp == handler));
    }

    public static AnimationProxy Anim(Component parent, params string[] clips)
    {
        Animation animation = Child(parent, "anim").AddComponent<Animation>();
        foreach (string clip in clips)
            animation.AddClip(new AnimationClip { length = 1f }, clip);
        return animation.gameObject.AddComponent<AnimationProxy>();
    }

    /// <summary>
    /// A finger at the point seen through the main camera, for a frame.
    /// </summary>
    public static void Touch(Vector3 point, TouchPhase phase)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(point);
        EngineHost.Touch(new Vector2(screen.x, screen.y), phase);
        EngineHost.Frame();
    }

    /// <summary>
    /// A finger put down on the first point, moved through the others and lifted: a tap when
    /// there is one point.
    /// </summary>
    public static void Drag(params Vector3[] points)
    {
        Touch(points[0], TouchPhase.Began);
        foreach (Vector3 point in points.Skip(1))
            Touch(point, TouchPhase.Moved);
        Touch(points[points.Length - 1], TouchPhase.Ended);
    }

    /// <summary>
    /// Whether a halo quad (of that size, if given) is shown around the point.
    /// </summary>
    public static bool HaloAt(Vector3 point, float size = -1f)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(MeshFilter)).Cast<MeshFilter>().Any(f => f.gameObject.activeInHierarchy && f.mesh.vertexCount == 4
            && (size < 0f || Mathf.Abs(f.mesh.vertices.Max(v => v.x) - f.mesh.vertices.Min(v => v.x) - size) < 0.01f)
            && (f.transform.position + f.mesh.vertices.Aggregate((a, b) => a + b) / 4f - point).sqrMagnitude < 0.01f);
    }
}
