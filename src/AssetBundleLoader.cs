/*
 * Loads asset bundles from storage paths, keeps them in a static table keyed by the path's hash
 * code, and serves typed asset loads from them with a fallback to Resources. Bind and both
 * BindAsync forms compute the key from StorageService.Path and reuse a bundle already bound under
 * it. Otherwise they load the bundle from the file or, when decrypt is set, from bytes read into
 * the handle and decrypted in place. The finish callback, when given, receives the key, or 0 on
 * failure. BundlesAttach records which bundle holds each asset name so that a load with key 0 can
 * find it, and Unbind or UnbindAll release bundles together with those records.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

//! Core/AssetBundle/AssetBundleLoader
/*!
 * \ingroup AssetBundle
 */
public static class AssetBundleLoader
{
    #region Public Property
    //! AssetBundle のバイナリの復号プロバイダ
    public delegate void Decryption(string path, ref byte[] bin);
    /// <summary>
    /// When set, bundles are read fully into memory and passed through this delegate before
    /// loading; when null, Unity loads directly from the path.
    /// </summary>
    public static Decryption decrypt { get; set; }
    #endregion

    #region Public Method
    //! AssetBundle の有無
    /*!
     * \param[in] bind インデックス
     */
    public static bool Contains(int bind)
    {
        return m_Bundles.ContainsKey(bind);
    }

    //! AssetBundle の有無
    /*!
     * \param[in] handle ストレージハンドル
     */
    public static bool Contains(StorageHandle handle)
    {
        // The key is string.GetHashCode of the resolved path, so it matches the value Bind
        // returned for the same handle.
        string __path = StorageService.Path( handle.path, handle.document );
        int __bind = __path.GetHashCode();

        return m_Bundles.ContainsKey(__bind);
    }
    
    #region Bundle
    //! AssetBundle バインド。
    /*!
     * 登録したハンドルはアンバインドする必要がある。
     * \param[in] handle ストレージハンドル
     */
    public static int Bind(StorageHandle handle, UnityAction<int,object> finish, object argument = null)
    {
        // The key is returned, or 0 if no bundle could be made. Binding the same path again
        // returns the existing key without reloading, and a single Unbind then releases the bundle
        // for every binder.
        string __path = StorageService.Path( handle.path, handle.document );
        int __bind = __path.GetHashCode();

        if( !m_Bundles.ContainsKey(__bind) )
        {
            AssetBundle __bundle;

            if( decrypt == null )
            {
                __bundle = AssetBundleFromFile(__path);
            }
            else
            {
                // FileRead is expected to fill handle.data; decrypt may change the bytes or
                // replace the array through ref before LoadFromMemory sees it.
                StorageService.FileRead(handle);
                if( handle.data != null )
                {
                    decrypt(__path, ref handle.data);
                    __bundle = AssetBundleFromMemory(handle.data);
                }
                else
                {
                    __bundle = null;
                }
            }

            if( __bundle != null )
            {
                BundlesAttach(__bind, __bundle);

                if( finish != null )
                {
                    finish(__bind, argument);
                }

                return __bind;
            }
            else
            {
                if( finish != null )
                {
                    finish(0, argument);
                }
                return 0;
            }
        }
        if( finish != null )
        {
            finish(__bind, argument);
        }

        return __bind;
    }

    //! AssetBundle バインド。
    /*!
     * 登録したハンドルはアンバインドする必要がある。
     * \param[in] handle ストレージハンドル
     */
    public static IEnumerator BindAsync(StorageHandle handle, UnityAction<int,object> finish, object argument = null)
    {
        // Must run as a coroutine or be yielded from one; if the path is already bound, finish
        // runs on the first step without waiting.
        string __path = StorageService.Path( handle.path, handle.document );
        int __bind = __path.GetHashCode();

        if( !m_Bundles.ContainsKey(__bind) )
        {
            yield return _BindAsync(__bind, __path, handle, finish, argument);
        }
        else
        {
            if( finish != null )
            {
                finish(__bind, argument);
            }
        }
        yield break;
    }

    //! AssetBundle バインド。
    /*!
     * 登録したハンドルはアンバインドする必要がある。
     * \param[in] loader コルーチンホスト
     * \param[in] handle ストレージハンドル
     */
    public static Coroutine BindAsync(MonoBehaviour loader, StorageHandle handle, UnityAction<int,object> finish, object argument = null)
    {
        // Returns the started coroutine, or null when the bundle was already bound and finish has
        // already run.
        string __path = StorageService.Path( handle.path, handle.document );
        int __bind = __path.GetHashCode();

        if( !m_Bundles.ContainsKey(__bind) )
        {
            return loader.StartCoroutine( _BindAsync(__bind, __path, handle, finish, argument) );
        }
        else
        {
            if( finish != null )
            {
                finish(__bind, argument);
            }
        }
        return null;
    }

