/*
 * A flying chaser that follows the player car. The NavMeshAgent only supplies desiredVelocity for
 * a destination, while the Rigidbody is driven by capped forces. PUpdate picks a new random point
 * ahead of the player every GetNewTargetTime seconds, or sooner if the player strays more than
 * TargetArea from the current destination, and then tilts Graphics. PFixedUpdate steers the body.
 * The target is the player's Rigidbody, fetched lazily; timer starts at zero, so the first update
 * picks a destination.
 */
using UnityEngine;
using UnityEngine.AI;

public class FlyingVeichle : MonoBehaviour, IPUpdate, IPFixedUpdate
{
    public NavMeshAgent Agent;
    public Rigidbody Rigidbody;
    public GameObject Graphics;

    private Rigidbody target;
    public float Force = 10f;
    public float GetNewTargetTime = 3f;
    private float timer;
    public float TargetArea = 10f;

    public float RotationSpeed = 30f;
    [Range(0, 90)]
    public float MaxRotation = 45f;

    protected void OnEnable()
    {
        DefaultPUpdate.AddDynamicPUpdate(this);
        DefaultPUpdate.AddDynamicPFixedUpdate(this);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveDynamicPUpdate(this);
        DefaultPUpdate.RemoveDynamicPFixedUpdate(this);
    }

    public void PFixedUpdate()
    {
        UpdatePhysics();
    }

    void GetTarget()
    {
        CarScript car = CarScript.Instance;

        if (car != null)
        {
            target = car.GetComponent<Rigidbody>();
        }
    }

    public void PUpdate()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            timer = GetNewTargetTime;

            GetNewTargetPosition();
        }
        else if (target != null)
        {
            // Measures how far the player is from the agent's destination, which is a point ahead
            // of the player.
            if ((target.position - Agent.destination).magnitude > TargetArea)
            {
                GetNewTargetPosition();
            }
        }

        UpdateGraphics();
    }

    void UpdatePhysics()
    {
        if (target == null) return;

        Vector3 movement = Agent.desiredVelocity;

        float distanceFromCurrentDestination = (transform.position - Agent.destination).magnitude;

        // Vector3.Lerp clamps t, so at the destination the vehicle matches the target's velocity,
        // and at 5 units or more away it uses the agent's desired velocity. At 2.5 units it takes
        // half of each.
        movement = Vector3.Lerp(target.velocity, movement, distanceFromCurrentDestination / 5);

        // Zeroes the agent transform's local x and z while keeping its local height.
        Agent.transform.localPosition = Agent.transform.localPosition.y * Vector3.up;

        movement.y = 0;

        // Enforces a horizontal speed of at least 5; a zero vector stays zero because normalizing
        // it yields zero.
        if (movement.magnitude < 5)
        {
            movement = movement.normalized * 5;
        }

        Vector3 velocity = Rigidbody.velocity;
        velocity.y = 0;

        Vector3 deltaV = movement - velocity;

        // This is the force that would reach the wanted velocity in one fixed step. For example,
        // mass 2, a change of 3 m/s, and a step of 0.02 s give 300, which is then capped to a
        // magnitude of Force.
        Vector3 addForce = Rigidbody.mass * deltaV / Time.fixedDeltaTime;

        Vector3 actualForce = Mathf.Min(addForce.magnitude, Force) * addForce.normalized;
        Rigidbody.AddForce(actualForce, ForceMode.Force);
    }

    protected void UpdateGraphics()
    {
        Vector3 velocity = Rigidbody.velocity;
        velocity.y = 0;
        Vector3 dir = velocity.normalized;

        // Below 5 units/s the velocity direction is unreliable, so the flattened forward direction
        // is used instead.
        if (velocity.magnitude < 5)
        {
            dir = transform.forward;
            dir.y = 0;
            dir.Normalize();
        }

        Quaternion forwardRot = Quaternion.LookRotation(dir, Vector3.up);
        Quaternion backwardRot = Quaternion.LookRotation(Vector3.down, dir);

        // The tilt grows with speed. With MaxRotation 45 and a speed equal to Agent.speed, percent
        // is 0.5, about halfway to the nose-down rotation. Quaternion.Lerp clamps anything beyond
        // 1.
        float percent = MaxRotation * velocity.magnitude / (90 * Agent.speed);

        Quaternion targetRot = Quaternion.Lerp(forwardRot, backwardRot, percent);

        // RotateTowards limits the turn to RotationSpeed degrees per second.
        Graphics.transform.rotation = Quaternion.RotateTowards(Graphics.transform.rotation, targetRot, RotationSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Returns targetDir with its horizontal heading clamped to within maxAngle degrees of
    /// currentDir, keeping its horizontal length and its y.
    /// </summary>
    protected Vector3 GetDirFromAngle(float maxAngle, Vector3 currentDir, Vector3 targetDir)
    {
        Vector2 target = new Vector2(targetDir.x, targetDir.z); //target orientation
        float targetAngle = Mathf.Atan2(target.y, target.x);

        Vector2 currentOrientation = new Vector2(currentDir.x, currentDir.z);
        float currentAngle = Mathf.Atan2(currentOrientation.y, currentOrientation.x);

        // C# % keeps the dividend's sign, so the result can fall below -π, and the next line adds
        // 2π in that case. For example, a target of -170° and a current of 170° give -340°, which
        // becomes 20°.
        float deltaAngle = (targetAngle - currentAngle + Mathf.PI) % (Mathf.PI * 2f) - Mathf.PI;
        float closestAngle = (deltaAngle < -Mathf.PI) ? deltaAngle + 2f * Mathf.PI : deltaAngle; //find closes angle

        float angle = maxAngle * Mathf.Deg2Rad;

        if (Mathf.Abs(closestAngle) > angle)
        {
            // The new heading is the current heading plus maxAngle toward the target. For example,
            // maxAngle 30 and a gap of 90° give current + 30°.
            closestAngle = currentAngle + angle * Mathf.Sign(closestAngle); //clamp angle
            target = new Vector2(Mathf.Cos(closestAngle), Mathf.Sin(closestAngle)) * target.magnitude;
            targetDir = new Vector3(target.x, targetDir.y, target.y);
        }

        return targetDir;
    }

    void GetNewTargetPosition()
    {
        if (target == null) GetTarget();

        if (target == null) return;

        // The new point lies 5 to TargetArea units from the player, in the direction of the
        // player's motion (or its forward direction when slower than 5), turned by a random angle
        // of up to 45° either way.
        float distance = Random.Range(5f, TargetArea);

        Vector3 dir;

        if (target.velocity.magnitude > 5)
        {
            dir = target.velocity.normalized;
        }
        else
        {
            dir = target.transform.forward;
        }

        float deltaAngle = Random.Range(-45f, 45f);

        Quaternion turn = Quaternion.AngleAxis(deltaAngle, Vector3.up);

        Vector3 newTargetPositon = target.position + turn * dir * distance;
        
        // Small changes under 5 units are ignored, and a destination is only set while the agent
        // is enabled and on the NavMesh.
        if((newTargetPositon - Agent.destination).magnitude > 5)
        {
            if(Agent.isActiveAndEnabled && Agent.isOnNavMesh)
                Agent.SetDestination(newTargetPositon);
        }
    }
}
