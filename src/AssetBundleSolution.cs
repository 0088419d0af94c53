/*
 * Holds a nested abstract Property ScriptableObject whose virtual hooks take a source string; the
 * defaults return null, false and null, so a subclass overrides only what it needs.
 */
using UnityEngine;

//! Core/AssetBundle/AssetBundleSolutionProvider
/*!
 * \class AssetBundleSolution
 * \ingroup AssetBundle
 */
public class AssetBundleSolution : ScriptableObject
{
    //! 設定プレセット
    public abstract class Property : ScriptableObject
    {
        protected Property()
        {
        }

        public virtual string OnPackageName(string source)
        {
            return null;
        }
        public virtual bool OnPostBuild(string source)
        {
            return false;
        }
        public virtual string OnHashCode(string source)
        {
            return null;
        }
    }
}
