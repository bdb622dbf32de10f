// Stand-in for VoxelBusters' NPBinding (global namespace): the entry point to the native plug-in services.
using VoxelBusters.NativePlugins;

public class NPBinding
{
    static readonly CloudServices cloudServices = new CloudServices();
    static readonly GameServices gameServices = new GameServices();
    static readonly NetworkConnectivity networkConnectivity = new NetworkConnectivity();
    static readonly VoxelBusters.NativePlugins.Utility utility = new VoxelBusters.NativePlugins.Utility();

    public static CloudServices CloudServices => cloudServices;
    public static GameServices GameServices => gameServices;
    public static NetworkConnectivity NetworkConnectivity => networkConnectivity;
    public static VoxelBusters.NativePlugins.Utility Utility => utility;

    /// <summary>Stand-in only (tests): forget the cloud store, its event handlers, the signed-in user and scores.</summary>
    public static void ResetStandIn()
    {
        cloudServices.Reset();
        gameServices.Reset();
    }
}
