using UnityEngine;
using UnityEngine.UI;
//=============================================================================
//=============================================================================
public class TreasureChestUtil
{

	/// <summary>
	/// 通常宝箱ID判定
	/// </summary>
	/// <returns> 通常宝箱の場合 true、それ以外は false </returns>
	/// <param name="treasureChestId"> TreasureChestRootのid </param>
	public static bool IsNormalTreasureChestId(int treasureChestId)
	{
		// Ranges 1–99 are normal, 100–199 gold and 201–299 big; 0, 200, negative ids and ids of
		// 300 or more match none of them.
		if(1 <= treasureChestId && treasureChestId <= 99)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 金宝箱ID判定
	/// </summary>
	/// <returns> 金宝箱の場合 true、それ以外は false </returns>
	/// <param name="treasureChestId"> TreasureChestRootのid </param>
	public static bool IsGoldTreasureChestId(int treasureChestId)
	{
		if(100 <= treasureChestId && treasureChestId <= 199)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 大宝箱ID判定(ビッグチェストではない)
	/// </summary>
	/// <returns> 大宝箱の場合 true、それ以外は false </returns>
	/// <param name="treasureChestId"> TreasureChestRootのid </param>
	public static bool IsBigTreasureChestId(int treasureChestId)
	{
		if(201 <= treasureChestId && treasureChestId <= 299)
		{
			return true;
		}
		return false;
	}

}
