/*
 * Shows loading progress by freezing the Progress animation at the point set by SetProgress.
 */
using System;
using UnityEngine;

public class LoadingPopup : PopupBase
{
	public Animation animModel;

	public void SetProgress(float rate)
	{
		// rate scales the clip length, so a rate of 0.5 on a 2-second clip holds the frame at 1
		// second; speed 0 keeps the frame still.
		float time = animModel["Progress"].length * rate;
		animModel["Progress"].enabled = true;
		animModel["Progress"].time = time;
		animModel["Progress"].speed = 0f;
		animModel.Blend("Progress");
	}
}
