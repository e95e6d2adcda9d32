/*
 * Lists the high scores for each world in one text mesh and moves the endGag marker below the last
 * row.
 */
using System.Text;
using UnityEngine;

public class LevelsPopup : PopupBase
{
	public Transform endGag;

	public TextMesh tMesh;

	public TextMesh tittleMesh;

	public override void BuildGUI()
	{
		tittleMesh.text = LocaleManager.GetText("HighScores");
		StringBuilder highScores = new StringBuilder();
		LevelStates[][] completedLevels = new LevelStates[GameConstants.WORLDS_COUNT][];
		int rows = 0;
		for (int i = 0; i < GameConstants.WORLDS_COUNT; i++)
		{
			completedLevels[i] = PlayerProfile.GetCompletedLevelsForWorld(i);
			// The listing stops at the first world with no completed levels, so later worlds are
			// not shown even if they have scores.
			if (completedLevels[i].Length == 0)
			{
				break;
			}
			highScores.Append(LocaleManager.GetText(string.Format("AchWorldCompleted{0}.title", i)) + "\n");
			rows++;
			for (int j = 0; j < completedLevels[i].Length; j++)
			{
				highScores.Append(string.Format("{0} {1}:  {2}\n", LocaleManager.GetText("LevelName"), j + 1, PlayerProfile.GetScoreForLevel(i, j)));
				rows++;
			}
			highScores.Append('\n');
		}
		tMesh.text = highScores.ToString();
		// Rows count one header per world plus one line per level, but not the blank separator
		// lines. A world with 3 completed levels gives 4 rows, so z = -92.8.
		endGag.localPosition = new Vector3(0f, 50f, -(23.2f * rows));
	}

	private void OnBack()
	{
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this, true);
	}
}
