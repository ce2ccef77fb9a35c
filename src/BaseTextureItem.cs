/*
 * Base type whose virtual unlock hooks do nothing unless overridden.
 */
using UnityEngine;
using DigitalColoring;

public class BaseTextureItem
{
    public virtual void UnlockItem()
    {

    }

    public virtual void FakeUnlock()
    {

    }
}
