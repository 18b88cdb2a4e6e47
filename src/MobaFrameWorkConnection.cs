/*
 * Sets up the network framework when the component wakes. It initialises the framework and
 * configures it with the server script URL, the app version and the key settings. If a base host
 * path is obtained, it is stored in MFRequest.BaseURL and registered as a framework site.
 * MFRequest's BaseURL getter calls init again while no base URL is stored, and pausing the
 * application tears the framework down.
 */
using UnityEngine;
using Obnedor.UniLib;
using Obnedor;
using Obnedor.MobaFrameworkUnity;

public class MobaFrameWorkConnection : MonoBehaviour
{
    void Awake()
	{
        init();
	}

    //初期化関数
    public void init()
    {
        Obnedor.MobaFramework.Init();
        FrameworkSettings settings = ScriptableSingletonBase<FrameworkSettings>.GetInstance();
        // The server URL is the production URL from MFRequest.ServerPhpURL with "/server.php"
        // appended.
        Obnedor.MobaFramework.Setup(MFRequest.ServerPhpURL + "/server.php", ApplicationInfo.AppVersion,
                                    settings.AndroidAccessKey_crypt, settings.AndroidAccessKey_iv,
                                    settings.AndroidSharedkey_crypt, settings.AndroidSharedkey_iv,
                                    settings.ReleaseKeychainServiceName, settings.KeychainGroup,
                                    settings.AndroidSignature);
        if (Obnedor.MobaFramework.SetupBaseHostpath())
        {

            DeviceConsole.Log("BaseURL = " + Obnedor.MobaFramework.GetBaseHostpath());
            MFRequest.BaseURL = Obnedor.MobaFramework.GetBaseHostpath();

            Obnedor.MobaFramework.AddFrameworkSite(MFRequest.BaseURL);

        }
        else
        {
            DeviceConsole.Log("BaseURL not get ");
        }
    }
	
	// Use this for initialization
	void Start ()
	{

	}
	
	void OnGUI ()
	{

	}

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // Only the pause transition is handled. Resuming does not call init here.
            Obnedor.MobaFramework.Destroy();
        }
    }

}
