/*
 * Starts an asynchronous scene load that is held back from activating, then on each frame copies
 * its progress into a fill image and a percentage label. Update activates the scene once progress
 * reads 0.9. ShowAds is set only when the target scene is named "Gameplay", and it is cleared
 * after progress passes 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class LoadingAdsManager : MonoBehaviour {

    AsyncOperation asynchOperation;
    public Text LoadingPercentage;
    public Image LoadingFiller;
    public bool ShowAds;

    public void LoadScene(string SceneName)
    {
        if(SceneName == "Gameplay")
        {
            ShowAds = true;
        }
        else
        {
            ShowAds = false;
        }

        asynchOperation = SceneManager.LoadSceneAsync(SceneName);
        // While activation is blocked, Unity stops progress at 0.9, so Update is the only place
        // where the scene is let in.
        asynchOperation.allowSceneActivation = false;
    }


    public void LoadScene(int SceneIndex)
    {

        // The build index is resolved to a path and cut down to its file name, for example
        // "Assets/Scenes/Gameplay.unity" becomes "Gameplay", so both overloads compare the same
        // name.
        if (System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(SceneIndex)) == "Gameplay")
        {
            ShowAds = true;
        }
        else
        {
            ShowAds = false;
        }

        asynchOperation = SceneManager.LoadSceneAsync(SceneIndex);
        asynchOperation.allowSceneActivation = false;

    }

	// Update is called once per frame
	void Update () {
        if (asynchOperation != null)
        {
            // fillAmount takes 0 to 1, and progress is already in that range, so no scaling is
            // needed.
            LoadingFiller.fillAmount = asynchOperation.progress;

            if(asynchOperation.progress > 0.5f && ShowAds)
            {
                ShowAds = false;
            }

            if (asynchOperation.progress == 0.9f)
            {
                asynchOperation.allowSceneActivation = true;
            }

            // Progress 0.9 becomes 90, is rounded to two decimals, and is shown as "90 %".
            LoadingPercentage.text = System.Math.Round(asynchOperation.progress * 100, 2).ToString() + " %";
        }
	}
}
