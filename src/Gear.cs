using UnityEngine;

public class Gear : MonoBehaviour {
    public CarScript.Sockets CarSocket;

    protected virtual void Awake() {
        AttachSockets();
    }

    private void AttachSockets()
    {
        // The socket named by CarSocket; the enum follows the order of CarScript.sockets.
        var socket = CarScript.Instance.sockets[(int)CarSocket];
        transform.SetParent(socket);
        transform.localPosition = Vector3.zero;
    }
}
