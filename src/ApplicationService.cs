/*
 * Keeps a static registry of types with named static, parameterless methods, and calls those
 * methods by name in a sort order. Regist resolves the names once through reflection into an Item
 * per type and marks the registry dirty. The next Invoke sorts the items by order and rebuilds the
 * per-name method lists, then calls each cached MethodInfo with no target and no arguments.
 * ApplicationBehaviour registers its services here and triggers Awake, Start, Update and Destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

//! Core/ApplicationService
public static class ApplicationService
{
    /// <summary>
    /// One entry per registered type, holding its composite sort key and its name-to-method map; a
    /// name that was not found maps to null.
    /// </summary>
    private class Item
    {
        public Type type;
        public int order;
        public Dictionary<string,MethodInfo> method;
    }

    /// <summary>
    /// Set by Regist and cleared by Invoke once m_Methods has been rebuilt.
    /// </summary>
    private static bool m_Dirty;
    /// <summary>
    /// Registration counter placed in the low bits of Item.order to break ties between equal
    /// orders.
    /// </summary>
    private static int m_Ordered;

    private static List<Item> m_Services = null;
    private static Dictionary<string,List<MethodInfo>> m_Methods = null;

    //! 登録
    /*!
     * methodは引数なし、戻り値なしの、static である。
     * \param[in] type 型。staticおよびスタートアップ順は登録順である
     * \param[in] methods 呼び出し操作される処理
     */
    public static void Regist(Type type, params string[] methods)
    {
        // The default order is 1, so such types run after the order-0 services that
        // ApplicationBehaviour registers.
        Regist(type, 1, methods);
    }

    //! 登録
    /*!
     * methodは引数なし、戻り値なしの、static である。
     * \param[in] type 型。staticおよびスタートアップ順は登録順である
     * \param[in] order 処理順序
     * \param[in] methods 呼び出し操作される処理
     */
    public static void Regist(Type type, int order, params string[] methods)
    {
        // An empty method list registers nothing and leaves any earlier registration of the type
        // unchanged.
        if( methods == null || methods.Length <= 0 )
        {
            return;
        }

        if( m_Services == null )
        {
            m_Services = new List<Item>();
            m_Methods = new Dictionary<string,List<MethodInfo>>();
        }

        // Registering a type again replaces its order and method set instead of adding an entry,
        // and gives it a new counter value, so it moves after earlier types with the same order.
        Item __service = m_Services.Find((Item it)=>{ return (it.type == type); });
        if( __service == null )
        {
            __service = new Item();
            m_Services.Add( __service );
        }

        order = Mathf.Clamp(order, -10000, 10000);
        __service.type = type;
        // Order fills the high bits and the counter the low ones: order 0 at count 3 gives 3, and
        // order 1 at count 0 gives 65,536. The clamp keeps the shift within int, since 10000 << 16
        // is 655,360,000.
        __service.order = (order << 16) + (m_Ordered++);
        __service.method = new Dictionary<string,MethodInfo>();
        for(int idx = 0; idx < methods.Length; ++idx)
        {
            // IgnoreCase lets "awake" match Awake, DeclaredOnly skips inherited methods, and
            // several matching overloads make GetMethod throw AmbiguousMatchException.
            __service.method[methods[idx]] = type.GetMethod(methods[idx],
                BindingFlags.IgnoreCase | BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static |
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy |
                BindingFlags.InvokeMethod | BindingFlags.CreateInstance | BindingFlags.GetField | BindingFlags.SetField |
                BindingFlags.GetProperty | BindingFlags.SetProperty | BindingFlags.PutDispProperty | BindingFlags.PutRefDispProperty |
                BindingFlags.ExactBinding | BindingFlags.SuppressChangeType | BindingFlags.OptionalParamBinding);
        }

        m_Dirty = true;
    }

    //! 実行
    /*!
     * \param[in] method 呼び出し操作される処理
     */
    public static void Invoke(string method)
    {
        // Invoke does nothing before the first Regist.
        if(m_Services == null || m_Methods == null)
        {
            return;
        }

        if( m_Dirty )
        {
            m_Methods.Clear();
            // Comparing by subtraction fits in int because the keys stay within roughly ±655
            // million; the counter makes every key unique, so the order is deterministic.
            m_Services.Sort((Item lhs, Item rhs)=>{ return (lhs.order - rhs.order); });

            for(int idx = 0; idx < m_Services.Count; ++idx)
            {
                foreach(KeyValuePair<string, MethodInfo> dm in m_Services[idx].method)
                {
                    // A name whose method was not found still gets a list, which stays empty.
                    if( !m_Methods.ContainsKey(dm.Key) )
                    {
                        m_Methods[dm.Key] = new List<MethodInfo>();
                    }
                    if( dm.Value != null )
                    {
                        m_Methods[dm.Key].Add(dm.Value);
                    }
                }
            }

            m_Dirty = false;
        }

        if( m_Methods.ContainsKey(method) )
        {
            List<MethodInfo> __method = m_Methods[method];
            for(int idx = 0; idx < __method.Count; ++idx)
            {
                // A null target with no arguments requires static, parameterless methods; an
                // instance method throws TargetException here.
                __method[idx].Invoke(null, null);
            }
        }
    }
}