    private static IEnumerator _BindAsync(int bind, string path, StorageHandle handle, UnityAction<int,object> finish, object argument)
    {
        AssetBundleCreateRequest __request;
        if( decrypt == null )
        {
            __request = AssetBundleFromFileAsync(path);
        }
        else
        {
            // Waits for FileReadAsync to finish before handle.data is inspected.
            yield return StorageService.FileReadAsync(handle);

            if( handle.data != null )
            {
                decrypt(path, ref handle.data);
                __request = AssetBundleFromMemoryAsync(handle.data);
            }
            else
            {
                __request = null;
            }
        }

        // A null request (nothing read) is not waited on and falls through to the failure branch.
        if( __request != null )
        {
            yield return __request;
        }
        // A package that gives no bundle (bytes the engine cannot read) fails like a missing file.
        if( __request != null && __request.assetBundle != null )
        {
            BundlesAttach(bind, __request.assetBundle);

            if( finish != null )
            {
                finish(bind, argument);
            }
        }
        else
        {
            // Yielding 0 waits one frame before finish reports 0.
            yield return 0;
            if( finish != null )
            {
                finish(0, argument);
            }
        }
    }

    //! AssetBundle アンバインド
    /*!
     * 追加ハンドルをアンバインドする
     * \param[in] bind
     */
    public static void Unbind(int bind)
    {
        // An unknown key, including 0, is ignored.
        if( m_Bundles.ContainsKey(bind) )
        {
            BundlesDetach(bind, false);
        }
    }

    //! AssetBundle アンバインド
    /*!
     * 追加ハンドルをアンバインドする
     * \param[in] bind
     * \param[in] unloadallloaded Unloads all currently loaded Asset Objects in the bundle
     */
    public static void Unbind(int bind, bool unloadallloaded)
    {
        if( m_Bundles.ContainsKey(bind) )
        {
            BundlesDetach(bind, unloadallloaded);
        }
    }

    //! AssetBundle すべてアンバインド
    public static void UnbindAll()
    {
        // Passing false unloads the bundles but keeps assets already loaded from them.
        BundlesDetachAll(false);
    }

    //! AssetBundle すべてアンバインド
    /*!
     * \param[in] unloadallloaded Unloads all currently loaded Asset Objects in the bundle
     */
    public static void UnbindAll(bool unloadallloaded)
    {
        BundlesDetachAll(unloadallloaded);
    }

    //! ロード
    /*!
     * 拡張子無しのアセット名で指定すること
     * \param[in] path ファイルパス
     */
    public static T Load<T>(string path) where T : UnityEngine.Object
    {
        // Key 0 makes the lookup go through the asset-name table instead of a specific bundle.
        return Load<T>(0, path);
    }

    //! ロード
    /*!
     * 拡張子無しのアセット名で指定すること
     * \param[in] path ファイルパス
     */
    public static T Load<T>(int bind, string path) where T : UnityEngine.Object
    {
        // Bundles are searched first (only when any are bound), then Resources under the prefix
        // set by LoadResources; the result is null if neither source has the asset.
        T __asset = null;
        if( m_Bundles.Count > 0 )
        {
            __asset = BundlesLoad<T>(bind, path);
            if( __asset != null )
            {
                return __asset;
            }
        }
        if( m_Resources != null )
        {
            __asset = Resources.Load<T>( Path.Combine(m_Resources, path) );
            if( __asset != null )
            {
                return __asset;
            }
        }
        return null;
    }

    //! ロード
    /*!
     * 拡張子無しのアセット名で指定すること
     * \param[in] path ファイルパス
     */
    public static T[] LoadAll<T>(string path) where T : UnityEngine.Object
    {
        return LoadAll<T>(0, path);
    }

    //! ロード
    /*!
     * 拡張子無しのアセット名で指定すること
     * \param[in] path ファイルパス
     */
    public static T[] LoadAll<T>(int bind, string path) where T : UnityEngine.Object
    {
        // BundlesLoadAll returns an empty array rather than null when the bundle was found, so in
        // that case Resources is not consulted.
        T[] __asset = null;
        if( m_Bundles.Count > 0 )
        {
            __asset = BundlesLoadAll<T>(bind, path);
            if( __asset != null )
            {
                return __asset;
            }
        }
        if( m_Resources != null )
        {
            __asset = Resources.LoadAll<T>( Path.Combine(m_Resources, path) );
            if( __asset != null )
            {
                return __asset;
            }
        }
        return null;
    }
    #endregion

