/*
 * Lets a DynamicObject use start a stopped moving platform or, if it is already running, reverse
 * it in place; Activate behaves the same way.
 */
using UnityEngine;

public class MovingPlatformSwitcher : DynamicObject
{
    MovingPlatformController controller;

    void Start()
    {
        controller = GetComponent<MovingPlatformController>();
    }

    public override void Use()
    {
        if (!controller.activated)
        {
            controller.activated = true;
        }
        else
        {
            controller.Reverse();
        }
    }

    public override void Activate()
    {
        Use();
    }

    public override bool IsActivated()
    {
        return controller.activated;
    }

}
