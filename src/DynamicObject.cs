/*
 * Abstract base for usable, switchable objects: the hooks do nothing by default, IsActivated
 * reports true, and Lock/Unlock set the unlocked flag.
 */
using UnityEngine;

public abstract class DynamicObject : MonoBehaviour {
    [HideInInspector]
    public bool unlocked = true;

    public virtual void Use()
    {

    }
    public virtual void Activate()
    {

    }
    public virtual void Deactivate()
    {

    }

    public virtual bool IsActivated()
    {
        return true;
    }

    public virtual void Unlock()
    {
        unlocked = true;
    }
    public virtual void Lock()
    {
        unlocked = false;
    }
}
