/*
 * Turns the per-step OnTriggerStay reports about the player car into single enter and exit events.
 * OnTriggerStay raises a flag while the player overlaps the area. PFixedUpdate, registered with
 * DefaultPUpdate only while the component is enabled, compares that flag with AreaTriggered, fires
 * OnTriggerEnter or OnTriggerExit when they differ, and then clears the flag.
 */
using System;
using UnityEngine;

public class AreaTrigger : MonoBehaviour, IPFixedUpdate
{
    public event Action OnTriggerEnter;

    public event Action OnTriggerExit;

    public bool AreaTriggered;

    protected bool playerIsInsideTheArea;

    public void PFixedUpdate()
    {
        if (this.AreaTriggered != this.playerIsInsideTheArea)
        {
            this.AreaTriggered = this.playerIsInsideTheArea;
            if (this.AreaTriggered)
            {
                if (this.OnTriggerEnter != null)
                {
                    this.OnTriggerEnter();
                }
            }
            else if (this.OnTriggerExit != null)
            {
                this.OnTriggerExit();
            }
        }

        // Cleared after each check because leaving produces no stay call; without this the area
        // would never report an exit.
        this.playerIsInsideTheArea = false;
    }

    protected void OnEnable()
    {
        DefaultPUpdate.AddConstantPFixedUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPFixedUpdate(this);
    }

    protected void OnTriggerStay(Collider other)
    {
        // Only the object of CarScript.Instance counts; every other collider in the area is
        // ignored.
        if (other.gameObject == CarScript.Instance.gameObject)
        {
            this.playerIsInsideTheArea = true;
        }
    }
}
