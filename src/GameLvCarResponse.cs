/*
 * Holds one car's record on a game level, with carId, clear and bestScore starting at -1, and
 * renders itself as indented JSON through JsonUtility.
 */
using System;
using UnityEngine;

[Serializable]
public class GameLvCarResponse
{
    public long bestGold;

    public int carId = -1;

    public int clear = -1;

    public int bestScore = -1;

    public string ToJson()
    {
        return JsonUtility.ToJson(this, true);
    }
}
