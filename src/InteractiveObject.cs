/*
 * Base for scene objects that react when a collider or trigger on a layer in InteractionMask
 * enters them. The first such contact subscribes Restore to GameManager's RestoreSceneObjects
 * event. Restore clears the flag and unsubscribes, and OnDestroy unsubscribes if the manager still
 * exists.
 */
using UnityEngine;

public class InteractiveObject : MonoBehaviour
{
    public Renderer Renderer;

    public LayerMask InteractionMask;

    bool interacted = false;

    protected virtual void OnDestroy()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.RestoreSceneObjects -= Restore;
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (EvaluateGo(collision.collider.gameObject))
            Interact(collision.collider.gameObject);
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        if (EvaluateGo(collider.gameObject))
            Interact(collider.gameObject);
    }

    protected bool EvaluateGo(GameObject go)
    {
        // For layer 3 this gives 1 << 3 = 8, so the object passes only if bit 3 of the mask is
        // set.
        var layerBit = 1 << go.layer;

        return (layerBit & InteractionMask.value) != 0;
    }

    protected virtual void Interact(GameObject go)
    {
        // Subscribes once per interaction; Restore clears the flag and drops the subscription so
        // the next contact subscribes again.
        if(!interacted)
        {
            interacted = true;

            GameManager.Instance.RestoreSceneObjects += Restore;
        }
    }

    public virtual void Restore()
    {
        interacted = false;
        GameManager.Instance.RestoreSceneObjects -= Restore;
    }
}
