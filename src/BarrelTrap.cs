/*
 * Builds a hinge joint on a barrel trap's platform at start, and can rebuild the whole trap from a
 * prefab. Start adds the trap's position to three fixed offsets to get the joint's connected
 * anchor. If the platform has no HingeJoint, Start adds one and SetHingeJoint configures it before
 * that anchor is applied. Restore destroys this object and instantiates TrapManager's barrel
 * prefab at the saved pose under TrapManager's transform. It then strips the clone platform's
 * hinge, so the clone's own Start finds none and adds and configures a fresh one.
 */
using UnityEngine;

public class BarrelTrap : Singleton<BarrelTrap>
{
    public GameObject platform;
    BarrelTrap trapClone;
    HingeJoint joint;
    JointLimits limits;
    Vector3 anchor;
    Vector3 position;
    Vector3 _platformPosition, _platformEulerAngles;

    private readonly float x_offset = -2.462186f;
    private readonly float y_offset = 1.903641f;
    private readonly float z_offset = -0.6582329f;
    
    private void Start()
    {
        position = transform.position;
        anchor = new Vector3(position.x + x_offset, position.y + y_offset, position.z + z_offset );
        
        _platformPosition = platform.transform.localPosition;
        _platformEulerAngles = platform.transform.localEulerAngles;
        
        if (platform.GetComponent<HingeJoint>() != null)
        {
            joint = platform.GetComponent<HingeJoint>();
        }
        else 
        {
            platform.transform.localPosition = _platformPosition;
            platform.transform.localEulerAngles = _platformEulerAngles;
            
            platform.AddComponent<HingeJoint>();
            SetHingeJoint();
        }

        // Both branches have assigned joint by this point: the first reads the existing hinge, and
        // the second sets it inside SetHingeJoint.
        joint.connectedAnchor = anchor;
    }

    private void SetHingeJoint()
    {
        joint = platform.GetComponent<HingeJoint>();
        joint.useLimits = true;
        joint.enablePreprocessing = true;

        joint.anchor = new Vector3(0f, 0f, 0f);
        limits = joint.limits;
        // Only the lower limit is set here; the upper limit keeps whatever value the joint's
        // limits already held.
        limits.min = -30;
        limits.bounceMinVelocity = 0.2f;
        joint.limits = limits;
    }

    public void Restore()
    {
        var originalPos = Vector3.zero;
        var originalRot = Quaternion.identity;
        
        if (transform.position != Vector3.zero)
        {
            originalPos = transform.position;
        }
        if (transform.rotation != Quaternion.identity)
        {
            originalRot = transform.rotation;
        }

        // The pose is captured before this call because the transform belongs to the object being
        // destroyed.
        DestroyImmediate(gameObject);

        var clone =
            Instantiate(TrapManager.Instance.barrelTrapPrefab, originalPos, originalRot, TrapManager.Instance.transform);

        trapClone = clone.GetComponent<BarrelTrap>();
        DestroyImmediate(trapClone.platform.GetComponent<HingeJoint>());
    }
}
