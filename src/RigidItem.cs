/*
 * Moves a falling body through Controller2D under gravity while `enabled` is true. Update zeroes
 * vertical speed on floor or ceiling contact and switches the layer between RigidItem and Default.
 */
using UnityEngine;

[RequireComponent(typeof(Controller2D))]
public class RigidItem : MonoBehaviour {

    public Vector3 velocity;
    /// <summary>
    /// This is a separate field from Behaviour.enabled, so setting it does not stop Update or
    /// FixedUpdate from running.
    /// </summary>
    public bool enabled = true;

    Controller2D controller;

    public float gravity = -650;

    void Start() {
        controller = GetComponent<Controller2D>();
    }

    void FixedUpdate() {
        if (enabled == true) {
            velocity.y += gravity * Time.deltaTime;
            controller.Move (velocity * Time.deltaTime);
        }
    }

    void Update()
    {
        if (enabled == true)
        {
            gameObject.layer = LayerMask.NameToLayer("RigidItem");
            if (controller.collisions.above || controller.collisions.below)
                velocity.y = 0;
        }
        else {
            gameObject.layer = LayerMask.NameToLayer("Default");
        }
    }
}
