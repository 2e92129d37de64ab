/*
 * Shows an interstitial through symeFenSDKManager.Instance once, when this component's Start runs.
 */
using UnityEngine;

public class RBInterstitialInvoker : MonoBehaviour
{
    private void Start() {
        symeFenSDKManager.Instance.ShowInterstitial();
    }
}
