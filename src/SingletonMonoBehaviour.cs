/*
 * Keeps one component instance per derived type T in a static field. GetInstance creates it on
 * demand on a new "sys:"-named GameObject tagged System, while Awake lets the first such component
 * placed in a scene claim the slot. Both paths mark the object to survive scene loads. Only
 * objects made by GetInstance are recorded in SingletonMonoBehaviourDestroyer's shared list.
 * RemoveAllInheritancedClass calls each listed component's public Free, clearing the static field,
 * then destroys the objects, so a later GetInstance builds a fresh one.
 */
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SingletonMonoBehaviourのためのオブジェクトの削除
/// </summary>
public static class SingletonMonoBehaviourDestroyer
{
    /* 作られたシングルトンインスタンスリスト */
    public static List<GameObject> _list = new List<GameObject>();

    /// <summary>
    /// 継承されているインスタンスを全て削除する
    /// </summary>
    public static void RemoveAllInheritancedClass()
    {
        for (var i = 0; i < _list.Count; i++)
        {
            var components = _list[i].GetComponents(typeof(Component));
            foreach (var comp in components)
            {
                var type = comp.GetType();
                // Reflection finds any public instance method named Free, so every singleton
                // subclass is reached through the inherited Free; components without one, such as
                // Transform, are skipped.
                var methodInfo = type.GetMethod("Free");
                if (methodInfo != null)
                {
                    methodInfo.Invoke(comp, null);
                }
            }
            // The static field was cleared above, so a GetInstance call after this builds a new
            // object even before the destroy takes effect at frame end.
            Object.Destroy(_list[i]);
        }
        _list.Clear();
    }
}

/// <summary>
/// モノビヘイビアをシングルトンにするクラス
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    public static T instance;
    protected GameObject _game_obj;
    /// <summary>
    /// インスタンスのゲッター
    /// </summary>
    public static T GetInstance()
    {
        // Unity's overloaded null check also treats a destroyed instance as missing, so a
        // destroyed singleton is recreated here.
        if (instance == null)
        {
            var obj = new GameObject("sys:" + typeof(T).Name);
            obj.tag = "System";
            instance = obj.AddComponent<T>();
            instance._game_obj = obj;

            DontDestroyOnLoad(obj);
            SingletonMonoBehaviourDestroyer._list.Add(obj);

            DebugLogger.Log("SingletonMonoBehaviour : GetInstance()" + instance);
        }
        return instance;
    }

    /// <summary>
    /// 存在しているか調べる
    /// </summary>
    public static bool checkInstance()
    {
        if (instance == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 解放（継承して使える）
    /// </summary>
    public void Free()
    {
        // Clears the shared static field whichever object Free is called on.
        FreeInstance();
    }

    /// <summary>
    /// シングルトンの解放
    /// </summary>
    private static void FreeInstance()
    {
        instance = null;
    }

    /// <summary>
    /// システム用ゲームオブジェクトを取得
    /// </summary>
    public GameObject GetSysGameObject()
    {
        return _game_obj;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected void Awake()
    {
        if (instance == null)
        {
            // インスタンスを、このオブジェクトのインスタンスとして設定
            instance = this as T;
            _game_obj = this.transform.gameObject;
            _game_obj.tag = "System";

            // プライマリをタイトル画面へ遷移しても破棄されないように設定します
            DontDestroyOnLoad(_game_obj);

            DebugLogger.Log("SingletonMonoBehaviour : GetInstance()" + instance);

            return;
        }

        // すでに別のインスタンスが存在するなら自身を削除
        if (instance != this)
        {
            DebugLogger.Log("SingletonMonoBehaviour:すでに存在しているので強制削除します " + instance.GetType().Name);
            // Destroys only this component; its GameObject stays.
            Destroy(this);
        }
    }
}
