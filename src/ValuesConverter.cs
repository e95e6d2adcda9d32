/*
 * Builds the "Level_world_level" names used inside save keys, either from two ints or from a pair
 * whose Key is the world and Value the level, and maps beam colours to Unity colours.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ValuesConverter {

    public static string LevelName(int world, int level) {
        return "Level_" + world + "_" + level;
    }

    public static string LevelName(KeyValuePair<int, int> level) {
        return "Level_" + level.Key + "_" + level.Value;
    }

    public static Color GetColour(BeamColor beamColour) {
        switch (beamColour) {
            case BeamColor.COLOR1: return Color.yellow;
            case BeamColor.COLOR2: return Color.green;
            // Any beam colour other than COLOR1 and COLOR2 maps to white.
            default: return Color.white;
        }
    }
}