    #region Resources
    //! Resources を使用
    /*!
     * Unity の Resources 機能を利用する場合に、Load のプレフィクスとなる対象
     * \param[in] path プレフィクス
     */
    public static void LoadResources(string path)
    {
        // Passing null turns the Resources fallback off again.
        m_Resources = path;
    }
    #endregion
    #endregion

    #region Details
    private static Dictionary<int, AssetBundle> m_Bundles = new Dictionary<int, AssetBundle>();
    /// <summary>
    /// Maps asset names, as GetAllAssetNames lists them, to the key of the bundle that registered
    /// them last; 0 marks a name whose bundle was unbound.
    /// </summary>
    private static Dictionary<string, int> m_Assets = new Dictionary<string, int>();

    private static string m_Resources = null;

    private static AssetBundle AssetBundleFromMemory(byte[] bin)
    {
        return AssetBundle.LoadFromMemory(bin);
    }
    private static AssetBundleCreateRequest AssetBundleFromMemoryAsync(byte[] bin)
    {
        return AssetBundle.LoadFromMemoryAsync(bin);
    }
    private static AssetBundle AssetBundleFromFile(string path)
    {
        return AssetBundle.LoadFromFile(path);
    }
    private static AssetBundleCreateRequest AssetBundleFromFileAsync(string path)
    {
        return AssetBundle.LoadFromFileAsync(path);
    }

    /// <summary>
    /// A name shared with an earlier bundle is overwritten, so lookups by name go to the bundle
    /// attached most recently.
    /// </summary>
    private static void BundlesAttach(int key, AssetBundle value)
    {
        m_Bundles[key] = value;
        string[] __assets = value.GetAllAssetNames();
        for(int idx = 0; idx < __assets.Length; ++idx)
        {
            m_Assets[__assets[idx]] = key;
        }
    }
    private static void BundlesDetach(int key, bool unloadallloaded)
    {
        // The caller must ensure the key exists; both Unbind overloads check it first.
        AssetBundle __value = m_Bundles[key];
        string[] __assets = __value.GetAllAssetNames();
        for(int idx = 0; idx < __assets.Length; ++idx)
        {
            // Entries are zeroed rather than removed, and lookups treat 0 as not found. A name that a
            // later bundle took over stays with that bundle.
            if( m_Assets[__assets[idx]] == key )
            {
                m_Assets[__assets[idx]] = 0;
            }
        }

        m_Bundles.Remove(key);
        __value.Unload(unloadallloaded);
    }
    private static void BundlesDetachAll(bool unloadallloaded)
    {
        foreach(KeyValuePair<int,AssetBundle> it in m_Bundles)
        {
            it.Value.Unload(unloadallloaded);
        }

        m_Bundles.Clear();
        m_Assets.Clear();
    }
    private static T BundlesLoad<T>(int key, string path) where T : UnityEngine.Object
    {
        // A name not in the table leaves key at 0, because TryGetValue writes the default value,
        // so no bundle is searched. A lookup hits only when path.ToLower() exactly equals a listed
        // name.
        if( key == 0 )
        {
            m_Assets.TryGetValue(path.ToLower(), out key);
        }

        if( key != 0 && m_Bundles.ContainsKey(key) )
        {
            T __asset = m_Bundles[key].LoadAsset<T>(path);
            if( __asset != null )
            {
                return __asset;
            }

            // Falls back to the first indexed entry used by BundlesLoadAll: Load("ui/icon") tries
            // "ui/icon" and then "ui/icon[0]".
            path += "[0]";
            if( m_Bundles[key].Contains(path) )
            {
                __asset = m_Bundles[key].LoadAsset<T>(path);
                if( __asset != null )
                {
                    return __asset;
                }
            }
        }
        return null;
    }
    private static T[] BundlesLoadAll<T>(int key, string path) where T : UnityEngine.Object
    {
        if( key == 0 )
        {
            m_Assets.TryGetValue(path.ToLower(), out key);
        }

        if( key != 0 && m_Bundles.ContainsKey(key) )
        {
            List<T> __assets = new List<T>();
            int idx = 0;

            // Reads name[0], name[1] and so on until the first missing index, so entries [0], [1]
            // and [3] yield two assets. An entry that loads as null or as another type is skipped
            // without ending the scan.
            while(true)
            {
                string __path = path + "[" + idx + "]";
                if( m_Bundles[key].Contains(__path) )
                {
                    T __asset = m_Bundles[key].LoadAsset<T>(__path);
                    if( __asset is T )
                    {
                        __assets.Add( __asset );
                    }
                }
                else
                {
                    break;
                }

                ++idx;
            }

            return __assets.ToArray();
        }
        return null;
    }
    #endregion
}
