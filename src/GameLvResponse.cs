/*
 * Describes one game level with its clear value and per-car records. The id and clear value start
 * at -1, and the car list starts empty. ToJson renders the object as indented JSON through
 * JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameLvResponse
{
    public int gameLvId;

    public int clear;

    public List<GameLvCarResponse> gameLvCars;

    public GameLvResponse()
    {
        this.gameLvId = -1;
        this.clear = -1;
        // After construction this is an empty list, not null.
        this.gameLvCars = new List<GameLvCarResponse>();
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this, true);
    }
}
