/*
 * BypassAll sets bypass on each currently enabled instance; instances enabled later keep false.
 */
using UnityEngine;
using System;

public class PooledBypassable : PoolActive<PooledBypassable>
{
    [NonSerialized]
    public bool bypass;

    public static void BypassAll()
    {
        foreach(var item in GetObjects())
        {
            item.bypass = true;
        }
    }
	
}
