/*
 * Cell for one car in the ranking car pager. drawCarImage finds the ImageCar0 and ImageCar1
 * children of _objCar and gives each a sprite from RankingManage.LoadSpriteList.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ランキング使用車両セルクラス
/// </summary>
public class RankingCarCell : MonoBehaviour
{
    [SerializeField]
    private GameObject _objCar;
    private Image _imageCar0;
    private Image _imageCar1;

    public GameObject ObjCar { get { return _objCar; } }

    // 車両セルを描画(アセットから作成)
    public void drawCarCell(GarageData.CarInfo carInfo, RankingManage rankingMgr, GameObject parentObj)
    {
        // 車両画像の描画
        drawCarImage(carInfo.carData, rankingMgr);
    }

    public void drawCarImage(CarData.Data carData, RankingManage rankingMgr)
    {
        // 車画像1
        _imageCar0 = Common.getChildComponent<Image>(_objCar, "ImageCar0");
        // Sprite keys pad the car id to seven digits, so car_id 12 looks up "unit_large_0000012_0"
        // and "unit_large_0000012_1". A missing key makes the dictionary indexer throw.
        UIImageFactory.setImageUI(_imageCar0.gameObject, rankingMgr.LoadSpriteList[ string.Format( "unit_large_{0:D7}_0", carData.car_id) ] as Sprite, Color.white, new Vector3(0f, 5, 0f), new Vector3(0.3f, 0.3f, 1f), true);

        // 車画像2
        _imageCar1 = Common.getChildComponent<Image>(_objCar, "ImageCar1");
        UIImageFactory.setImageUI(_imageCar1.gameObject, rankingMgr.LoadSpriteList[ string.Format( "unit_large_{0:D7}_1", carData.car_id ) ] as Sprite, Color.white, new Vector3(0f, 5, 0f), new Vector3(0.3f, 0.3f, 1f), true);
    }
}
