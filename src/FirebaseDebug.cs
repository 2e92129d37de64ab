using Firebase.Messaging;
using UnityEngine;
using UnityEngine.UI;

public class FirebaseDebug : MonoBehaviour
{
    public void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so the static event does not keep this
        // component referenced after it is destroyed.
        FirebaseMessaging.TokenReceived += OnTokenReceived;
    }

    public void OnDestroy()
    {
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
    }

    public void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs args)
    {
        // Expects a Text component on this same GameObject.
        Text buttonText = gameObject.GetComponent<Text>();
        buttonText.text = "Firebase token: " + args.Token;
    }

}
