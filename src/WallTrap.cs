/*
 * Moves a wall up and down between local y of minus wallHeight and 0. It starts lowered and idle.
 * A player leaving the trigger while the wall is not up starts the rise. After each leg, Wait
 * pauses for activationTime. After a rise, the wall then lowers automatically. After lowering, it
 * stays down until the player exits again.
 */
using System.Collections;
using UnityEngine;

public class WallTrap : Singleton<WallTrap> {

    private WallTrap[] _wallTraps;

    private Vector3 _pos;
    private Vector3 _destination;

    public GameObject wall;
    public float wallHeight;
    public float speed;
    public float activationTime;
    /// <summary>
    /// Progress of the current leg from 0 to 1. With speed 2, a leg takes 0.5 seconds.
    /// </summary>
    float t;

    public bool canMove;
    public bool isUp;

    void Start () {
        _wallTraps = FindObjectsOfType<WallTrap>();
        // Only y is forced to the lowered height, and the wall keeps its x and z.
        _pos = new Vector3(wall.transform.localPosition.x, -wallHeight, wall.transform.localPosition.z);
        wall.transform.localPosition = _pos;
        canMove = false;
        isUp = false;
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player" && !isUp) {
            canMove = true;
        }
    }

    void Update ()
    {
        if (canMove == false) {
            return;
        }

        // isUp flips when a leg starts, so it means "rising or raised" rather than only "raised".
        if (!isUp) {
            if (wall.transform.localPosition.y <= -wallHeight) {
                _destination = new Vector3(_pos.x, 0, _pos.z);
                isUp = true;
            }
        }

        if (isUp) {
            // The exact comparison works because the previous leg ended with _pos set to a
            // destination of exactly 0.
            if (wall.transform.localPosition.y == 0) {
                _destination = new Vector3(_pos.x, -wallHeight, _pos.z);
                isUp = false;
            }
        }

        // Lerp clamps t, so a frame overshooting 1 still lands exactly on _destination.
        wall.transform.localPosition = Vector3.Lerp(_pos, _destination, t += Time.deltaTime * speed);

        if (t >= 1f) {
            _pos = wall.transform.localPosition;
            t = 0f;
            canMove = false;
            StartCoroutine(Wait());
        }
    }

    IEnumerator Wait()
    {
        yield return new WaitForSeconds(activationTime);
        // Only a raised wall re-arms itself, so the lowering leg happens on its own. The rising
        // leg needs the player trigger.
        if (isUp) { canMove = true; }
    }

    /// <summary>
    /// Returns the wall to the same lowered, idle state that Start sets up.
    /// </summary>
    public void Restore() {
        _pos = new Vector3(wall.transform.localPosition.x, -wallHeight, wall.transform.localPosition.z);
        wall.transform.localPosition = _pos;
        canMove = false;
        isUp = false;
    }

}
