/*
 * Lazily creates one instance per derived type T and records it in SingletonDestroyer, whose
 * RemoveAllInheritancedClass calls each instance's Free so the next GetInstance builds a fresh
 * one.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Singleton用クラス
/// </summary>
public class Singleton<T> where T : Singleton<T>, new()
{
	// インスタンス
	protected static T _instance = null;

	/// <summary>
	/// 取得用メソッド
	/// </summary>
	public static T GetInstance()
	{
		if( _instance == null )
		{
			_instance = new T();
			// Registering only on creation adds each instance to the list once, until the list is
			// cleared.
			SingletonDestroyer._list.Add( _instance );
		}
		return _instance;
	}

	/// <summary>
	/// 削除用メソッド
	/// </summary>
	public void Free()
	{
		FreeInstance();
	}

	private static void FreeInstance()
	{
		_instance = null;
	}
}

/// <summary>
/// Singletonを削除する為のクラス
/// </summary>
public static class SingletonDestroyer
{

	public static List<object> _list = new List<object>();

	/// <summary>
	/// シングルトンパターンを継承した全てのクラスを削除
	/// </summary>
	public static void RemoveAllInheritancedClass()
	{
		for( int i = 0; i < _list.Count; ++i )
		{
			Type _t = _list[i].GetType();
			MethodInfo freeMethod = _t.GetMethod( "Free" );
			// Free is found by name through reflection, so every listed object needs a public
			// Free.
			freeMethod.Invoke( _list[i], null );
		}
		_list.Clear();
	}
}
