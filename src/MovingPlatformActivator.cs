/*
 * Connects a moving platform to the DynamicObject interface, so levers and similar objects can
 * toggle, start or stop it through the platform's activated flag.
 */
using UnityEngine;

public class MovingPlatformActivator : DynamicObject
{
    MovingPlatformController controller;

    void Start()
    {
        controller = GetComponent<MovingPlatformController>();
    }

    public override void Use()
    {
        controller.activated = !controller.activated;
    }

    public override void Activate()
    {
        controller.activated = true;
        if (controller.stopInEnd && controller.cyclic)
        {
            // Platforms that run a loop once and stop are restarted from their first segment.
            controller.fromWaypointIndex = 0;
        }
    }

    public override void Deactivate()
    {
        controller.activated = false;
    }

    public override bool IsActivated()
    {
        return controller.activated;
    }
}
