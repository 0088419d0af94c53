/*
 * A read-only integer list: the indexer and count expose the serialized array directly.
 */
using UnityEngine;

public class StageDataResource : ScriptableObject {
    [SerializeField]
    int[] m_Parameter;

    public int this[int index] {
        get { return m_Parameter[index]; }
    }
    public int count {
        get { return m_Parameter.Length; }
    }
}
