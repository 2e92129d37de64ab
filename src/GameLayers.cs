/*
 * Caches Unity layer indices and single-bit masks under fixed layer names, so physics queries can
 * combine masks with bitwise OR. Initialise fills every property once, and the properties stay
 * null until it has run. GetCollisionMask reads the physics collision matrix for any one of these
 * layers.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class GameLayers {
    public class Layer {
        /// <summary>
        /// Mask has only the layer's bit set: layer 8 gives 256. An unknown name gives -1 from
        /// NameToLayer, and since C# uses only the low five bits of a shift count, the mask becomes
        /// bit 31.
        /// </summary>
        public Layer(int value) {
            Value = value;
            Mask = 1 << value;
        }

        public int Value { get; private set; }
        public int Mask { get; private set; }
    }

    public static Layer DefaultLayer { get; private set; }
    public static Layer DestructableLayer { get; private set; }
    public static Layer UndestructableLayer { get; private set; }
    public static Layer CarsLayer { get; private set; }
    public static Layer EnemyCarsLayer { get; private set; }
    public static Layer TerrainLayer { get; private set; }
    public static Layer TerrainWalkLayer { get; private set; }
    public static Layer TerrainFastLayer { get; private set; }
    public static Layer TerrainRampLayer { get; private set; }
    public static Layer EnemyCarSensorLayer { get; private set; }
    public static Layer ItemActivatorLayer { get; private set; }
    public static Layer EnvironmentalEffectsLayer { get; private set; }
    public static Layer GraphicsEnablerLayer { get; private set; }

    public static bool Initialized;

    /// <summary>
    /// Sets bit i for each layer i that the physics settings let this layer collide with. A layer
    /// that collides only with layers 0 and 8 gives 1 | 256 = 257.
    /// </summary>
    public static int GetCollisionMask(Layer layer) {
        int layerCollisionMask = 0;
        // Checks every layer, 0 to 31.
        for (int i = 0; i < 32; ++i) {
            if (!Physics.GetIgnoreLayerCollision(layer.Value, i)) {
                layerCollisionMask = layerCollisionMask | (1 << i);
            }
        }

        return layerCollisionMask;
    }

    public static void Initialise() {
        // The guard makes repeat calls do nothing. Initialized is public, so clearing it lets the
        // properties be rebuilt.
        if (Initialized) { return; }

        Initialized = true;
        DefaultLayer = new Layer(LayerMask.NameToLayer("Default"));
        DestructableLayer = new Layer(LayerMask.NameToLayer("Destructable"));
        UndestructableLayer = new Layer(LayerMask.NameToLayer("Undestructable"));
        CarsLayer = new Layer(LayerMask.NameToLayer("Cars"));
        EnemyCarsLayer = new Layer(LayerMask.NameToLayer("EnemyCars"));
        TerrainLayer = new Layer(LayerMask.NameToLayer("Terrain"));
        TerrainWalkLayer = new Layer(LayerMask.NameToLayer("TerrainWalk"));
        TerrainFastLayer = new Layer(LayerMask.NameToLayer("TerrainFast"));
        TerrainRampLayer = new Layer(LayerMask.NameToLayer("TerrainRamp"));
        EnemyCarSensorLayer = new Layer(LayerMask.NameToLayer("EnemyCarSensor"));
        ItemActivatorLayer = new Layer(LayerMask.NameToLayer("ItemActivator"));
        EnvironmentalEffectsLayer = new Layer(LayerMask.NameToLayer("EnvironmentalEffects"));
        GraphicsEnablerLayer = new Layer(LayerMask.NameToLayer("EnableGraphics"));
    }
}
