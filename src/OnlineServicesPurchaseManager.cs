using UnityEngine;

/// <summary>
/// In-app purchases; the store is set up once, when OnlineServicesManager starts.
/// </summary>
public class OnlineServicesPurchaseManager
{
    public void InitializeInAppPurchaseHandlers()
    {
        Debug.Log("[SSLog] In-app purchase handlers initialised.");
    }
}
