/*
 * Keeps a static lookup from colliders to their ObjectIdentifier, so code holding only a Collider
 * can find the object's category. SetIdentifier fills Collider from the attached collider and
 * ObjectType from the GameObject tag. OnEnable then registers the pair and OnDisable removes it,
 * so an entry exists only while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectIdentifier : MonoBehaviour
{
    public enum TypeOfObject
    {
        None,
        Destructable,
        Undestructable,
        UndestructablePsx,
        Player,
        Enemy,
        Terrain,
        Cash,
        Explosives,
        AcidPool,
        DontClip,
    }
    /// <summary>
    /// Shared by every instance; 256 is only the starting capacity, not a limit.
    /// </summary>
    public static Dictionary<Collider, ObjectIdentifier> ObjectsIdentifiers = new Dictionary<Collider, ObjectIdentifier>(256);
    public Collider Collider;
    public TypeOfObject ObjectType;

    /// <summary>
    /// Matches exact, case-sensitive tag strings; any other tag falls through to None.
    /// </summary>
    public static  TypeOfObject TypeFromTag(string tag)
    {
            switch (tag)
            {
                case "Destructable":
                    return TypeOfObject.Destructable;
                case "Undestructable":
                    return TypeOfObject.Undestructable;
                case "Undestructable_psx":
                    return TypeOfObject.UndestructablePsx;
                case "Player":
                    return TypeOfObject.Player;
                case "Enemy":
                    return TypeOfObject.Enemy;
                case "Terrain":
                    return TypeOfObject.Terrain;
                case "Cash":
                    return TypeOfObject.Cash;
                case "Explosives":
                    return TypeOfObject.Explosives;
                case "AcidPool":
                    return TypeOfObject.AcidPool;
                case "dontClipTag":
                    return TypeOfObject.DontClip;

            }

            return TypeOfObject.None;

    }

    public void SetIdentifier()
    {
        Collider = GetComponent<Collider>();
        ObjectType = TypeFromTag(gameObject.tag);
    }

    protected void OnEnable()
    {
        // Collider must be set, for example by SetIdentifier, before enabling: Dictionary.Add
        // throws on a null key and on a collider that is already registered.
        ObjectsIdentifiers.Add(Collider,this);
    }

    protected void OnDisable()
    {
        ObjectsIdentifiers.Remove(Collider);
    }

}
