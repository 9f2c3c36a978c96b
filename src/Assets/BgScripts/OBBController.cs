/*
 * Holds start-up until Android permissions are granted and the expansion (OBB) file is present,
 * then loads the next scene. Start wires the permission window buttons and checks permissions.
 * When the app returns from pause it checks again, so permissions granted in settings let Update
 * continue. Update starts DownloadOBB once, which either loads LoadingScene at once or fetches the
 * file and polls until it exists.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class OBBSceneScript : MonoBehaviour 
{
	private string expPath;
    public GameObject permissionWindow;
    public ButtonScript permissionWindowOk;
    public ButtonScript permissionWindowCancel;

    /// <summary>
    /// Makes DownloadOBB run a single time, and permissionsGranted must be true before it starts.
    /// </summary>
    bool downloadingOBB = false;
    bool permissionsGranted = true;

    // Use this for initialization
    void Start () 
	{
        permissionWindowOk.OnClickMethod = () =>
        {
            permissionWindow.SetActive(false);
            // Hides the window and opens the app's details page, where permissions can be granted.
            AndroidHelper.OpenApplicationDetails(true);
        };

        permissionWindowCancel.OnClickMethod = () =>
        {
            Application.Quit();
        };

        CheckAndroidPermissions();
    }

    void CheckAndroidPermissions()
    {
        permissionsGranted = AndroidHelper.CheckPermissions(GlobalController.GetNeededPermissions());
        permissionWindow.SetActive(!permissionsGranted);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Rechecks only on resume (pauseStatus false), so a permission change made outside the app
        // is picked up.
        if (!pauseStatus)
        {
            CheckAndroidPermissions();
        }
    }

    // Update is called once per frame
    void Update () 
	{
        if (!downloadingOBB && permissionsGranted)
        {
            downloadingOBB = true;
            DownloadOBB();
        }
    }

	void DownloadOBB()
	{
        Debug.LogWarning(VersionInfo.Load().requireOBB);
        Debug.LogWarning(VersionInfo.Load().ToSimplifiedString());
            if (!VersionInfo.Load().requireOBB)
		{
			Debug.Log("VersionInfo : This build does NOT require OBB file.");
			LoadingEnded();
		}
		else
		{
			Debug.Log("VersionInfo : This build requires OBB file.");

			if (!GooglePlayDownloader.RunningOnAndroid()) 
			{
				Debug.Log("GooglePlayDownloader : This build is NOT running on android device.");
				LoadingEnded();
			} 
			else 
			{
				Debug.Log("GooglePlayDownloader : This build is running on android device.");

				expPath = GooglePlayDownloader.GetExpansionFilePath();

				if (expPath == null) 
				{
					Debug.LogError("GooglePlayDownloader : External storage is not available!");
				}
				else
				{
					string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

					// A null main path means the file is not on disk yet, so it is fetched and
					// then polled.
					if (mainPath == null) 
					{
						Debug.Log("GooglePlayDownloader : OBB Missing. Downloading.");
						GooglePlayDownloader.FetchOBB();
						StartCoroutine(waitForDownload());
					}
					else
					{
                        LoadingEnded();
                    }
				}
			}
		}
	}

	void LoadingEnded()
	{
		Debug.Log ("GooglePlayDownloader : Work Finished, Launching Loading Scene");
		VersionInfo.ForceLoad();
		SceneManager.LoadScene("LoadingScene");
	}

	protected IEnumerator waitForDownload() 
	{
        Debug.Log("GooglePlayDownloader : ExpPath=" + expPath);
        string mainPath;

        // Waits 3 s before each check, so even a finished download takes at least 3 s to be
        // noticed. Loops until the path is found.
        do
        {
            yield return new WaitForSeconds(3);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            Debug.Log("GooglePlayDownloader : Waiting for download. MainPath=" + mainPath);
        }
        while (mainPath == null);
        LoadingEnded();
    }
}
