//====================================================================================
// File: SceneArgument.cs
// Desc: A scene transition service class library.
// Data: 2012/09/28
//
// [EN]
// This library helps to trantision a scene.
//
// [JP]
// シーン遷移向けの機能を提供します。
//
//====================================================================================

using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections.Generic;

//====================================================================================
// 機能
//====================================================================================
/// <summary>
/// シーン遷移の引数機能が集約されているクラスです。
/// </summary>
/// <remarks>
/// このクラスは、シーン遷移時に受け渡す引数の保持を提供する。
/// </remarks>
public class SceneArgument
{
	//================================================================================
	private Dictionary<string, object> m_Parameter = new Dictionary<string, object>();
	//================================================================================
	public object this[string scenename]
	{
		// A missing key gives null rather than throwing, so a stored null and an absent entry look
		// the same.
		get { return m_Parameter.ContainsKey(scenename) ? m_Parameter[scenename] : null; }
		// Assigning to a key that already exists replaces the earlier value.
		set { m_Parameter[scenename] = value; }
	}
	public void Clear()
	{
		m_Parameter.Clear();
	}
}
