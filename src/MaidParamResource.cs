/*
 * A ScriptableObject of per-maid settings set in the inspector: a label, two drop-related strings,
 * Bomb entries each pairing a drop and a time number, and Profile entries each pairing a rank with
 * text. Read-only properties return each serialized field directly, arrays included.
 */
using UnityEngine;

public class MaidParamResource : ScriptableObject {
    [SerializeField]
    string m_Label;
    [SerializeField]
    string m_Maidrop;
    [SerializeField]
    string m_MaidropEffect;

    [System.Serializable]
    public class Bomb {
        public int drop;
        public int time;
    }
    [SerializeField]
    Bomb[] m_MaidBomb;

    [System.Serializable]
    public class Profile {
        public int rank;
        public string text;
    }
    [SerializeField]
    Profile[] m_MaidProfile;

    /// <summary>
    /// ラベル
    /// </summary>
    public string label {
        get { return m_Label; }
    }

    /// <summary>
    /// メイドロップ
    /// </summary>
    public string maidrop {
        get { return m_Maidrop; }
    }

    /// <summary>
    /// メイドロップ・エフェクト
    /// </summary>
    public string maidropeffect {
        get { return m_MaidropEffect; }
    }

    /// <summary>
    /// ボム
    /// </summary>
    public Bomb[] maidbomb {
        get { return m_MaidBomb; }
    }

    /// <summary>
    /// プロフィール
    /// </summary>
    public Profile[] maidprofile {
        get { return m_MaidProfile; }
    }
}
