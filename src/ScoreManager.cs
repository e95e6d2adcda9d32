using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The levels' scores, worked out from the stars and the time saved for each level and kept once
/// read: a star is worth STAR_SCORE, and each second under TIME_BONUS_SECONDS adds one point.
/// </summary>
public class ScoreManager : NonScriptableSingleton<ScoreManager>
{
    const int STAR_SCORE = 1000;
    const int TIME_BONUS_SECONDS = 300;

    private Dictionary<KeyValuePair<int, int>, int> _scores = new Dictionary<KeyValuePair<int, int>, int>();

    public int GetScore(int world, int level)
    {
        KeyValuePair<int, int> key = new KeyValuePair<int, int>(world, level);
        if (!_scores.ContainsKey(key))
            _scores[key] = SaveManager.GetStarsForLevel(world, level) * STAR_SCORE
                + Mathf.Max(0, TIME_BONUS_SECONDS - Mathf.RoundToInt(SaveManager.GetTimeForLevel(world, level)));
        return _scores[key];
    }

    /// <summary>
    /// Forgets the kept scores, so they are read again from the saves.
    /// </summary>
    public void ResetScore()
    {
        _scores.Clear();
    }
}
