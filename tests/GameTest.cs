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
/// Every test starts on a fresh engine, with the game's and the plug-ins' static state as at start.
/// </summary>
public abstract class GameTest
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
        GameObject b = Child(target, invokeOnUp);
        Child(b.transform, "button_body");
        Child(b.transform, "button_body_ON");
        b.AddComponent<BoxCollider>();
        GolButton button = b.AddComponent<GolButton>();
        button.target = target.gameObject;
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
}
