using UnityEngine;

public class Gear : MonoBehaviour {
    public CarScript.Sockets CarSocket;

    protected virtual void Awake() {
        AttachSockets();
    }

    private void AttachSockets()
    {
        // Always uses the first socket; the CarSocket field is not consulted here.
        var socket = CarScript.Instance.sockets[0];
        transform.SetParent(socket);
        transform.localPosition = Vector3.zero;
    }
}
