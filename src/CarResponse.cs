/*
 * Holds one car's id and level, defaulting to id 0 at level 1, and renders itself as indented JSON
 * through JsonUtility.
 */
using UnityEngine;
using System;

[Serializable]
public class CarResponse 
{
	public int carId;
	public int carLv;

    public CarResponse()
    {
        this.carId = 0;
        this.carLv = 1;
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this, true);
    }
}
