using System;
using UnityEngine;

public class WinPopup : PopupBase
{
    public void Splash()
    {
        throw new NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }

    public void SplashStar(int starIndex)
    {
        throw new NotImplementedException("Level core: beams, level objects' base, the level flow and the bud that ends a level");
    }
}
