using Ionic.Zip;
using UnityEngine;

/// <summary>
/// Inherits every purchase behaviour from StoreManager_None; storeId is the only added state.
/// </summary>
public class StoreManager_AppStore : StoreManager_None
{
    public string storeId;
}
