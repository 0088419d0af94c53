using UnityEngine;

//! Core/AssetBundleMakeProvider
public class AssetBundleMakefile : ScriptableObject
{
}
