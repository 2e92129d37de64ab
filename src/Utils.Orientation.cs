// The game's Utils also answers the ad SDK's orientation and delayed-call members (AdCampaign,
// AdManager), which come from RBSDK.Utils.
public partial class Utils : RBSDK.Utils
{
}
