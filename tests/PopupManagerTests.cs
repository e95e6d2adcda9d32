/*
 * Checks how PopupManager stacks popups. Each shown popup becomes current and disables the
 * colliders of those below it, and hiding one re-enables the next one's colliders. An animated
 * hide keeps isFaiding set until its fade ends and then destroys the popup. Loading a level scene
 * through SceneLoader closes every popup left.
 */
using UnityEngine;
using Xunit;

public class PopupManagerTests : GameTest
{
    [Fact]
    public void StackStopsTheLowerPopupsAndASceneLoadClosesAll()
    {
        Build.Button(Build.Popup<FailPopup>(PopupTypes.FAIL), "OnOK");
        Build.Button(Build.Popup<LoadingWheelPopup>(PopupTypes.LOADING_WHEEL), "OnClose");
        PopupManager pm = PopupManager.instance;

        PopupBase fail = pm.ShowPopup(PopupTypes.FAIL, false);
        PopupBase wheel = pm.ShowPopup(PopupTypes.LOADING_WHEEL, false);
        Assert.Same(wheel, pm.currentPopup);
        Assert.Equal(new Vector3(0f, 440f, 0f), wheel.transform.position);
        Assert.False(fail.GetComponentInChildren<Collider>().enabled);
        // A third popup stops both; closing it gives each its buttons back.
        pm.HidePopup(pm.ShowPopup(PopupTypes.LOADING_WHEEL, false), false);
        Assert.True(wheel.GetComponentInChildren<Collider>().enabled);

        pm.HidePopup(wheel, true);
        Assert.Same(fail, pm.currentPopup);
        Assert.True(fail.GetComponentInChildren<Collider>().enabled);
        Assert.True(pm.isFaiding);
        EngineHost.RunFor(1f);
        Assert.False(pm.isFaiding);
        // Unity's overloaded == reports a destroyed object as null, which is why == is used rather
        // than Assert.Null.
        Assert.True(wheel == null);

        pm.ShowPopup(PopupTypes.LOADING_WHEEL, false);
        Scenes.Register();
        SceneLoader.LoadScene(SceneType.LEVEL);
        EngineHost.Frame();
        Assert.False(pm.isPopup);
        Assert.True(fail == null);
    }
}
