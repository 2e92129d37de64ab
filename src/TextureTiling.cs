/*
 * Scrolls the renderer's main texture diagonally by half a unit per second of Time.time, updated
 * through DefaultPUpdate only while the component is enabled.
 */
using UnityEngine;

public class TextureTiling : MonoBehaviour, IPUpdate {
    public Renderer rend;

    void Awake() {

        rend = GetComponent<Renderer>();
    }

    protected void OnEnable() {
        DefaultPUpdate.AddDynamicPUpdate(this);
    }

    protected void OnDisable() {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
    }

    public void PUpdate() {
        // At 3 seconds the offset is (1.5, 1.5).
        float offsetX = Time.time / 2.0f;
        float offsetY = Time.time / 2.0f;

        rend.material.mainTextureOffset = new Vector2(offsetX, offsetY);
    }
}
